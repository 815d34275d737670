/*
 * Searches and creates district records, each call on its own DTOPersister. Unlike several sibling
 * services, Create keeps the ID the DTO carries.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Service
{
    /// <summary>地区档案(AA_District)：按条件查询、新增</summary>
    public class DistrictService : IDistrictService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new DistrictDTO(), new OqlCommand(selectFields, where)); }

        public void Create(DistrictDTO dto) { new DTOPersister().Create(dto); }
    }
}
