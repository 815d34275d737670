/*
 * Searches and creates warehouse records, each call on its own DTOPersister. Create saves the DTO
 * with the ID it already carries.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Service
{
    /// <summary>仓库档案(AA_Warehouse)：按条件查询、新增</summary>
    public class WarehouseService : IWarehouseService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new WarehouseDTO(), new OqlCommand(selectFields, where)); }

        public void Create(WarehouseDTO dto) { new DTOPersister().Create(dto); }
    }
}
