/*
 * Fills the reference properties of a retail settlement and its line collections by syncing each
 * id column into a named property. The header pass resolves customer, settle customer, store,
 * project, person and marketing organization on the new and old DTO together. When withDetail is
 * set, it gathers the detail, multi-settle and pre-receive lines of both DTOs and resolves each
 * collection with its own method. Every property follows one pattern: a default select-field list,
 * adjusted by the voucher service for that property path, then a sync call naming the reference
 * DTO type, id column and property.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.AA.DTO;
using Ufida.T.AA.DR.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.RE.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    public class RetailSettleSysncReference : AbstractSyncReference
    {
        /// <summary>
        /// Voucher service created once per instance. Its GetSelectFields takes the voucher name, a
        /// property path and a default field list, and returns the list that is then used.
        /// </summary>
        private IVoucherService srv = ServiceFactory.getService<IVoucherService>();

        /// <summary>
        /// The base call runs first. When NeedSyncReference reports no header sync is needed, the
        /// method returns before any header or line property is resolved, even with withDetail
        /// true.
        /// </summary>
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
            //判断是否需要同步表头引用属性
            if (!base.NeedSyncReference(newDTO))
                return;

            // New and old DTOs share one list so each reference is synced for both with one call.
            // A null DTO is left out, so the list may hold zero, one or two items.
            IList<DTO> list = new List<DTO>();
            if (newDTO != null)
                list.Add(newDTO);
            if (oldDTO != null)
                list.Add(oldDTO);
            //客户
            string propertyName = "Customer";
            // Partner defaults can be overridden per property path by the voucher service;
            // SettleCustomer repeats the same pattern with its own path and id column.
            string selectField = SelectFieldHelper.GetSelectField("PartnerDefault");
            selectField = srv.GetSelectFields("RetailSettle", "Customer", selectField);
            // Maps the idcustomer column of each DTO in the list to its Customer property, using
            // PartnerDTO records with the chosen fields.
            base.SyncReferenceProperty(list, new PartnerDTO(), "idcustomer", propertyName, selectField);
            //结算客户
            string propertyName21 = "SettleCustomer";
            string selectField21 = SelectFieldHelper.GetSelectField("PartnerDefault");
            selectField21 = srv.GetSelectFields("RetailSettle", "SettleCustomer", selectField21);
            base.SyncReferenceProperty(list, new PartnerDTO(), "idsettlecustomer", propertyName21, selectField21);

            //门店
            string propertyName2 = "Store";
            string selectField2 = SelectFieldHelper.GetSelectField("StoreDefault");
            selectField2 = srv.GetSelectFields("RetailSettle", "Store", selectField2);
            base.SyncReferenceProperty(list, new StoreDTO(), "idstore", propertyName2, selectField2);

            //项目
            string propertyName3 = "Project";
            string selectField3 = SelectFieldHelper.GetSelectField("ProjectDefault");
            selectField3 = srv.GetSelectFields("RetailSettle", "Project", selectField3);
            base.SyncReferenceProperty(list, new ProjectDTO(), "Idproject", propertyName3, selectField3);

            //业务人员
            string propertyName4 = "Person";
            string selectField4 = SelectFieldHelper.GetSelectField("PersonDefault");
            selectField4 = srv.GetSelectFields("RetailSettle", "Person", selectField4);
            base.SyncReferenceProperty(list, new PersonDTO(), "idperson", propertyName4, selectField4);

            //销售组织
            string propertyName5 = "MarketingOrgan";
            string selectField5 = SelectFieldHelper.GetSelectField("MarketingOrganDefault");
            selectField5 = srv.GetSelectFields("RetailSettle", "MarketingOrgan", selectField5);
            base.SyncReferenceProperty(list, new MarketingOrganDTO(), "idmarketingorgan", propertyName5, selectField5);
            // Lines from both DTOs go into three lists, one per collection, so each collection is
            // synced with one call per property.
            if (withDetail)
            {
                IList<DTO> detailList = new List<DTO>();
                IList<DTO> mutiDetailList = new List<DTO>();
                IList<DTO> preDetailList = new List<DTO>();
                // Every item in the list is cast to RetailSettleDTO, so both DTOs passed in must
                // be of that type.
                foreach (RetailSettleDTO dto in list)
                {
                    foreach (RetailSettleDetailDTO detail in dto.Details)
                    {
                        detailList.Add(detail);
                    }
                    foreach (RetailMutiSettleDetailDTO mutidetail in dto.MutiSettleDetails)
                    {
                        mutiDetailList.Add(mutidetail);
                    }
                    foreach (var prereceive in dto.RetailSettlePreReceives)
                    {
                        preDetailList.Add(prereceive);
                    }
                }
                // SyncFlagForCount = 600 is put on the first element only for the duration of each
                // collection's call and removed right after, so it does not stay on the DTO. Empty
                // lists skip the flag but still make the call.
                if (detailList.Count >= 1)
                {
                    detailList[0].SetDynamicFieldValue("SyncFlagForCount", 600);
                }
                SyncReferenceProperty(detailList);
                if (detailList.Count >= 1)
                {
                    detailList[0].RemoveDynamicFieldValue("SyncFlagForCount");
                }
                if (mutiDetailList.Count >= 1)
                {
                    mutiDetailList[0].SetDynamicFieldValue("SyncFlagForCount", 600);
                }
                SyncReferencePropertyForMutiSettle(mutiDetailList);
                if (mutiDetailList.Count >= 1)
                {
                    mutiDetailList[0].RemoveDynamicFieldValue("SyncFlagForCount");
                }
                if (preDetailList.Count >= 1)
                {
                    preDetailList[0].SetDynamicFieldValue("SyncFlagForCount", 600);
                }
                SyncReferencePropertyForPreReceive(preDetailList);
                if (preDetailList.Count >= 1)
                {
                    preDetailList[0].RemoveDynamicFieldValue("SyncFlagForCount");
                }
            }
        }

        /// <summary>
        /// Line-level sync for settlement details; property paths carry the Details. prefix, so
        /// field settings are looked up per line property.
        /// </summary>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            //存货
            string propertyName = "Inventory";
            string selectField = SelectFieldHelper.GetSelectField("InventoryDefault");
            selectField = srv.GetSelectFields("RetailSettle", "Details.Inventory", selectField);
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "idinventory", propertyName, selectField);

            //单位
            string propertyName1 = "Unit";
            string selectField1 = SelectFieldHelper.GetSelectField("UnitDefault");
            selectField1 = srv.GetSelectFields("RetailSettle", "Details.Unit", selectField1);
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "idunit", propertyName1, selectField1);

            //数量单位
            propertyName1 = "Unit2";
            // Unit2 reuses the Unit default and the Details.Unit path, so both unit properties
            // load the same field list.
            selectField1 = SelectFieldHelper.GetSelectField("UnitDefault");
            selectField1 = srv.GetSelectFields("RetailSettle", "Details.Unit", selectField1);
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "idunit2", propertyName1, selectField1);

            //会员类型
            string propertyName2 = "MemberType";
            string selectField2 = SelectFieldHelper.GetSelectField("MemberTypeDefault");
            selectField2 = srv.GetSelectFields("RetailSettle", "Details.MemberType", selectField2);
            base.SyncReferenceProperty(dtoList, new MemberTypeDTO(), "idMemberType", propertyName2, selectField2);

            //会员区域
            string propertyName3 = "District_Member";
            // There is no helper default here; the fixed list ID,Code,Name is the starting point
            // passed to the voucher service.
            string selectField3 = "ID,Code,Name";
            selectField3 = srv.GetSelectFields("RetailSettle", "Details.District_Member", selectField3);
            base.SyncReferenceProperty(dtoList, new DistrictDTO(), "idDistrict_Member", propertyName3, selectField3);

            //业务人员
            string propertyName4 = "Person";
            string selectField4 = SelectFieldHelper.GetSelectField("PersonDefault");
            selectField4 = srv.GetSelectFields("RetailSettle", "Details.Person", selectField4);
            base.SyncReferenceProperty(dtoList, new PersonDTO(), "idPerson", propertyName4, selectField4);

            //项目
            string propertyName5 = "Project";
            string selectField5 = SelectFieldHelper.GetSelectField("ProjectDefault");
            selectField5 = srv.GetSelectFields("RetailSettle", "Details.Project", selectField5);
            base.SyncReferenceProperty(dtoList, new ProjectDTO(), "idProject", propertyName5, selectField5);

            //商品合作伙伴
            string propertyName6 = "CPMCopartner";
            string selectField6 = SelectFieldHelper.GetSelectField("CPMCopartnerDefault");
            selectField6 = srv.GetSelectFields("RetailSettle", "Details.CPMCopartner", selectField6);
            base.SyncReferenceProperty(dtoList, new CPMCopartnerDTO(), "idCPMCopartner", propertyName6, selectField6);
        }

        /// <summary>
        /// Multi-settle rows resolve settle style, bank account and currency under the
        /// MutiSettleDetails. path prefix.
        /// </summary>
        public void SyncReferencePropertyForMutiSettle(IList<DTO> dtoList)
        {
            //结算方式
            string propertyName = "SettleStyle";
            string selectField = SelectFieldHelper.GetSelectField("SettleStyleDefault");
            selectField = srv.GetSelectFields("RetailSettle", "MutiSettleDetails.SettleStyle", selectField);
            base.SyncReferenceProperty(dtoList, new SettleStyleDTO(), "idsettlestyle", propertyName, selectField);

            //银行账户
            string propertyName1 = "BankAccount";
            string selectField1 = SelectFieldHelper.GetSelectField("BankAccountDefault");
            selectField1 = srv.GetSelectFields("RetailSettle", "MutiSettleDetails.BankAccount", selectField1);
            base.SyncReferenceProperty(dtoList, new BankAccountDTO(), "idbankaccount", propertyName1, selectField1);

            //币种
            string propertyName2 = "Currency";
            string selectField2 = SelectFieldHelper.GetSelectField("CurrencyDefault");
            selectField2 = srv.GetSelectFields("RetailSettle", "MutiSettleDetails.Currency", selectField2);
            base.SyncReferenceProperty(dtoList, new CurrencyDTO(), "idcurrency", propertyName2, selectField2);


        }
        /// <summary>
        /// Pre-receive rows resolve only their voucher type, under the RetailSettlePreReceives.
        /// path prefix.
        /// </summary>
        public void SyncReferencePropertyForPreReceive(IList<DTO> dtoList)
        {
            //单据类型
            string propertyName = "VoucherType";
            string selectField = SelectFieldHelper.GetSelectField("VoucherTypeDefault");
            selectField = srv.GetSelectFields("RetailSettle", "RetailSettlePreReceives.VoucherType", selectField);
            base.SyncReferenceProperty(dtoList, new VoucherTypeDTO(), "idvouchertype", propertyName, selectField);
        }
    }
}
