/*
 * Fills reference properties on a retail voucher and, on request, on its four kinds of lines. The
 * header pass runs the base sync first, stops when NeedSyncReference rejects the new DTO, and then
 * syncs store, person, project, business type, voucher type, marketing organization, member, store
 * department, member type and member district on the new and old DTOs together. When withDetail is
 * set, each voucher's sale, payment, storage and NortaRixuponDetails lines are gathered and passed
 * to a sync method for that kind. Most lookups take their field list from an RE default that
 * custom display settings under a Retail path can override.
 */
using System.Collections.Generic;
using Ufida.T.RE.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SCM.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.RE.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 同步零售单引用属性
    /// </summary>
	public class RetailSysncReference : AbstractSyncReference
    {
        /// <summary>
        /// 查询服务,用于获取自定义显示项
        /// </summary>
        private IVoucherService srv = ServiceFactory.getService<IVoucherService>();

        /// <summary>
        /// 同步引用属性，合并方法
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO"></param>
        /// <param name="withDetail"></param>
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            // The base sync runs before the gate, so it still applies when NeedSyncReference
            // returns false.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
            if (!base.NeedSyncReference(newDTO))
            {
                return;
            }
            // Null DTOs are left out; if both are null, every lookup below runs on an empty list.
            // The old DTO is synced in the same queries as the new one.
            List<DTO> dtoList = new List<DTO>();
            if (newDTO != null)
            {
                dtoList.Add(newDTO);
            }
            if (oldDTO != null)
            {
                dtoList.Add(oldDTO);
            }
            //仓库
            string domainName = "Store";
            string selectField = SelectFieldHelper.GetSelectField("StoreDefault");
            // The store default list is replaced by the custom setting at path Store; the header
            // blocks below follow the same two-step pattern, each with its own path.
            selectField = srv.GetSelectFields("Retail", "Store", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.StoreDTO(), "idstore", domainName, selectField);

            //业务员//采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "Person";
            selectField = SelectFieldHelper.GetSelectField("PersonDefault");
            selectField = srv.GetSelectFields("Retail", "Person", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.PersonDTO(), "idperson", domainName, selectField);

            //项目//采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "Project";
            selectField = SelectFieldHelper.GetSelectField("ProjectDefault");
            selectField = srv.GetSelectFields("Retail", "Project", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.ProjectDTO(), "idproject", domainName, selectField);

            //业务类型//采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "BusiType";
            selectField = SelectFieldHelper.GetSelectField("BusiTypeDefault");
            selectField = srv.GetSelectFields("Retail", "BusiType", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.BusiTypeDTO(), "idbusitype", domainName, selectField);

            //交易类型//采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "VoucherType";
            selectField = SelectFieldHelper.GetSelectField("VoucherTypeDefault");
            selectField = srv.GetSelectFields("Retail", "VoucherType", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO(), "idvouchertype", domainName, selectField);

            //销售组织//采用RE默认显示项（如果自定义显示项不为空，则代用自定义显示项）
            domainName = "MarketingOrgan";
            selectField = SelectFieldHelper.GetSelectField("MarketingOrganDefault");
            selectField = srv.GetSelectFields("Retail", "MarketingOrgan", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.MarketingOrganDTO(), "idmarketingorgan", domainName, selectField);

            //会员
            domainName = "Member";
            selectField = SelectFieldHelper.GetSelectField("MemberDefault");
            selectField = srv.GetSelectFields("Retail", "Member", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberDTO(), "idmember", domainName, selectField);

            //增加目的仓库的部门同步用于计算
            domainName = "Department_Store";
            selectField = "ID,Code,Name";
            // iddepartment_store is read from the voucher itself; its field list is fixed with no
            // custom override, as are the member type and district lists below.
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.DepartmentDTO(), "iddepartment_store", domainName, selectField);

            domainName = "MemberType";
            selectField = "ID,Code,Name";
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberTypeDTO(), "idMembertype", domainName, selectField);

            domainName = "District_Member";
            selectField = "ID,Code,Name";
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.DistrictDTO(), "idDistrict_member", domainName, selectField);

            //处理分录引用
            if (withDetail)
            {
                // The four lists are created once, before the loop over vouchers, so when both new
                // and old DTOs are present, the second pass still holds the first voucher's lines
                // and syncs them again together with its own.
                IList<DTO> detailList = new List<DTO>();
                IList<DTO> payMentDetailList = new List<DTO>();
                IList<DTO> storageDetailList = new List<DTO>();
                IList<DTO> couponDetailList = new List<DTO>();

                // Each element is cast to RetailDTO, so both DTOs must be retail vouchers when
                // withDetail is set.
                foreach (RetailDTO item in dtoList)
                {
                    foreach (RetailDetailDTO detail in item.RetailDetails)
                    {
                        detailList.Add(detail);
                    }
                    if (detailList.Count >= 1)
                    {
                        // The first line carries the dynamic field MPSyncFlagForCount with value
                        // 600 only while the call runs; an empty list gets no flag. If the sync
                        // throws, the removal below is skipped and the field stays.
                        detailList[0].SetDynamicFieldValue("MPSyncFlagForCount", 600);
                    }
                    // Dispatches to this class's list override of SyncReferenceProperty, which
                    // handles sale lines.
                    this.SyncReferenceProperty(detailList);
                    if (detailList.Count >= 1)
                    {
                        detailList[0].RemoveDynamicFieldValue("MPSyncFlagForCount");
                    }

                    foreach (RetailPaymentDetailDTO detail in item.RetailPaymentDetails)
                    {
                        payMentDetailList.Add(detail);
                    }
                    if (payMentDetailList.Count >= 1)
                    {
                        // Payment lines get the same flag wrapping around their own sync, as do
                        // storage lines and NortaRixuponDetails lines below.
                        payMentDetailList[0].SetDynamicFieldValue("MPSyncFlagForCount", 600);
                    }
                    this.SyncReferencePropertyForPayment(payMentDetailList);
                    if (payMentDetailList.Count >= 1)
                    {
                        payMentDetailList[0].RemoveDynamicFieldValue("MPSyncFlagForCount");
                    }
                    foreach (RetailStorageDetailDTO detail in item.RetailStorageDetails)
                    {
                        storageDetailList.Add(detail);
                    }
                    if (storageDetailList.Count >= 1)
                    {
                        storageDetailList[0].SetDynamicFieldValue("MPSyncFlagForCount", 600);
                    }
                    // Storage lines sync only their member reference.
                    this.SyncReferencePropertyForStorage(storageDetailList);
                    if (storageDetailList.Count >= 1)
                    {
                        storageDetailList[0].RemoveDynamicFieldValue("MPSyncFlagForCount");
                    }

                    foreach (NortaRixuponDetailsDTO detail in item.NortaRixuponDetails)
                    {
                        couponDetailList.Add(detail);
                    }
                    if (couponDetailList.Count >= 1)
                    {
                        couponDetailList[0].SetDynamicFieldValue("MPSyncFlagForCount", 600);
                    }
                    this.SyncReferencePropertyForCoupon(couponDetailList);
                    if (couponDetailList.Count >= 1)
                    {
                        couponDetailList[0].RemoveDynamicFieldValue("MPSyncFlagForCount");
                    }
                }

            }

        }




        /// <summary>
        /// 同步引用属性
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            //存货
            string domainName = "Inventory";
            // Inventory must be synced first, because the loop below reads the Inventory field
            // that this call fills.
            string selectField = SelectFieldHelper.GetSelectField("InventoryDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Inventory", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.InventoryDTO(), "idinventory", domainName, selectField);
            //需要同步引用属性的参照存放于iList
            IList<DTO> iList = new List<DTO>();
            foreach (DTO item in dtoList)
            {
                // The value is cast with as, so lines without an inventory, or with a value of
                // another type, are skipped; there is no duplicate check, so an inventory appears
                // once per line that references it.
                InventoryDTO invent = item.GetFieldValue("Inventory") as InventoryDTO;
                if (invent != null)
                {
                    iList.Add(invent);
                }
            }
            // Unit prices are synced on the inventory objects themselves, not on the lines.
            this.SyncInvUnitPriceProperty(iList);//取存货价格

            //员工
            domainName = "Person";
            selectField = SelectFieldHelper.GetSelectField("PersonDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Person", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.PersonDTO(), "idperson", domainName, selectField);

            //项目
            domainName = "Project";
            selectField = SelectFieldHelper.GetSelectField("ProjectDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Project", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.ProjectDTO(), "idproject", domainName, selectField);

            //计量单位
            domainName = "Unit";
            selectField = SelectFieldHelper.GetSelectField("UnitDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Unit", selectField);
            // Unit and Unit2 start from the same UnitDefault list but are overridden separately,
            // under RetailDetails.Unit and RetailDetails.Unit2.
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.UnitDTO(), "idunit", domainName, selectField);

            domainName = "Unit2";
            selectField = SelectFieldHelper.GetSelectField("UnitDefault");
            selectField = srv.GetSelectFields("Retail", "RetailDetails.Unit2", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.UnitDTO(), "idunit2", domainName, selectField);


        }

        /// <summary>
        /// Syncs settlement style, bank account and currency on payment lines, each from its RE
        /// default overridden at a RetailPaymentDetails path.
        /// </summary>
        public void SyncReferencePropertyForPayment(IList<DTO> dtoList)
        {
            //结算方式
            string domainName = "SettleStyle";
            string selectField = SelectFieldHelper.GetSelectField("SettleStyleDefault");
            selectField = srv.GetSelectFields("Retail", "RetailPaymentDetails.SettleStyle", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.SettleStyleDTO(), "idsettlestyle", domainName, selectField);

            domainName = "BankAccount";
            selectField = SelectFieldHelper.GetSelectField("BankAccountDefault");
            selectField = srv.GetSelectFields("Retail", "RetailPaymentDetails.BankAccount", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.BankAccountDTO(), "idbankaccount", domainName, selectField);

            domainName = "Currency";
            selectField = SelectFieldHelper.GetSelectField("CurrencyDefault");
            selectField = srv.GetSelectFields("Retail", "RetailPaymentDetails.Currency", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DTO.CurrencyDTO(), "idcurrency", domainName, selectField);

        }

        /// <summary>
        /// Syncs only the member of storage lines, with custom display fields read at
        /// RetailStorageDetails.Member.
        /// </summary>
        public void SyncReferencePropertyForStorage(IList<DTO> dtoList)
        {
            string domainName = "Member";
            string selectField = SelectFieldHelper.GetSelectField("MemberDefault");
            selectField = srv.GetSelectFields("Retail", "RetailStorageDetails.Member", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberDTO(), "idmember", domainName, selectField);

        }

        /// <summary>
        /// Same member sync as for storage lines, but the custom fields come from
        /// NortaRixuponDetails.Member, so the two kinds of lines can show different member fields.
        /// </summary>
        public void SyncReferencePropertyForCoupon(IList<DTO> dtoList)
        {
            string domainName = "Member";
            string selectField = SelectFieldHelper.GetSelectField("MemberDefault");
            selectField = srv.GetSelectFields("Retail", "NortaRixuponDetails.Member", selectField);
            this.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberDTO(), "idmember", domainName, selectField);

        }
    }
}
