/*
 * Marketing organ contract: fetch by ID, list by selected fields and condition, and create.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IMarketingOrganService
    {
        MarketingOrganDTO FindById(object id);
        System.Collections.IList FindList(string selectFields, string where);
        void Create(MarketingOrganDTO dto);
    }
}
