/*
 * Fills reference properties on a batch of retail vouchers in three rounds. The voucher headers
 * first get their store, business type and marketing organization. The distinct stores found are
 * then given their department, default warehouse, customer and settlement customer. Next, every
 * detail line of every voucher gets its inventory and four unit references, and last the distinct
 * inventories get their unit prices. Each round reads objects loaded by the round before, so the
 * order of the steps must be kept, and every element of the input list must be a RetailDTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.RE.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.RE.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 批量拆分同步引用
    /// </summary>
    public class BatchSaleOutSysncReference : AbstractSyncReference
    {
        /// <summary>
        /// 查询服务,用于获取自定义显示项
        /// </summary>
        private IVoucherService srv = ServiceFactory.getService<IVoucherService>();

        /// <summary>
        /// 同步引用属性
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            //仓库
            string domainName = "Store";
            // Besides display fields, the store query loads iddepartment, idwarehouse, idcustomer
            // and idsettlementCustomer, which are the keys the store-level steps below read;
            // user-defined store fields are appended to the list.
            string selectField = "ID,Name,Code,iddepartment,idwarehouse,idcustomer,idsettlementCustomer" + SCMUserDefineField.GetUserDefineFields(domainName, "StoreDTO", string.Empty, string.Empty);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.StoreDTO(), "idstore", domainName, selectField);

            //业务类型 //采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "BusiType";
            selectField = SelectFieldHelper.GetSelectField("BusiTypeDefault");
            // The list passed in is the RE default from SelectFieldHelper, and the value returned
            // by GetSelectFields replaces it.
            selectField = srv.GetSelectFields("Retail", "BusiType", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.BusiTypeDTO(), "idbusitype", domainName, selectField);
            
            //销售组织，通过union以后顺序会乱，单独处理；分组类型
            domainName = "MarketingOrgan";
            selectField = SelectFieldHelper.GetSelectField("MarketingOrganDefault");
            selectField = srv.GetSelectFields("Retail", "MarketingOrgan", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.MarketingOrganDTO(), "idmarketingorgan", domainName, selectField);

            //需要同步引用属性的参照存放于iList
            IList<DTO> iList = new List<DTO>();
            // Each element is cast to RetailDTO, so any other DTO type in dtoList throws
            // InvalidCastException.
            foreach (RetailDTO item in dtoList)
            {
                // Relies on the store sync above having set item.Store; vouchers without a store
                // id are skipped, and the Contains check keeps a store that is already in the list
                // from being added again.
                if (item.Idstore != null && !iList.Contains(item.Store))
                {
                    iList.Add(item.Store);
                }
            }

            //部门
            domainName = "Department";
            //增加部门名称
            selectField = "ID,Code,Name";
            // The list now holds stores, so iddepartment here is the store's department key, not a
            // voucher field.
            this.SyncReferenceProperty(iList, new

 Ufida.T.AA.DTO.DepartmentDTO(), "iddepartment", domainName, selectField);

            //默认仓库
            domainName = "Warehouse";
            selectField = SelectFieldHelper.GetSelectField("WarehouseDefault");
            this.SyncReferenceProperty(iList, new

Ufida.T.AA.DTO.WarehouseDTO(), "idwarehouse", domainName, selectField);

            //默认客户，结算客户
            IList<Ufida.T.BAP.BusinessApplication.Util.SyncReference.BAPSyncDataStruct> bapSyncDataStructList = new List<Ufida.T.BAP.BusinessApplication.Util.SyncReference.BAPSyncDataStruct>();

            //创建第一个同步实体
            //客户参照
            domainName = "Customer,SettlementCustomer";
            selectField = "ID,Code,Name,partnerAbbName" + SCMUserDefineField.GetPartnerUserDefineFields(string.Empty, string.Empty);
            // One entry binds both keys to the two domain names in matching positions, so a single
            // PartnerDTO query serves both customer and settlement customer.
            bapSyncDataStructList.Add(new Ufida.T.BAP.BusinessApplication.Util.SyncReference.BAPSyncDataStruct(iList, "idcustomer,idsettlementCustomer", domainName));
            this.SyncReferenceProperty(bapSyncDataStructList, new Ufida.T.AA.DTO.PartnerDTO(), selectField);

            //需要同步引用属性的参照存放于iList
            iList = new List<DTO>();
            foreach (RetailDTO dto in dtoList)
            {
                foreach (RetailDetailDTO item in dto.RetailDetails)
                {
                    // Detail lines are added without a duplicate check; a voucher with no lines
                    // adds nothing.
                    iList.Add(item);
                }
            }

            //存货
            domainName = "Inventory";
            selectField = SelectFieldHelper.GetSelectField("InventoryDefault");
            selectField += ",InventoryDTO.IsLaborCost,InventoryDTO.IsSuite,InventoryDTO.isSale";
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Inventory", selectField);
            this.SyncReferenceProperty(iList, new Ufida.T.AA.DTO.InventoryDTO(), "idinventory", domainName, selectField);

            //创建第二个同步实体
            bapSyncDataStructList = new List<Ufida.T.BAP.BusinessApplication.Util.SyncReference.BAPSyncDataStruct>();
            //主计量单位、基本计量单位、辅助计量单位两个
            domainName = "Unit,BaseUnit,SubUnit,Unit2";
            //计量单位
            selectField = SelectFieldHelper.GetSelectField("UnitDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Unit", selectField);
            // Four unit keys share one UnitDTO query, paired by position with the four domain
            // names.
            bapSyncDataStructList.Add(new Ufida.T.BAP.BusinessApplication.Util.SyncReference.BAPSyncDataStruct(iList, "Idunit,IdbaseUnit,IdsubUnit,Idunit2", domainName));
            this.SyncReferenceProperty(bapSyncDataStructList, new Ufida.T.AA.DTO.UnitDTO(), selectField);


            //按照零售单分录的存货去重
            IList<DTO> invList = new List<DTO>();
            foreach (RetailDetailDTO retailDetail in iList)
            {
                // Reads Inventory as set by the inventory sync above. The first line without an
                // inventory adds one null entry, and later nulls are found by Contains, so at most
                // one null reaches the price sync.
                if (!invList.Contains(retailDetail.Inventory))
                {
                    invList.Add(retailDetail.Inventory);
                }
            }

            this.SyncInvUnitPriceProperty(invList);//取存货价格
        }
    }
}
