/*
 * Partial currency contract, implemented by CurrencyService: native currency, listing, create and
 * update.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public partial interface ICurrencyService
    {
        CurrencyDTO GetNative();
        System.Collections.IList FindList(string selectFields, string where);
        void Create(CurrencyDTO dto);
        void Update(CurrencyDTO dto);
    }
}
