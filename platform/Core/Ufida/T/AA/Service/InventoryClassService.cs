/*
 * Looks up inventory classes by ID or by condition, and creates them, each call on a new
 * DTOPersister. The one-argument FindList passes null as the select fields.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.AA.Service
{
    /// <summary>存货分类(AA_InventoryClass)：按ID取、按条件查询、新增</summary>
    public class InventoryClassService : IInventoryClassService, IEntityFindService<InventoryClassDTO>
    {
        public InventoryClassDTO FindById(object id) { return (InventoryClassDTO)new DTOPersister().SearchByID(new InventoryClassDTO(), id); }

        public IList FindList(string whereOql) { return FindList(null, whereOql); }

        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new InventoryClassDTO(), new OqlCommand(selectFields, where)); }

        /// <summary>
        /// Unlike InventoryService.Create, this does not clear the DTO's ID before saving.
        /// </summary>
        public void Create(InventoryClassDTO dto) { new DTOPersister().Create(dto); }
    }
}
