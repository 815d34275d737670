using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.AA.Service
{
    /// <summary>存货档案(AA_Inventory)：按ID取（其计量单位、是否计件、司机计件单位），按条件（也可按所选列）查询；存货条码(AA_InvBarCode)按条件查；新增（目标账套自己的ID）。</summary>
    public class InventoryService : IInventoryService, IEntityFindService<InventoryDTO>
    {
        public InventoryDTO FindById(object id)
        {
            return (InventoryDTO)new DTOPersister().SearchByID(new InventoryDTO(), id);
        }

        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public IList FindInventoryBarCodeDTO(string where) { return new DTOPersister().Search(new InvBarCodeDTO(), new OqlCommand(null, where)); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new InventoryDTO(), new OqlCommand(selectFields, where)); }
        public void Create(InventoryDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
    }
}
