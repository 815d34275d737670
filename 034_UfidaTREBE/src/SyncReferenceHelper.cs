/*
 * Fills reference properties on DTOs from their id fields. SyncReferenceProperty and
 * DetailProperty pick an ISyncReference through SyncReferenceFactory, DetailProperty doing so from
 * its first row's type. SyncReferenceProperties runs fixed passes with one AbstractSyncReference
 * over retail parameter rows. First come inventory, project, customer and store, each using the
 * default select fields or those defaults extended by an entry in dicBaseRefSelectFields. Then
 * come the units of the loaded inventories, and last the units on the rows. The inventory pass
 * must come first because the inventory unit pass reads the Inventory objects it loads.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.RE.DTO;
using System.Collections.Generic;

namespace Ufida.T.RE.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// DTO根据引用相关属性同步到子属性
    /// </summary>
    public static class SyncReferenceHelper
    {
        /// <summary>
        /// 单据的同步引用属性
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO">原来的DTO，可空</param>
        public static void SyncReferenceProperty(DTO newDTO, DTO oldDTO)
        {
            // A null new DTO is a no-op; oldDTO may be null and is passed on as given.
            if (newDTO == null)
            {
                return;
            }
            SyncReferenceFactory.GetInstance(newDTO).
               SyncReferenceProperty(newDTO, oldDTO, true);
        }

        /// <summary>
        /// 明细表引用属性同步
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detailList"></param>
        public static void DetailProperty<T>(IList<T> detailList) where T : DTO
        {
            // Needed because the first row is indexed to pick the syncer; a null list throws here.
            if (detailList.Count == 0)
            {
                return;
            }
            // All rows are taken to share the first row's type; the syncer chosen for it gets the
            // whole list.
            var entity = SyncReferenceFactory.GetInstance(detailList[0]);

            // IList<T> is not assignable to IList<DTO>, so the rows are copied into a new list.
            IList<DTO> dtoList = new List<DTO>();
            foreach (T dto in detailList)
            {
                dtoList.Add(dto);
            }
            entity.SyncReferenceProperty(dtoList);
        }

        /// <summary>
        /// 零售的同步逻辑
        /// </summary>
        /// <param name="sendDTOList">参数DTOList</param>
        /// <param name="dicBaseRefSelectFields">特殊基础引用(只存放有特殊签出字段的引用)</param>
        public static void SyncReferenceProperties(List<ParameterDTOByRE> sendDTOList, Dictionary<string, string> dicBaseRefSelectFields)
        {
            IList<DTO> dtolist = new List<DTO>();
            foreach (ParameterDTOByRE dto in sendDTOList)
            {
                dtolist.Add(dto);
            }

            //获取引用数据
            IVoucherService service = ServiceFactory.getService<IVoucherService>();
            // One instance serves every pass below.
            var abrEntity = new AbstractSyncReference();

            //存货
            if (dicBaseRefSelectFields.ContainsKey("Inventory") &&
                dicBaseRefSelectFields["Inventory"] != string.Empty)
            {
                string strInventorySelect = SelectFieldHelper.GetSelectField("InventorySyncReference");
                string[] strInventory = dicBaseRefSelectFields["Inventory"].ToString().Split(',');
                // The service result replaces the default inventory select list.
                strInventorySelect = service.GetSelectFields(strInventory[0], strInventory[1], strInventorySelect);
                abrEntity.SyncReferenceProperty(dtolist, new InventoryDTO(), "Idinventory", "Inventory", strInventorySelect);
            }
            else
            {
                abrEntity.SyncReferenceProperty(dtolist, new InventoryDTO(), "Idinventory", "Inventory",
                    new DefaultInventorySelectField());
            }
            //项目
            if (dicBaseRefSelectFields.ContainsKey("Project") &&
                dicBaseRefSelectFields["Project"] != string.Empty)
            {
                var field = new DefaultProjectSelectField();
                // Extra project fields are appended to the defaults after a comma; customer and
                // store below follow the same pattern.
                string strProject = field.GetSelectField() + "," +
                                    dicBaseRefSelectFields["Project"].ToString();
                abrEntity.SyncReferenceProperty(dtolist, new ProjectDTO(), "Idproject", "Project", strProject);
            }
            else
            {
                abrEntity.SyncReferenceProperty(dtolist, new ProjectDTO(), "Idproject", "Project",
                    new DefaultProjectSelectField());
            }

            //结算客商
            if (dicBaseRefSelectFields.ContainsKey("Customer") &&
                dicBaseRefSelectFields["Customer"] != string.Empty)
            {
                var field = new DefaultPartnerSelectField();
                string strProject = field.GetSelectField() + "," +
                                    dicBaseRefSelectFields["Customer"].ToString();
                abrEntity.SyncReferenceProperty(dtolist, new PartnerDTO(), "Idcustomer", "Customer", strProject);
            }
            else
            {
                abrEntity.SyncReferenceProperty(dtolist, new PartnerDTO(), "Idcustomer", "Customer",
                    new DefaultPartnerSelectField());
            }

            //门店
            if (dicBaseRefSelectFields.ContainsKey("Store") &&
                dicBaseRefSelectFields["Store"] != string.Empty)
            {
                var field = new DefaultStoreSelectField();
                string strProject = field.GetSelectField() + "," +
                                    dicBaseRefSelectFields["Store"].ToString();
                abrEntity.SyncReferenceProperty(dtolist, new StoreDTO(), "idstore", "Store", strProject);
            }
            else
            {
                abrEntity.SyncReferenceProperty(dtolist, new StoreDTO(), "idstore", "store",
                    new DefaultStoreSelectField());
            }

            var sonDTOList = new List<DTO>();
            var invDTOList = new List<DTO>();
            foreach (ParameterDTOByRE dto in sendDTOList)
            {
                // Read after the inventory pass, so Inventory is set where Idinventory resolved;
                // rows without one are left out of the unit pass.
                var invent = dto.Inventory;
                if (invent != null)
                {
                    invDTOList.Add(invent);
                }
                sonDTOList.Add(dto);
            }

            //主单位
            const string strSelect = "UnitByStock,UnitByManufacture,UnitByRetail,UnitBySale,UnitByPurchase,Unit";
            string strUnitSelect = SelectFieldHelper.GetSelectField("UnitDefault");
            if (invDTOList.Count >= 1)
            {
                // The flag sits on the first inventory only during the unit sync and is removed
                // afterwards; the count check avoids indexing an empty list.
                invDTOList[0].SetDynamicFieldValue("SyncFlagForCount", 600);
            }
            // The id list and the property list are in the same order, from IdunitByStock with
            // UnitByStock through Idunit with Unit.
            abrEntity.SyncReferenceProperty(invDTOList, new UnitDTO(), "IdunitByStock,IdunitByManufacture,idUnitByRetail,IdunitBySale,IdunitByPurchase,Idunit", strSelect, strUnitSelect);
            if (invDTOList.Count >= 1)
            {
                invDTOList[0].RemoveDynamicFieldValue("SyncFlagForCount");
            }

            //库收发明细同步单位
            const string strUnitSelect2 = "Unit,Unit2,UnitByManufacture,UnitBySale";
            string strUnitDefaultSelect = SelectFieldHelper.GetSelectField("UnitDefault");
            // Second unit pass on the rows themselves, pairing Idunit, Idunit2,
            // IdunitByManufacture and IdUnitBySale with Unit, Unit2, UnitByManufacture and
            // UnitBySale.
            abrEntity.SyncReferenceProperty(dtolist, new UnitDTO(), "Idunit,Idunit2,IdunitByManufacture,IdUnitBySale", strUnitSelect2, strUnitDefaultSelect);
        }
    }
}
