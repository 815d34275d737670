/*
 * Serves inventory records together with their per-unit prices. FindList searches AA_Inventory
 * through DTOPersister, then loads each result's AA_InventoryUnitPrice rows with a parameterized
 * query and sets them as InvUnitPriceDTOs. Create inserts the inventory first, so its new ID can
 * be put on each price row before that row is saved.
 */
using System.Collections;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.AA.Service
{
    /// <summary>存货档案(AA_Inventory)：按ID取（其计量单位、是否计件、司机计件单位），按条件（也可按所选列）查询，带计量单位价格(AA_InventoryUnitPrice)；存货条码(AA_InvBarCode)按条件查；新增连同计量单位价格（目标账套自己的ID）。</summary>
    public class InventoryService : IInventoryService, IEntityFindService<InventoryDTO>
    {
        public InventoryDTO FindById(object id)
        {
            return (InventoryDTO)new DTOPersister().SearchByID(new InventoryDTO(), id);
        }

        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public IList FindInventoryBarCodeDTO(string where) { return new DTOPersister().Search(new InvBarCodeDTO(), new OqlCommand(null, where)); }
        public IList FindList(string selectFields, string where)
        {
            DTOPersister persister = new DTOPersister();
            IList list = persister.Search(new InventoryDTO(), new OqlCommand(selectFields, where));
            // One extra query runs for each inventory row that has an ID. Rows with a null ID keep
            // whatever InvUnitPriceDTOs they came back with.
            foreach (InventoryDTO dto in list)
                if (dto.ID != null)
                    dto.InvUnitPriceDTOs = persister.ToDTOs(DBSessionFactory.getDBSession().findDataTable("select * from AA_InventoryUnitPrice where idinventory=@id", new SqlParameter("@id", dto.ID)), new InvUnitPriceDTO(), 1, new OqlCommand()).Cast<InvUnitPriceDTO>().ToList();
            return list;
        }

        public void Create(InventoryDTO dto)
        {
            dto.ID = null;
            new DTOPersister().Create(dto);
            // The order matters: dto.ID is known only after the inventory's Create. Each price's
            // own ID is cleared so that it gets a new one.
            foreach (InvUnitPriceDTO price in dto.InvUnitPriceDTOs)
            {
                price.ID = null;
                price.Idinventory = dto.ID;
                new DTOPersister().Create(price);
            }
        }
    }
}
