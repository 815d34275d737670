/*
 * Handles the member stored-value voucher ("ME26"): it validates amounts and settlement lines,
 * matches gift and member-upgrade rules with SQL, fills the computed detail fields, and saves
 * through the base entity and the voucher-code service. Create and Update run the same chain:
 * amount and settlement checks, header member, duplicate check, reference sync, then SelectRules.
 * SelectRules must run just before Be.Create or Be.Update, because it writes fields that are saved
 * with the voucher. Audit and Unaudit pass dictionaries of SQL expressions to IMember, which adds
 * or reverses balances, integral and member type, and they insert or delete upgrade records. Other
 * entry points cover external and batch creation with a log table, scheduled posting, POS totals,
 * and sync from U-member downloads. The only instance state is the voucher-type service field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Ufida.T.DR.Base;
using Ufida.T.ME.DTO;
using Ufida.T.ME.BE;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.DataAuth;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.ARAP.Interface;
using UserDTO = Ufida.T.EAP.Privilege.DTO.UserDTO;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// 会员储值单料单服务提供类
    /// </summary>
    public class MemberStorageBP : BusinessVoucherBpBase<MemberStorage, MemberStorageDTO>
    {
        /// <summary>
        /// Used with voucher type "ME26": DoCodeConcurrent after Create and Update,
        /// DoBreakNumberCode after Delete, and GetNewAutoCode in the external and sync creation
        /// paths.
        /// </summary>
        private IVoucherTypeService voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();

        public override MemberStorageDTO FindById(object id)
        {
            // The base lookup comes first, so a voucher missing from storage raises the
            // concurrency error before any authorization check is tried.
            var storage = base.FindById(id);
            if (storage == null)
            {
                throw new BusinessException("BAP_ConcurrencyException");
            }
            // The voucher is read a second time as a count under the data-authorization clause. A
            // voucher that exists but that the user may not see therefore ends in PR_UA_00011
            // instead of being returned.
            var persister = new NewDTOPersister();
            var cmdPersister = new OqlCommand();
            // The ID is turned into a quoted literal with single quotes doubled, so any ID type is
            // compared as text in the OQL filter.
            var where = typeof(MemberStorageDTO).Name + ".ID = '" + id.ToString().Replace("'", "''") + "'";
            // The authorization fragment for module "ME", voucher "ME26" and action "findPage" is
            // ANDed onto the ID filter. The count therefore respects the same row rights as the
            // list page.
            var sql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME26", "findPage");
            where = where + " and " + sql;
            // A blank MemberStorageDTO is passed only to tell GetCount which entity to count. The
            // result is turned into a string and parsed, so any count above zero means the voucher
            // is visible.
            var iCount = int.Parse(persister.GetCount(Activator.CreateInstance(typeof(MemberStorageDTO)) as MemberStorageDTO, where).ToString());
            if (iCount > 0)
            {
                return storage;
            }
            else
            {
                throw new BusinessException("PR_UA_00011");
            }
        }
        #region 储值单自动规则获取方法
        /// <summary>
        /// memberTable is SQL text for a derived table with the columns memberid, thisStorageAmount
        /// and balanceTotalStorage; SelectRules builds it as literal selects joined by union all.
        /// One row comes back per matching rule per member, so a member can appear several times.
        /// </summary>
        public DataTable getMemberStorageRules(DateTime voucherDate, string memberTable)
        {
            DBSession session = DBSessionFactory.getDBSession();
            #region SQL
            // A rule applies when the voucher date lies inside its effective and expiry dates,
            // where a null bound leaves that side open. Type '2099' compares this storage amount
            // with FullAmount, and type '2100' compares the cumulative balance after this storage.
            // Example: storing 500 on a prior cumulative 800 fails a '2099' rule of 1000 but
            // passes a '2100' rule of 1000, since 1300 >= 1000.
            string sql = @"Select MemberTable.memberid,StorageRule.PresentAmount,StorageRule.StorageType,StorageRule.FullAmount,StorageRule.isStorageIntegral,Enum.Name,Enum.ID,Enum.Code AS EnumCode
                                    From AA_DR_MemberType_StorageRule StorageRule 
                                    Inner Join AA_DR_Member Member on Member.idmembertype=StorageRule.idMemberTypeDTO
                                    Inner Join (" + memberTable + @") MemberTable on Member.id=MemberTable.memberid 
                                    Left Join eap_EnumItem Enum on StorageRule.storagetype=Enum.id
                                    Where   (StorageRule.EffectiveDate<=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.EffectiveDate is NULL)
	                                        and (StorageRule.ExpirationDate>=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.ExpirationDate is NULL)
		                                    and ((MemberTable.thisStorageAmount>=StorageRule.fullamount and StorageRule.storagetype='2099')
                                            or (MemberTable.balanceTotalStorage>=StorageRule.fullamount and StorageRule.storagetype='2100'))";
            #endregion
            // Enum Name, ID and Code come from a left join, so they are null when a rule's storage
            // type has no enum item. SelectRules uses Name for the description text and EnumCode
            // for ordering.
            return session.findDataTable(sql);

        }

        /// <summary>
        /// 获取储值会员升级规则：返回符合储值会员升级规则的会员信息（会员类型ID、会员ID、最低储值金额、升级后会员类型名称)
        /// </summary>
        /// <param name="memberTable">所有需要储值的会员信息（会员ID、本次储值金额、累计储值金额）</param>
        /// <returns>符合储值会员升级规则的会员信息（会员类型ID、会员ID、最低储值金额、升级后会员类型名称）</returns>
        public DataTable getMemberUpgradeRules(string memberTable)
        {
            DBSession session = DBSessionFactory.getDBSession();

            // Upgrade settings are matched on the member's current type as the "before" type, and
            // only this storage amount is compared with LowestStorageAmount; the cumulative
            // balance plays no part. The target type's name comes from a left join and can be
            // null.
            string sql = @"select UpgradeSetting.idaftermemtype,UpgradeSetting.LowestStorageAmount,AfterMemberType.name,MemberTable.memberid
		                            from ME_MemberUpgradeSetting  UpgradeSetting 
		                            inner join AA_DR_MemberType MemberType on UpgradeSetting.idbeforememtype=MemberType.id
		                            inner join AA_DR_Member Member on Member.idmembertype=MemberType.id
                                    inner join 
                                    (" + memberTable + @")MemberTable on MemberTable.memberid=Member.id
                                    left join AA_DR_MemberType AfterMemberType on AfterMemberType.id=UpgradeSetting.idaftermemtype
                                    where UpgradeSetting.LowestStorageAmount<=MemberTable.thisStorageAmount";

            return session.findDataTable(sql);

        }
        #endregion
        #region 重载的Biz基类方法
        /// <summary>
        /// 获取会员储值单实例
        /// </summary>
        /// <param name="args">参数：已经由Bizbase所封装的参数</param>
        /// <returns></returns>
        public override MemberStorageDTO GetInstance(object args)
        {
            // The base instance gets the defaults a fresh voucher needs, each taken as enum code
            // "00": post state, reconciliation status and data source. Create applies the same
            // data source and reconciliation defaults only when they are null, so vouchers built
            // elsewhere end up the same.
            MemberStorageDTO instance = base.GetInstance(args);
            IEnumService service = ServiceFactory.getService<IEnumService>();
            instance.PostState = service.getEnumValue("DocPostStates", "00");
            UserDTO userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            // The marketing organ comes from the current user, both as the object and as its ID,
            // so the header reference and the key agree.
            instance.MarketingOrgan = userDTO.MarketingOrganDTO;
            instance.IdmarketingOrgan = userDTO.IdMarketingOrgan; //营销中心            
            instance.ReconciliationStatus = service.getEnumValue("TickState", "00");//是否核对状态
            instance.DataSource = service.getEnumValue("MemberStorageDataSource", "00");//数据来源默认为“后台手工”
            return instance;
        }

        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Passes paging straight to the base implementation, with the same filter, page and
            // field arguments.
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }

        public override UFTable FindDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Detail paging goes through a new MemberStorage entity's FindPage instead of
            // base.FindDetailPage, so it shares the header entity's paging query.
            return new MemberStorage().FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }

        /// <summary>
        /// 添加会员储值单
        /// 1、检查：储值、赠送金额、储值结算明细
        /// 2、检查单据日期是否为开账日期之前
        /// 3、检查会员是否重复
        /// 4、检查会员状态
        /// 5、获取储值单自动规则
        /// 6、组织区域服务公司赋值
        /// 7、调用BE的Create方法，编码服务
        /// </summary>
        /// <param name="dto">传入库存单实体</param>
        public override void Create(MemberStorageDTO dto)
        {
            // The stopwatch covers the whole create. If any check throws, LogPerformance is never
            // reached and nothing is logged for that call.
            Stopwatch watch = new Stopwatch();
            watch.Start();
            // Amount and settlement checks run on the values as sent, before any default or rule
            // changes the details. A failure throws before anything is saved.
            CheckStorageAmount(dto);//检查储值金额            
            CheckMultiSettleDetailCount(dto);//检查储值结算明细是否满足“会员储值使用”整单是否核对理论上
            // Data source and reconciliation status are filled only when the caller left them
            // null. Values from GetInstance or from a sync caller are kept.
            if (dto.DataSource == null)
            {
                EnumItem dataSource = ServiceFactory.getService<IEnumService>().getEnumValue("MemberStorageDataSource", "00");
                dto.DataSource = dataSource;
            }
            if (dto.ReconciliationStatus == null)
            {
                EnumItem tickState = ServiceFactory.getService<IEnumService>().getEnumValue("TickState", "00");
                dto.ReconciliationStatus = tickState;
            }
            // The header member is set from the details before the duplicate check. Several
            // distinct members clear the header member and card code.
            SetHeadMember(dto);
            // CheckUpdate also checks the voucher date against account opening, then rejects any
            // member that appears on more than one live row.
            CheckUpdate(dto);//检查会员是否重复
            // SelectRules reads each row's Member balances and type, so it runs after the
            // reference sync. It runs before saving because it writes the gift, upgrade and
            // balance fields that Be.Create stores.
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            SelectRules(dto);
            UserDTO userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            // The current user's marketing organ is used only when the voucher has none. A
            // caller-supplied organ is kept.
            if (dto.IdmarketingOrgan == null)
            {
                dto.MarketingOrgan = userDTO.MarketingOrganDTO;//营销中心
                dto.IdmarketingOrgan = userDTO.IdMarketingOrgan; //营销中心
            }             
            var persister = new NewDTOPersister();//持久层对象
            PartnerDTO partner = new PartnerDTO();//客商
            OqlCommand cmdPartner = new OqlCommand();//客商专用的查询Ogl
            // The partner is looked up under the current user's marketing organ, not the voucher's
            // IdmarketingOrgan. Only partners with SellCustomer=1 and disabled=0 qualify, and only
            // ID, Code and Name are read.
            cmdPartner.WhereOql = " SellCustomer=1 And disabled=0 And idMarketingOrgan='" + userDTO.MarketingOrganDTO.ID?.ToString() + "'";
            cmdPartner.OPathStr = "ID,Code,Name";
            var Partnertables = persister.SearchTable(partner, cmdPartner);
            // The first returned row becomes the partner. If no partner qualifies, creation stops
            // with ME_MemberStorage_NoPartner, even when the voucher already had a customer.
            if (Partnertables != null && Partnertables.DataTable.Rows.Count > 0)
            {
                partner = Partnertables.getDTO(partner, 0) as PartnerDTO;
            }
            else
            {
                throw new BusinessException("ME_MemberStorage_NoPartner");
            }
            if (partner != null)
            {
                // The same partner is written as both customer and settlement customer,
                // overwriting any value the caller set.
                dto.Idcustomer = partner.ID;
                dto.Customer = partner;
                dto.IdsettleCustomer = partner.ID;
                dto.SettleCustomer = partner;
            }
            // The entity saves first, then DoCodeConcurrent handles the "ME26" code for the saved
            // voucher, so the code step sees the persisted record.
            base.Be.Create(dto);
            voucherTypeSrv.DoCodeConcurrent("ME26", dto);            
            LogPerformance.Info("MemberStorageBP.Create", watch);           
        }        
        /// <summary>
        /// 获取单个储值单的储值、赠送规则
        /// </summary>
        /// <param name="dto">储值单</param>
        protected void SelectRules(MemberStorageDTO dto)
        {
            // Both tables start empty and receive rows from every batch through Merge. A Select on
            // them then finds all matches for a member.
            DataTable dtRules = new DataTable();//满足储值规则
            DataTable dtUpgradeRules = new DataTable();//满足储值升级规则
            StringBuilder sbMemberids = new StringBuilder();//所有储值会员SQL记录表
            EAP.Interface.IEnumService enumService = ServiceFactory.getService<EAP.Interface.IEnumService>();
            IList<MemberStorageDetailDTO> storageDetails = dto.StorageDetails;
            if (storageDetails != null && storageDetails.Count > 0)
            {
                // This running total of storage drives the integral at the end. Rows whose gift
                // rule has isStorageIntegral '0' are taken back out, so they earn no integral.
                decimal? totalThisStorage = 0;
                // Details are handled in blocks of 500, and the outer loop runs Count/500 + 1
                // times. With 1200 rows, r = 0, 1, 2 covers rows 0–499, 500–999 and 1000–1199.
                // With exactly 500 rows, r = 1 has an empty inner range.
                for (var r = 0; r <= storageDetails.Count / 500; r++)
                {
                    //将会员记录拼成联合查询，返回以多个会员（储值+累计储值）为参数的规则
                    for (var j = r * 500; j < storageDetails.Count && j < (1 + r) * 500; j++)
                    {
                        //删除的单据不计算
                        if (storageDetails[j].Status != DTOStatus.Deleted)
                        {
                            // Deleted rows are skipped, and " union all " goes only between
                            // selects, so the text stays one valid union.
                            if (sbMemberids.Length > 0)
                            {
                                sbMemberids.Append(" union all ");
                            }
                            sbMemberids.Append("select " );
                            // Each live row becomes a select of literals: this amount, the
                            // member's BalanceTotalStorage (null taken as 0) plus this amount, and
                            // the member ID in quotes. Example: balance 800 and storage 500 give
                            // "select 500 as thisStorageAmount,1300 as balanceTotalStorage,'7' as
                            // memberid".
                            sbMemberids.Append(storageDetails[j].ThisStorageAmount.ToString() + " as thisStorageAmount");
                            sbMemberids.Append("," + ((storageDetails[j].Member.BalanceTotalStorage == null ? 0 : storageDetails[j].Member.BalanceTotalStorage) + storageDetails[j].ThisStorageAmount).ToString() + " as balanceTotalStorage");
                            sbMemberids.Append(",'" + storageDetails[j].Idmember + "' as memberid");
                        }
                    }
                    // Rule dates are tested against the login date from the business context, not
                    // the voucher's own date.
                    dtRules.Merge(getMemberStorageRules(BusinessContext.Current.UserInfo.LoginDate, sbMemberids.ToString()));//满足储值规则
                    dtUpgradeRules.Merge(getMemberUpgradeRules(sbMemberids.ToString()));//满足储值升级
                }
                // The second pass works on the merged rule tables and covers all details. Deleted
                // rows are skipped again, so they get no amounts or text.
                foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
                {
                    if (storageDetail.Status != DTOStatus.Deleted)
                    {
                        // Every live row's amount is added before any rule is checked. Negative or
                        // zero rows also lower or keep the integral base.
                        totalThisStorage = totalThisStorage + storageDetail.ThisStorageAmount;
                        //当本次储值金额大于0的时候获取储值满赠规则
                        if (dtRules != null && dtRules.Rows.Count > 0 && storageDetail.ThisStorageAmount > 0)
                        {
                            // The best rule for the member is first by highest PresentAmount, then
                            // lowest enum code, then lowest FullAmount. Example: matches worth 50
                            // at 500 and 120 at 1000 pick the 120 rule.
                            DataRow[] drMemberdiscountRules = dtRules.Select("memberid='" + storageDetail.Idmember + "'", "PresentAmount Desc,EnumCode Asc,FullAmount Asc");
                            if (drMemberdiscountRules != null && drMemberdiscountRules.Length > 0)
                            {
                                // A gift amount the caller entered is kept, and only a null gift
                                // is filled from the rule. The description, FullAmount and
                                // StorageType are always overwritten from the chosen rule.
                                if (storageDetail.ThisPresentAmount == null)
                                {
                                    storageDetail.ThisPresentAmount = decimal.Parse(drMemberdiscountRules[0]["PresentAmount"].ToString());//固定
                                }
                                // The text is the rule's enum name, "满", FullAmount to two
                                // decimals, "赠送", PresentAmount to two decimals, then "；".
                                // Example: a '2099'-type name with 1000 and 120 gives name +
                                // "满1000.00赠送120.00；".
                                storageDetail.StorageDetails = drMemberdiscountRules[0]["Name"].ToString() + "满" + SCMFormat.FormatDecimal(SafeConvert.SafeDecimal(drMemberdiscountRules[0]["FullAmount"].ToString(), 0M), 2) + "赠送" + SCMFormat.FormatDecimal(SafeConvert.SafeDecimal(drMemberdiscountRules[0]["PresentAmount"].ToString(), 0M), 2) + "；";//固定                                    
                                storageDetail.FullAmount = decimal.Parse(drMemberdiscountRules[0]["FullAmount"].ToString());//固定
                                storageDetail.StorageType = enumService.getEnumItem(drMemberdiscountRules[0]["ID"].ToString());//固定
                                // When the chosen rule does not grant integral, this row's amount
                                // is taken back out of the integral base. Example: rows of 1000
                                // and 300 where only the 300 row's rule has '0' leave a base of
                                // 1000.
                                if (drMemberdiscountRules[0]["IsStorageIntegral"].ToString() == "0")
                                {
                                    totalThisStorage = totalThisStorage - storageDetail.ThisStorageAmount;//储值金额赠送积分与储值多少无关
                                }
                            }
                            else
                            {
                                // When the member has no matching rule, only the description is
                                // cleared. Unlike the branch below, FullAmount and StorageType
                                // keep whatever they held.
                                storageDetail.StorageDetails = string.Empty;//固定
                            }                                
                        }
                        else
                        {
                            storageDetail.StorageDetails = string.Empty;
                            storageDetail.FullAmount = null;
                        }
                        //会员升级
                        if (dtUpgradeRules != null && dtUpgradeRules.Rows.Count > 0)
                        {
                            // Upgrades are considered only for positive amounts. The candidate
                            // with the highest LowestStorageAmount wins, so a member meeting both
                            // 500 and 2000 thresholds gets the 2000 target.
                            if (storageDetail.ThisStorageAmount > 0)
                            {
                                DataRow[] drUpgradeRule = dtUpgradeRules.Select("memberid='" + storageDetail.Idmember + "'", "LowestStorageAmount Desc");
                                if (drUpgradeRule != null && drUpgradeRule.Length > 0)
                                {
                                    //获得符合的升级规则，见调研文档
                                    if (storageDetail.IdmemberType == null)
                                    {
                                        // A target type already on the row is kept. A non-null
                                        // IdmemberType is what Audit and Unaudit test to decide
                                        // whether upgrade records are written or deleted.
                                        storageDetail.IdmemberType = drUpgradeRule[0]["idaftermemtype"];
                                    }
                                    // The upgrade text is added after any gift text, so a row can
                                    // show both, for example the gift text followed by
                                    // "一次性储值满2000.00升级到" and the target type name.
                                    storageDetail.StorageDetails = storageDetail.StorageDetails + "一次性储值满" + SCMFormat.FormatDecimal(SafeConvert.SafeDecimal(drUpgradeRule[0]["LowestStorageAmount"].ToString(), 0M), 2) + "升级到" + drUpgradeRule[0]["Name"].ToString();
                                }
                            }
                        }
                        #region 会员余额相关的非规则性赋值
                        // The amounts after storage: valid = this + gift, total = this + member
                        // TotalStorage, cumulative = this + member BalanceTotalStorage,
                        // after-balance = valid + member BalanceStorage. Example: storage 1000,
                        // gift 120 and balance 300 give valid 1120 and after-balance 1420. A null
                        // ThisStorageAmount makes each sum null.
                        storageDetail.ThisValidStorageAmount = (storageDetail.ThisStorageAmount) + SafeConvert.SafeDecimal(storageDetail.ThisPresentAmount);//固定                  
                        storageDetail.TotalStorageAmount = (storageDetail.ThisStorageAmount) + SafeConvert.SafeDecimal(storageDetail.Member.TotalStorage);//固定                       
                        storageDetail.BalanceTotalStorage = (storageDetail.ThisStorageAmount) + SafeConvert.SafeDecimal(storageDetail.Member.BalanceTotalStorage);//固定                   
                        storageDetail.AfterBalanceStorage = (storageDetail.ThisValidStorageAmount) + SafeConvert.SafeDecimal(storageDetail.Member.BalanceStorage);//固定                                                 
                        // The member's type before this voucher is stored on the row. Unaudit
                        // restores the member to this value, and DeleteMemberUpgrade uses it to
                        // match records.
                        storageDetail.IdmemberTypeBefore = storageDetail.Member.IdmemberType;
                        // Rows loaded unchanged are marked Updated so that the recomputed amounts
                        // and text are written by the save that follows.
                        if (storageDetail.Status == DTOStatus.UnModified)
                        {
                            storageDetail.Status = DTOStatus.Updated;
                        }
                        #endregion
                    }
                }
                // Integral is computed only when the voucher names an integral member whose member
                // type is loaded. Otherwise dto.Integral keeps its earlier value.
                if (dto.IntegralMember != null)
                {
                    //储值赠送积分
                    MemberTypeDTO memberTypeDTO = dto.IntegralMember.MemberType;
                    if (memberTypeDTO != null)
                    {
                        bool isGiftIntegralForStorage = true;
                        // A member type without storage rule details falls back to the account
                        // option "MemberStorageIsIntegral", which must be "1" to grant integral. A
                        // type with rule details grants it by default.
                        if (memberTypeDTO.StorageRuleDetails == null || memberTypeDTO.StorageRuleDetails.Count == 0)
                        {
                            //为了兼容，针对第9补丁通用会员方案之前的老数据了
                            IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
                            isGiftIntegralForStorage = "1" == accountOptionService.GetAccountInfo("ME", "MemberStorageIsIntegral").Value;
                        }
                        // Both the earning amount and the integral per amount must be non-null and
                        // non-zero. The non-zero GeneralAmount also keeps the division below from
                        // dividing by zero.
                        if (memberTypeDTO.GeneraIIntegral != null && memberTypeDTO.GeneraIIntegral != 0
                            && memberTypeDTO.GeneralAmount != null && memberTypeDTO.GeneralAmount != 0
                            && isGiftIntegralForStorage //储值会员方案启用、赠送积分
                            )
                        {
                            // Scale defaults to 0, giving whole integral. It becomes the
                            // configured precision only when the keep-decimal option is "1" and
                            // the precision option is non-empty.
                            int scale = 0;

                            IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
                            var accKeepDecimal = accountOptionService.GetAccountInfo("ME", "MEIntegralKeepDecimal");  //是否保留小数（是：使用小数精度；否：按整数向下取整）
                            var accKeepDecimalPrecision = accountOptionService.GetAccountInfo("ME", "MEIntegralKeepDecimalPrecision");  //小数精度
                            if (accKeepDecimal != null && accKeepDecimalPrecision != null && !String.IsNullOrEmpty(accKeepDecimalPrecision.Value))
                            {
                                scale = accKeepDecimal.Value.Trim() == "1" ? Convert.ToInt32(accKeepDecimalPrecision.Value) : 0;
                            }

                            // Integral = base / GeneralAmount * GeneraIIntegral, rounded with
                            // decimal.Round, which rounds a midpoint to even. Example: base 1050,
                            // amount 100, integral 1 gives 10.5, which is 10 at scale 0 and 10.50
                            // at scale 2.
                            dto.Integral = decimal.Round((totalThisStorage / memberTypeDTO.GeneralAmount * memberTypeDTO.GeneraIIntegral).Value, scale);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查储值金额
        /// </summary>
        /// <param name="dto">参数</param>
        public void CheckStorageAmount(MemberStorageDTO dto)
        {
            // The member service supplies balances and U-member status without data authorization,
            // so the checks work on any member the voucher names.
            IMember memberService = ServiceFactory.getService<IMember>();
            decimal? storageAmount = 0;//储值金额
            decimal? PresentStorageAmount = 0;//储值赠送金额
            // The sums use nullable arithmetic: one null amount on a live row turns the total
            // null. A null total fails the header comparison below unless the header amount is
            // also null.
            foreach (MemberStorageDetailDTO detail in dto.StorageDetails)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    storageAmount = storageAmount + detail.ThisStorageAmount;
                    PresentStorageAmount = PresentStorageAmount + detail.ThisPresentAmount;
                    // The member is loaded for every live row, because the card code appears in
                    // each error and the balances are needed for negative rows.
                    MemberDTO member = memberService.FindByIdNoAuth(detail.Idmember);    
                    // A negative row is a withdrawal. For a member linked to a U-member, a
                    // positive gift on that row is refused before the balance check.
                    if (detail.ThisStorageAmount < 0)
                    {
                        if (memberService.IsEnableUMemberAndUID(detail.Idmember))
                        {
                            if (detail.ThisPresentAmount > 0)
                            {
                                throw new BusinessException("ME_MemberStorage_UMemberStorageError", member.CardCode);
                            }   
                        }
                        // A stored balance that is non-blank but does not parse as a decimal is
                        // treated as encrypted and decrypted before use. This happens only on this
                        // negative-row path.
                        if (!string.IsNullOrWhiteSpace(member.BalanceStorage) && !decimal.TryParse(member.BalanceStorage, out decimal outResults))
                        {
                            member.BalanceStorage = DESSecurity.DecryptString(member.BalanceStorage);
                        }
                        //赠送金额为负，但是负赠送金额小于赠送金额
                        if (SafeConvert.SafeDecimal(member.BalanceStorage) - SafeConvert.SafeDecimal(member.BalanceInteForStorage) + SafeConvert.SafeDecimal(detail.ThisStorageAmount) + SafeConvert.SafeDecimal(detail.ThisPresentAmount) < 0)
                        {
                            throw new BusinessException("ME_MemberStorage_BalanceStorageAmountNot", member.CardCode);//【会员卡号】已储值账户可用金额不足                         
                        }
                    }
                    else
                    {
                        //从U会员同步来的赠送金额不能为负
                        if (memberService.IsEnableUMemberAndUID(detail.Idmember) && detail.ThisPresentAmount < 0)
                        {
                            throw new BusinessException("ME_MemberStorage_UMemberStorageError", member.CardCode);
                        }

                    }
                    //检查本次赠送和储值本次的符号需要一致
                    if (detail.ThisStorageAmount * detail.ThisPresentAmount < 0)
                    {
                        throw new BusinessException("AADR_Member_Error_00028", "会员" + member.CardCode + "的本次赠送金额和本次储值金额的正负值应该一致");
                    }

                }
            }
            // The header amount must equal the sum of live detail amounts exactly, with no
            // tolerance.
            if (storageAmount != dto.StorageAmount)
            {
                throw new BusinessException("ME_MemberStorage_StorageAmount", string.Empty);//储值表头金额与储值明细合计行的储值金额不一致
            }     

            // A negative total gift may not exceed the total storage in size. Example: storage
            // -100 with gift -150 throws, while gift -80 passes.
            if (PresentStorageAmount < 0 && Math.Abs(PresentStorageAmount.Value) > Math.Abs(storageAmount.Value))
            {
                throw new BusinessException("ME_MemberStorage_PresentAmount", string.Empty);
            }           
            // The live settlement lines must also add up to the header amount, so details, header
            // and settlement all agree before saving.
            decimal? detailStorageAmount = 0;
            foreach (MemberStorageMutiSettleDetailDTO detail in dto.StorageMutiSettleDetails)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    detailStorageAmount = detailStorageAmount + detail.StorageAmount;
                }
            }
            if (detailStorageAmount != dto.StorageAmount)
            {
                throw new BusinessException("ME_MemberStorage_StorageSettleAmount", string.Empty);//储值结算明显的结算金额合计与储值表头金额不一致
            }
        }
        /// <summary>
        /// 检查储值结算明细，如果是储值结算方式和银行账户必输参数控制整单是否核对理论值，检查传入的储值结算明细条数是否满足“储值结算方式”和“银行账户”的整单核对条数
        /// </summary>
        /// <param name="dto">表头信息</param>
        public void CheckMultiSettleDetailCount(MemberStorageDTO dto)
        {
            // The store is loaded only when the voucher names one. Without a store, the settlement
            // style and account pairing is not checked at all.
            Ufida.T.AA.DR.Interface.IStore storeSrv = ServiceFactory.getService<Ufida.T.AA.DR.Interface.IStore>();
            int count = 0;
            StoreDTO storeDTO = null;
            if (dto.Idstore != null)
            {
                storeDTO = storeSrv.FindById(dto.Idstore);
            }
            IList<MemberStorageMutiSettleDetailDTO> detailAccountDTOs = dto.StorageMutiSettleDetails;
            // The account option "IsSettleStyleForStorage" decides whether settlement lines must
            // match the store's configured pairs of settlement style and bank account.
            string vouchercheck = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ME", "IsSettleStyleForStorage").Value;
            //“储值结算方式和银行账户必输”参数为“是”在保存的时候需要检查界面上明细页签的储值结算明细行的条数是否满足“储值结算方式和银行账户必输”参数为“是”的储值结算明细的条数
            if (detailAccountDTOs.Count == 0)
            {
                throw new BusinessException("ME_MemberStorage_MultiSettleDetailNull", string.Empty);
            }
            foreach (var detailAccountDTO in detailAccountDTOs)
            {
                // Every line, deleted ones included, must carry a non-zero amount, and a null
                // amount counts as zero. This runs before the deleted-line test.
                if (detailAccountDTO.StorageAmount.GetValueOrDefault() == 0)
                {
                    throw new BusinessException("ME_MemberStorage_StorageAmountZero", string.Empty);
                }
                if (detailAccountDTO.Status == DTOStatus.Deleted)
                {
                    // The count collects deleted lines plus matches found. At the end it must
                    // equal the full line count, so each live line is expected to add one match.
                    count++;  //计算删除行的条数                          
                }
                if (vouchercheck == "1")
                {
                    if (storeDTO != null && detailAccountDTO != null)
                    {
                        if (storeDTO.StorageSettleStyleDetails.Count > 0)
                        {
                            foreach (var storageSettleStyleDetail in storeDTO.StorageSettleStyleDetails)
                            {
                                // Pairs are compared as "styleId_accountId" text. Example: a store
                                // configured with "3_12" accepts a line with style 3 and account
                                // 12, and nothing else.
                                if ((storageSettleStyleDetail.IdstorageSettleStyle.ToString() + "_" + storageSettleStyleDetail.IdstorageBankAccount.ToString()).Equals(detailAccountDTO.IdsettleStyle.ToString() + "_" + detailAccountDTO.IdbankAccount.ToString()))
                                {
                                    count++;
                                }
                            }
                        }
                        else
                        {
                            // With the option on and a store found, a store that has no configured
                            // pairs refuses the voucher at the first line.
                            throw new BusinessException("ME_MemberStorage_StorageSettleStyleOrBankAccount", string.Empty);
                        }
                    }
                }
            }
            // The final count check runs only in the case where the loop could count matches.
            // Example: 3 lines, 1 deleted and 2 matching, give 3 = 3 and pass, while one unmatched
            // live line gives 2 ≠ 3 and throws.
            if (vouchercheck == "1" && storeDTO != null && storeDTO.StorageSettleStyleDetails.Count > 0)
            {
                if (count != detailAccountDTOs.Count)
                {
                    throw new BusinessException("ME_MemberStorage_StorageSettleStyleOrBankAccount", string.Empty);
                }
            }
        }

        /// <summary>
        /// 检查储值账户是否有足够的余额
        /// </summary>
        /// <param name="dto">参数</param>
        public void CheckSBalancetorage(MemberStorageDTO dto)
        {
            // Before unaudit, each live row's storage plus gift must fit in the member's available
            // balance (BalanceStorage minus BalanceInteForStorage). Example: available 900 against
            // a row of 1000 + 120 puts that card code on the list.
            IMember memberService = ServiceFactory.getService<IMember>();
            StringBuilder sbMember = new StringBuilder(); //记录储值账户可用余额不足的会员卡号
            foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
            {
                if (storageDetail.Status != DTOStatus.Deleted)
                {
                    MemberDTO member = memberService.FindByIdNoAuth(storageDetail.Idmember);
                    if (SafeConvert.SafeDecimal(member.BalanceStorage) - SafeConvert.SafeDecimal(member.BalanceInteForStorage) < SafeConvert.SafeDecimal(storageDetail.ThisStorageAmount) + SafeConvert.SafeDecimal(storageDetail.ThisPresentAmount))
                    {
                        sbMember.Append(member.CardCode + ",");
                    }
                }
            }
            // Every failing card code is gathered first and reported once, comma-separated, with
            // the trailing comma removed.
            if (sbMember.Length > 0)
            {
                throw new BusinessException("ME_MemberStorage_BalanceStorageForUnAudit", sbMember.Remove(sbMember.Length - 1, 1).ToString());
            }
        }
        /// <summary>
        /// 当储值单为反核对时检查目前会员的状态是否为“1636”
        /// </summary>
        /// <param name="dto">储值单</param> 
        /// <returns></returns>
        public void CheckMemberStateBeforeUnaudit(MemberStorageDTO dto)
        {
            #region 储值会员金额可用性判定
            IMember memberService = ServiceFactory.getService<IMember>();

            // When the U-member feature is on, any row whose member has a mobile phone blocks
            // unaudit. Otherwise the member's state ID must equal "1636", compared without regard
            // to case. All rows are checked, including ones marked Deleted.
            var UMemberIsEnabled = memberService.IsEnableUMember();
            foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
            {
                MemberDTO member = memberService.FindById(storageDetail.Idmember);
                if (UMemberIsEnabled && !string.IsNullOrWhiteSpace(member.Mobilephone))
                {
                    throw new BusinessException("ME_MemberStorage_UMemberUnAudit", member.CardCode);
                }
                else
                {
                    if (!member.MemberState.Id.Equals("1636", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new BusinessException("ME_MemberStorage_MemberStateUnAudit", member.CardCode);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 修改会员储值单
        /// 1、检查会员是否重复
        /// 2、检查单据日期是否为开账日期之前
        /// 3、检查储值单金额之类的是否正确
        /// 4、调用BE的Update方法，编码服务
        /// </summary>
        /// <param name="dto">传入会员储值单实体</param>
        public override void Update(MemberStorageDTO dto)
        {
            // The voucher date is checked here and again inside CheckUpdate. The duplicate-member
            // check runs before the amount checks, which is the reverse of the order in Create.
            ValidateHelper.CheckVoucherDate(dto);//没有开账不能编辑之前的单据
            CheckUpdate(dto);//检查会员是否重复
            CheckStorageAmount(dto);//检查储值金额            
            CheckMultiSettleDetailCount(dto);//检查储值结算明细是否满足“会员储值使用”整单是否核对理论上
            // The steps from the header member on match Create. Update does not apply the data
            // source, reconciliation, marketing organ or partner defaults, so those stored values
            // are kept.
            SetHeadMember(dto);
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            SelectRules(dto);
            // The entity saves, then the "ME26" code step runs on the saved voucher, as in Create.
            base.Be.Update(dto);
            voucherTypeSrv.DoCodeConcurrent("ME26", dto);
        }

        /// <summary>
        /// 删除会员储值单
        /// 1、检查单据是否被引用
        /// 2、检查单据是否可以删除(如果单据组织了审核业务流的时候，就要检查)
        /// 3、调用BE的Delete方法
        /// 4、断号回收服务
        /// </summary>
        /// <param name="dto">传入会员储值单实体</param>
        public override void Delete(MemberStorageDTO dto)
        {
            // The delete check runs first. The code is returned to the voucher-type service only
            // after the entity delete succeeds.
            CheckDelete(dto);
            base.Be.Delete(dto);
            voucherTypeSrv.DoBreakNumberCode("ME26", dto);
        }
        #endregion
        #region 本类方法

        /// <summary>
        /// 修改单据的检查
        /// 1、检查会员是否重复
        /// 2、检查单据日期是否为开账日期之前
        /// </summary>
        /// <param name="dto">传入会员储值单实体</param>
        private void CheckUpdate(MemberStorageDTO dto)
        {
            // The voucher-date check comes first, so a closed-period voucher fails before
            // duplicates are looked at.
            ValidateHelper.CheckVoucherDate(dto);
            //定义会员行号等于会员行号的list
            List<int> member = new List<int>();
            //定义字符串字典,用来放不重复的所有会员主键
            Dictionary<string, object> dictMember = new Dictionary<string, object>();
            //循环储值单中的会员明细行
            foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
            {
                // Deleted rows are ignored. The first live row of a member goes into the
                // dictionary, and each later row of the same member adds its display row number.
                if (storageDetail.Status != DTOStatus.Deleted)
                {
                    //如果字典存在这个主键,则把会员的行号加到list中
                    if (dictMember.ContainsKey(storageDetail.Idmember.ToString()))
                    {
                        // The row number is the row Code parsed as an integer plus one, so Code
                        // must be numeric text. Example: rows coded "0", "1", "2" with rows 0 and
                        // 2 for the same member report "3".
                        member.Add(int.Parse(storageDetail.Code) + 1);
                    }
                    else
                    {
                        //如果字典不存在这个主键,则把会员的主键加到键表中
                        dictMember.Add(storageDetail.Idmember.ToString(), null);
                    }
                }
            }
            //如果list会员数量大于0,则弹出错误提示                        
            if (member.Count > 0)
            {
                // All duplicate row numbers are joined with commas into one error, so the user
                // sees every repeat at once.
                throw new BusinessException("ME_IntegralForStorage_UpdateCheck", string.Join(",", member.ToArray()));
            }
        }
        /// <summary>
        /// 删除单据的检查：启用审核流程时，已审核的单据不能删除
        /// </summary>
        /// <param name="dto">传入会员储值单实体</param>
        private void CheckDelete(MemberStorageDTO dto)
        {
            // Deletion is blocked only when an audit process is configured and the voucher already
            // has a non-blank auditor.
            if (HasAuditProcess)
            {
                if (dto.Auditor != null && dto.Auditor.Trim().Length > 0)
                {
                    throw new BusinessException("ME_IntegralForStorage_Delete");
                }
            }
        }
        /// <summary>
        /// 检查传入的储值单单据ID,返回是否可以审核
        /// </summary>
        /// <param name="memberStorageId"></param>
        /// <returns></returns>
        private bool IsCanAudit(int memberStorageId)
        {
            EAP.Interface.IEnumService enumService = ServiceFactory.getService<EAP.Interface.IEnumService>();
            // The query looks for this voucher in post state "03" or "01", read through the enum
            // service and without taking locks.
            string sql = $"SELECT id FROM ME_MemberStorage WITH ( NOLOCK ) WHERE id={memberStorageId} AND poststate in ({enumService.getEnumValue("DocPostStates", "03").Id }," +
                $"{enumService.getEnumValue("DocPostStates", "01").Id })";
            // This returns true only when no such row exists; a null or empty result counts as
            // none. Audit uses it to make a second audit of the same voucher do nothing.
            return string.IsNullOrEmpty(Convert.ToString(DBSessionFactory.getDBSession().findValue(sql)));
        }
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="dto"></param>
        public override void Audit(MemberStorageDTO dto)
        {
            // The ID is converted to an integer for the state check, so the ID must be numeric.
            int supplierId = Convert.ToInt32(dto.ID);
            if (!IsCanAudit(supplierId))
            {
                return;
            }
            //审核通过之后，要判断会员类型是否升级
            EnumItem EnumState = ServiceFactory.getService<IEnumService>().getEnumValue("DocPostStates", "03");
            bool isUpgrade = false;
            dto.PostState = EnumState;
            dto.AuditedTime = DateTime.Now.ToString("HH:mm:ss");
            // The state, amount and settlement checks all run before any database write, so a
            // failure leaves the member and upgrade tables untouched.
            CheckMemberState(dto);
            CheckStorageAmount(dto);
            CheckMultiSettleDetailCount(dto);
            // One row with a target member type is enough. InsertMemberUpgrade then writes a
            // record for every row of this voucher whose stored idmembertype is not null.
            foreach (MemberStorageDetailDTO detail in dto.StorageDetails)
            {
                if (detail.IdmemberType != null)
                {
                    isUpgrade = true;
                    break;
                }
            }
            if (isUpgrade)
            {
                // Upgrade records are inserted before UpdateMemberForMemberRelate, so the "old
                // type" column still reads the member's type from before this audit.
                InsertMemberUpgrade(dto.ID);
            }
            //审核适配通用会员储值余额及积分等体系化的会员档案字段
            var param = new ParameterDTOByMember();
            // When the detail's target type is null, ISNULL keeps the member's current type, so
            // this expression never sets a member type to null.
            param.DicMember.Add("idmembertype", "ISNULL(Storage_b.idmembertype,AA_DR_MemberNew.idmembertype)");
            param.DicMember.Add("SqlFrom", " ME_MemberStorageDetail_b Storage_b,ME_MemberStorage MemberStorage ");
            // The filter ties AA_DR_MemberNew to this voucher's detail rows. The final <>
            // comparison drops rows with a null target type, because SQL treats a comparison with
            // null as not true.
            param.DicMember.Add("SqlWhere", " AA_DR_MemberNew.id=Storage_b.idmember and MemberStorage.id=Storage_b.idMemberStorageDTO and MemberStorage.id='" + dto.ID?.ToString() + "' and Storage_b.idmembertype <> AA_DR_MemberNew.idmembertype ");
            param.DicMember.Add("balancestorage", "Storage_b.thisvalidstorageamount"); //储值余额金额
            param.DicMember.Add("totalstorage", "Storage_b.thisstorageamount");  //累计储值金额
            // For detail type '2100', cumulative storage gets this amount minus the rule's
            // FullAmount; for any other type it gets the full amount. Example: 1500 under a
            // FullAmount of 1000 adds 500.
            param.DicMember.Add("balancetotalstorage", "(case Storage_b.storagetype when '2100' then Storage_b.thisstorageamount-Storage_b.fullamount else Storage_b.thisstorageamount end)");  //储值余额
            // The storage count goes up by one only for positive rows, so refunds and zero rows
            // leave it unchanged.
            param.DicMember.Add("storagetimes", " case when Storage_b.thisstorageamount>0 then 1 else 0 end ");  //储值次数
            param.DicMember.Add("BalanceStorageDiscount", "Storage_b.ThisPresentAmount"); //储值余额赠送（含类型）
            param.DicMember.Add("BalanceTotalStorageDiscount", "Storage_b.ThisPresentAmount");  //累计储值储值赠送（含类型）
            //储值存明细表 AA_DR_Member_Storage 储值状态 2121 储值 常规  2122 赠送
            param.DicMember.Add("MemberStorageSqlFrom", " ME_MemberStorageDetail_b Storage_b,ME_MemberStorage MemberStorage, AA_DR_MemberNew");
            param.DicMember.Add("MemberStorageSqlWhere", " AA_DR_Member_Storage.idmember=AA_DR_MemberNew.id and  AA_DR_Member_Storage.idmember=Storage_b.idmember and MemberStorage.id=Storage_b.idMemberStorageDTO and MemberStorage.id='" + dto.ID?.ToString() + "' ");

            UserDTO userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();//营销中心
            //1.是否有赠送？
            string storageType = "2121";//是否有赠送
            // If any detail has storage type "2126", the whole voucher's storage entry uses that
            // type. Otherwise it uses "2121".
            if (dto.StorageDetails.Count(a => a.StorageType != null && a.StorageType.Id == "2126") > 0)
            {
                storageType = "2126";//代表本次储值只赠送
            }
            #region 收集储值明细表
            var storageEntry = new Dictionary<string, string>();
            storageEntry.Add("storagetype", storageType ?? ""); //储值状态
            storageEntry.Add("createdate", " Storage.voucherdate ");
            storageEntry.Add("vouchercode", " Storage.code ");
            storageEntry.Add("storage", " Storage_b.thisstorageamount ");
            storageEntry.Add("DiscountAmount", " Storage_b.ThisPresentAmount ");
            storageEntry.Add("idmember", " Storage_b.idmember ");
            storageEntry.Add("idstore", " Storage.idstore ");
            storageEntry.Add("maker", " Storage.maker ");
            // The marketing organ in the storage entry is the current user's, written into the SQL
            // as a literal, not the voucher's own organ.
            storageEntry.Add("idmarketingOrgan", " " + userDTO.IdMarketingOrgan?.ToString() + " ");
            storageEntry.Add("SqlFrom", "  ME_MemberStorageDetail_b Storage_b left join ME_MemberStorage Storage on Storage_b.idMemberStorageDTO=Storage.id left join aa_dr_member member on Storage.idmember=member.id");
            // The storage entry covers every detail row of this voucher, joined to the header for
            // date, code, store and maker.
            storageEntry.Add("SqlWhere", " Storage.id='" + dto.ID?.ToString() + "' ");
            param.DicStorages.Add(storageEntry);
            #endregion
            // Integral entries are added only when the voucher names an integral member and
            // SelectRules left a non-null Integral. Otherwise no integral change is requested.
            if (dto.IdIntegralMember != null)
            {
                if (dto.Integral != null)
                {
                    //累积积分
                    param.DicMember.Add("balanceintegral", "MemberStorage.Integral");
                    param.DicMember.Add("totalintegral", "MemberStorage.Integral");
                    param.DicMember.Add("MemberIntegralSqlFrom", "AA_DR_Member_Integral, ME_MemberStorage MemberStorage ");
                    param.DicMember.Add("MemberIntegralSqlWhere", " AA_DR_Member_Integral.idmember=MemberStorage.idintegralmember and MemberStorage.id='" + dto.ID?.ToString() + "' ");
                    param.DicIntegral.Add("integraltype", "2120");//积分类型  2120  积分 累加
                    param.DicIntegral.Add("createdate", "MemberStorage.voucherdate");
                    param.DicIntegral.Add("vouchercode", "MemberStorage.code");
                    param.DicIntegral.Add("integral", "(MemberStorage.Integral)");
                    param.DicIntegral.Add("idmember", "MemberStorage.idintegralmember");
                    param.DicIntegral.Add("maker", "MemberStorage.maker");
                    // The change reason is a quoted SQL literal, so it is stored as text rather
                    // than read as a column.
                    param.DicIntegral.Add("integralChangeReason", "'储值积分'");
                    param.DicIntegral.Add("SqlFrom", " ME_MemberStorage MemberStorage ");
                    param.DicIntegral.Add("SqlWhere", "MemberStorage.id='" + dto.ID?.ToString() + "'");
                }
            }
            // The member service is fetched before base.Audit but used only after it. The
            // voucher's audited state is therefore saved before member balances are touched.
            IMember ser = ServiceFactory.getService<IMember>();

            base.Audit(dto);
            //update member
            ser.UpdateMemberForMemberRelate(param, dto);
        }

        /// <summary>
        /// 检查会员状态
        /// </summary>
        /// <param name="dto"></param>
        public void CheckMemberState(MemberStorageDTO dto)
        {
            // Every detail row, including deleted ones, must belong to a member whose state ID
            // equals "1636" without regard to case. The first failure reports its card code.
            IMember memberService = ServiceFactory.getService<IMember>();
            foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
            {
                MemberDTO member = memberService.FindByIdNoAuth(storageDetail.Idmember);
                if (string.Compare(member.MemberState.Id, "1636", true) != 0)
                {
                    throw new BusinessException("ME_MemberStorage_MemberState", member.CardCode);
                }
            }
        }
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="dto"></param>
        public override void Unaudit(MemberStorageDTO dto)
        {
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            bool isUpgrade = false;
            // Both checks run before any reversal: member state or U-member phone first, then
            // available balance.
            CheckMemberStateBeforeUnaudit(dto);
            CheckSBalancetorage(dto);
            // As in Audit, one row with a target type is enough to remove the upgrade records.
            // DeleteMemberUpgrade matches each row on both the target and the earlier type.
            foreach (MemberStorageDetailDTO detail in dto.StorageDetails)
            {
                if (detail.IdmemberType != null)
                {
                    isUpgrade = true;
                    break;
                }
            }
            if (isUpgrade)
            {
                DeleteMemberUpgrade(dto);
            }
            var param = new ParameterDTOByMember();
            // Each expression is the negative of the one Audit uses. Example: an audit that added
            // 1120 to the balance adds -1120 here, and storage times drop by one for positive
            // rows.
            param.DicMember.Add("balancestorage", "-Storage_b.thisvalidstorageamount"); //储值余额金额
            param.DicMember.Add("totalstorage", "-Storage_b.thisstorageamount");  //累计储值金额
            // For type '2100' this gives FullAmount minus this amount, the negative of Audit's
            // expression. Example: 1500 under 1000 adds -500.
            param.DicMember.Add("balancetotalstorage", "(case Storage_b.storagetype when '2100' then Storage_b.fullamount-Storage_b.thisstorageamount else -Storage_b.thisstorageamount end)");  //储值余额
            param.DicMember.Add("storagetimes", " case when Storage_b.thisstorageamount>0 then -1 else 0 end ");  //储值次数
            param.DicMember.Add("BalanceStorageDiscount", "-Storage_b.ThisPresentAmount"); //储值余额赠送（含类型）
            param.DicMember.Add("BalanceTotalStorageDiscount", "-Storage_b.ThisPresentAmount");  //累计储值储值赠送（含类型）
            //恢复会员等级
            param.DicMember.Add("idmembertype", "ISNULL(Storage_b.idmembertypebefore,AA_DR_MemberNew.idmembertype)");
            param.DicMember.Add("SqlFrom", " ME_MemberStorageDetail_b Storage_b,ME_MemberStorage MemberStorage ");
            // Only rows whose earlier type differs from the member's current type are included,
            // together with this voucher's ID.
            param.DicMember.Add("SqlWhere", " AA_DR_MemberNew.id=Storage_b.idmember and MemberStorage.id=Storage_b.idMemberStorageDTO and MemberStorage.id='" + dto.ID?.ToString() + "' and Storage_b.idmembertypebefore<>AA_DR_MemberNew.idmembertype");
            //储值存明细表 AA_DR_Member_Storage 储值状态 2121 储值 常规  2122 赠送
            param.DicMember.Add("MemberStorageSqlFrom", " ME_MemberStorageDetail_b Storage_b,ME_MemberStorage MemberStorage, AA_DR_MemberNew ");
            param.DicMember.Add("MemberStorageSqlWhere", " AA_DR_Member_Storage.idmember=AA_DR_MemberNew.id and AA_DR_Member_Storage.idmember=Storage_b.idmember and MemberStorage.id=Storage_b.idMemberStorageDTO and MemberStorage.id='" + dto.ID?.ToString() + "' ");
            // These entries name only a storage type and the voucher code, one for "2121" and one
            // for "2122", as keys for the storage-detail rows that IMember removes.
            var storageEntry = new Dictionary<string, string>();
            storageEntry.Add("storagetype", "2121"); //储值状态  2121  储值   2122 赠送
            storageEntry.Add("vouchercode", dto.Code);
            var presentEntry = new Dictionary<string, string>();
            presentEntry.Add("storagetype", "2122"); //储值状态  2121  储值   2122 赠送
            presentEntry.Add("vouchercode", dto.Code);
            param.DicStorages.Add(storageEntry);
            param.DicStorages.Add(presentEntry);
            IMember ser = ServiceFactory.getService<IMember>();
            // This call uses the balance reversal, type restore and storage-entry keys in param.
            // Integral is handled in a separate call below.
            ser.DeleteMemberForMemberRelate(param); //因为要删除所有，所以先删除 ，在审核的时候才添加‘审核’时的参数

            if (dto.IdIntegralMember != null)
            {
                // A separate parameter set undoes the integral, negating balance and total
                // integral for the integral member and naming the "2120" entries of this voucher
                // code.
                var paramIntegral = new ParameterDTOByMember();
                //先恢复累积积分的正转逆，在扣次数或删除，总的原则是不会更改最根本的储值发生单笔储值的根据
                paramIntegral.DicMember.Add("balanceintegral", "-MemberStorage.Integral");
                paramIntegral.DicMember.Add("totalintegral", "-MemberStorage.Integral");
                paramIntegral.DicMember.Add("SqlFrom", " ME_MemberStorage MemberStorage ");
                paramIntegral.DicMember.Add("SqlWhere", " AA_DR_MemberNew.id=MemberStorage.idintegralmember and MemberStorage.id='" + dto.ID?.ToString() + "' ");
                paramIntegral.DicMember.Add("MemberIntegralSqlFrom", "AA_DR_Member_Integral, ME_MemberStorage MemberStorage,AA_DR_MemberNew  ");
                paramIntegral.DicMember.Add("MemberIntegralSqlWhere", " AA_DR_Member_Integral.idmember=MemberStorage.idintegralmember and MemberStorage.id='" + dto.ID?.ToString() + "'  AND  AA_DR_MemberNew.id=AA_DR_Member_Integral.idmember");
                paramIntegral.DicIntegral.Add("integraltype", "2120");//积分类型  2120  积分 累加
                paramIntegral.DicIntegral.Add("vouchercode", dto.Code);
                ser.DeleteMemberForMemberRelate(paramIntegral);//在反审核里面先处理掉，因为后面要根据情况，把审核时候的积分类型的标识更改了。
            }
            //反记账
            if (dto.PostState.Id.ToUpper() == enumService.getEnumValue("DocPostStates", "01").Id.ToUpper())
            {
                IArapExtendPrepay arapExtendPrepay = ServiceFactory.getService<IArapExtendPrepay>();
                arapExtendPrepay.Delete(dto);
            }
            // The voucher returns to post state "00" with a cleared audit time. base.Unaudit saves
            // these values, so IsCanAudit allows a later audit again.
            EnumItem DocPostStates = enumService.getEnumValue("DocPostStates", "00");
            dto.PostState = DocPostStates;//未记账
            dto.AuditedTime = null;//反审核后置空
            base.Unaudit(dto);
        }

        /// <summary>
        /// 根据会员卡号检查并返回可储值的会员信息
        /// </summary>
        /// <param name="memberCardCodes">会员卡号</param>
        /// <param name="voucherDate">单据日期</param>
        /// <returns></returns>
        public UFTable CheckAndGetMember(object memberCardCodes, DateTime voucherDate)
        {
            // memberCardCodes is JSON (an array or a single value), turned into an IN list by
            // ToSqlInList.
            DBSession session = DBSessionFactory.getDBSession();
            string cardCodes = ToSqlInList(memberCardCodes);
            // A member qualifies when its state is '1636', its type allows storage, and the
            // voucher date lies between its effective and expiry dates. A null expiry date fails
            // this test, because comparing with null is not true.
            string sql = "select [MemberDTO].code,[MemberDTO].cardcode,[MemberDTO].name,[MemberDTO].mobilephone,[MemberDTO].balancestorage,[MemberDTO].totalstorage,[MemberDTO].balancetotalstorage,[MemberType].name as membertypename from AA_DR_Member [MemberDTO] left join AA_DR_MemberType [MemberType] on [MemberDTO].idmembertype=[MemberType].id where [MemberDTO].cardcode in(" + cardCodes + ") and [MemberDTO].memberstate='1636' and [MemberType].IsStorage=1 and [MemberDTO].EffectiveDate<=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateMin) + " and [MemberDTO].ExpirationDate>=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin);
            UFTable memberTable = session.findTable(sql);
            // An empty result gives null, not an empty table, so callers must test for null.
            if (memberTable == null || memberTable.DataTable.Rows.Count == 0)
            {
                return null;
            }
            return memberTable;
        }

        /// <summary>
        /// 将JSON数组形式的值列表转换为SQL的IN列表
        /// </summary>
        /// <param name="values">JSON数组</param>
        /// <returns></returns>
        private static string ToSqlInList(object values)
        {
            // A JToken is used as given, and anything else is parsed from its ToString(). Text
            // that is not valid JSON makes JToken.Parse throw.
            JToken token = values as JToken ?? JToken.Parse(values.ToString());
            // A single value is wrapped as a one-item list, so "A01" and ["A01"] give the same
            // result.
            IEnumerable<JToken> items = token is JArray ? (IEnumerable<JToken>)token : new[] { token };
            // Integers are written bare, and every other token is quoted with single quotes
            // doubled. Example: ["A01",7,"O'B"] becomes 'A01',7,'O''B'.
            return string.Join(",", items.Select(item => item.Type == JTokenType.Integer
                ? item.ToString()
                : "'" + item.ToString().Replace("'", "''") + "'"));
        }

        /// <summary>
        /// 记录储值单引起的会员升级
        /// </summary>
        /// <param name="storageID">储值单主键</param>
        public void InsertMemberUpgrade(object storageID)
        {
            // One upgrade record is inserted per detail row of the voucher whose stored
            // idmembertype is not null. New and old card code and code all take the member's
            // current card code.
            string sql = string.Empty;
            DBSession session = DBSessionFactory.getDBSession();
            // The old type is the member's type at the time of the insert, the handler is the
            // current user with quotes doubled, and the upgrade type is '1663'.
            sql = "Insert INTO AA_DR_MemberUpgradeRecord (newcardcode,oldcardcode,newcode,oldcode,idmember,idoldmembertype,idnewmembertype,idhandperson,handperson,upgradetype,upgradedate)" +
                  "Select Member.cardcode,Member.cardcode,Member.cardcode,Member.cardcode,Member.id,Member.idmembertype,Storage_b.idmembertype,'" + UserInfo.UserID + "','" + UserInfo.PersonName?.Replace("'", "''") + "','1663'," +
                  "left(convert(varchar,storage.voucherdate,120),10)+' " + TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.DateTimeMin).Substring(11) + "' " +
                  "From ME_MemberStorageDetail_b Storage_b left join ME_MemberStorage Storage on Storage.id=Storage_b.idMemberStorageDTO left join AA_DR_Member Member on Storage_b.idmember=Member.id  " +
                  "Where Storage.id='" + storageID?.ToString() + "' and Storage_b.idmembertype is not null";
            session.executeNonQuery(sql);
        }

        /// <summary>
        /// 删除储值单引起的会员升级记录
        /// </summary>
        /// <param name="dto">储值单</param>
        public void DeleteMemberUpgrade(MemberStorageDTO dto)
        {
            // The delete statements for all rows are built into one batch and sent in a single
            // executeNonQuery. Nothing runs when no row qualifies.
            StringBuilder sbSql = new StringBuilder();
            DBSession session = DBSessionFactory.getDBSession();
            foreach (MemberStorageDetailDTO storageDetail in dto.StorageDetails)
            {
                // Rows need both a target type and an earlier type, because both values identify
                // the record that InsertMemberUpgrade wrote.
                if (storageDetail.IdmemberType != null && storageDetail.IdmemberTypeBefore != null)
                {
                    // A record matches on member, type '1663', the new and old types, and the date
                    // part of upgradedate equal to the first 10 characters of the voucher date.
                    sbSql.Append("Delete From AA_DR_MemberUpgradeRecord where upgradetype='1663' and idmember='" + storageDetail.Member.ID.ToString() + "'" +
                                 " and idnewmembertype='" + storageDetail.IdmemberType?.ToString() + "' and idoldmembertype='" + storageDetail.IdmemberTypeBefore.ToString() + "'" +
                                 " and left(Convert(DateTime,upgradedate, 120),10)=left(" + TPDateTime.ToSQL(dto.VoucherDate) + ",10);");
                }
            }
            if (sbSql.Length > 0)
            {
                session.executeNonQuery(sbSql.ToString());
            }
        }
        #endregion

        #region 根据会员卡号或会员ID查询一批会员，用于快速填帐
        /// <summary>
        /// 根据会员主键或会员ID查询一批会员，用于快速填单参照
        /// </summary>
        /// <param name="memberIds"></param>
        /// <param name="voucherDate"></param>
        /// <param name="isIDOrCardCode"></param>
        /// <param name="rowID"></param>
        /// <param name="isMuti"></param>
        /// <returns></returns>
        public IList<MemberStorageDetailDTO> MemberChanged(object memberIds, DateTime voucherDate, string isIDOrCardCode, object rowID, bool isMuti)
        {
            // The OQL filter starts as "1=1" so that every later fragment can begin with "and".
            var memberSrv = ServiceFactory.getService<IMember>();
            string wherecondition = "1=1";
            if (memberIds != null)
            {
                string memberstring = ToSqlInList(memberIds);
                // In "ID" mode the values are matched against MemberDTO.ID.
                if (isIDOrCardCode == "ID")
                {
                    wherecondition = wherecondition + " and MemberDTO." + isIDOrCardCode + " in (" + memberstring + ")";
                }
                else
                {
                    // Otherwise, multi-select matches card codes only, while a single entry
                    // matches either card code or member code. Typing a member code therefore also
                    // finds the member.
                    if (isMuti)
                    {
                        wherecondition = wherecondition + " and MemberDTO.CardCode  in (" + memberstring + ")";
                    }
                    else
                    {
                        wherecondition = wherecondition + " and (MemberDTO.CardCode  in (" + memberstring + ") or MemberDTO.Code in (" + memberstring + "))";
                    }

                }
                // State '1636', a storage-enabled type and the voucher date window apply only when
                // member IDs were passed. Here a null expiry date counts as open-ended.
                wherecondition = wherecondition + string.Format(@"and MemberDTO.memberstate='1636' and MemberType.IsStorage=1 and MemberDTO.EffectiveDate<={0} and (MemberDTO.ExpirationDate>={1} or MemberDTO.ExpirationDate is NULL)"
                , TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateMin), TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin));

            }
            //获取基础资料行权限过滤条件
            var memberDTOAuth = CommonFunctionHelper.GetMemberDTOAuth(); //调用会员基础资料的行权限             
            // Row-level rights on members are always appended, including when no IDs were given.
            wherecondition = wherecondition + " " + memberDTOAuth;
            //将营销组织为本单所记入服务分公司的会员档案过滤出来，避免跨成员服务公司操作
            var userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            string authIdMarketingOrgan = string.Empty;
            AccInformationDTO accInformationDTO = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("RE", "MemberManagementMode");
            // In mode "1" of the "RE" option "MemberManagementMode", only members of the current
            // user's marketing organ are returned.
            if (accInformationDTO.Value == "1") //供应链总部集中管理模式
            {
                authIdMarketingOrgan = " and MemberDTO.idmarketingOrgan=" + userDTO.IdMarketingOrgan?.ToString();
            }
            wherecondition = wherecondition + " " + authIdMarketingOrgan;
            var selectedFields = "id,IdmemberType, idmember,iddistrict,idpartner,idpartner,idstore,idpartnerClass,idperson,idsourcevouchertype,idmarketingOrgan,TotalStorage,BalanceTotalStorage";
            IList lstMemberDTOs = memberSrv.FindListNoAuth(selectedFields, wherecondition);
            // No match returns null, not an empty list.
            if (lstMemberDTOs.Count < 1)
            {
                return null;
            }
            IList<MemberStorageDetailDTO> memberStorageDetailDTOs = new List<MemberStorageDetailDTO>();
            foreach (MemberDTO memberDTO in lstMemberDTOs)
            {
                MemberStorageDetailDTO memberStorageDetailDTO = new MemberStorageDetailDTO();
                // The first member found takes the grid's existing row ID and is marked Updated.
                // rowID is then cleared so that later members become New rows. Example: 3 card
                // codes with row 15 give row 15 updated plus two new rows.
                if (rowID != null)
                {
                    memberStorageDetailDTO.ID = rowID;
                    memberStorageDetailDTO.Status = DTOStatus.Updated;
                    rowID = null;
                }
                else
                {
                    memberStorageDetailDTO.Status = DTOStatus.New;
                }
                memberStorageDetailDTO.Member = memberDTO;
                memberStorageDetailDTO.Idmember = memberDTO.ID;
                memberStorageDetailDTO.MemberTypeBefore = memberDTO.MemberType;
                memberStorageDetailDTO.IdmemberTypeBefore = memberDTO.IdmemberType;
                // Null totals on the member are shown as 0, so the new rows never carry null
                // cumulative amounts.
                memberStorageDetailDTO.TotalStorageAmount = memberDTO.TotalStorage == null ? 0M : memberDTO.TotalStorage;
                memberStorageDetailDTO.BalanceTotalStorage = memberDTO.BalanceTotalStorage == null ? 0M : memberDTO.BalanceTotalStorage;
                //amortization为代码表方式的返回会员变化器时有用  
                memberStorageDetailDTO.SetDynamicFieldValue("__ReSyn", "true");
                memberStorageDetailDTOs.Add(memberStorageDetailDTO);
            }
            // A temporary voucher holds the rows only so the reference sync can run on them. Its
            // detail list is then returned and the voucher is dropped.
            MemberStorageDTO memberStorageDTO = new MemberStorageDTO();
            memberStorageDTO.StorageDetails = memberStorageDetailDTOs;
            SyncReferenceHelper.SyncReferenceProperty(memberStorageDTO, null);
            return memberStorageDTO.StorageDetails;
        }
        #endregion
        /// <summary>
        /// 赋值表头会员
        /// </summary>
        /// <param name="dto"></param>
        protected void SetHeadMember(MemberStorageDTO dto)
        {
            // Distinct member IDs are collected from all rows, deleted ones included, and compared
            // as text.
            List<string> Idmembers = new List<string>();
            foreach (var detail in dto.StorageDetails)
            {
                if (!Idmembers.Contains(detail.Idmember.ToString()))
                {
                    Idmembers.Add(detail.Idmember.ToString());
                }
            }
            // Exactly one distinct member puts its ID and card code on the header, loaded through
            // FindById. Several members clear the header to null and an empty card code.
            if (Idmembers.Count == 1)
            {
                MemberDTO member = ServiceFactory.getService<IMember>().FindById(Idmembers[0]);
                dto.Idmember = member.ID;
                dto.CardCode = member.CardCode;
            }
            else
            {
                dto.Idmember = null;
                dto.CardCode = string.Empty;
            }
        }

        #region 根据会员卡号数组查询返回会员信息
        public UFTable getMemberInfo(string[] whereSql)
        {
            string sql = string.Empty;
            string strWhere = string.Empty;
            // An empty array adds no filter, so every voucher joined to its member is returned.
            if (whereSql.Length > 0)
            {
                strWhere = @" AND A.ID in ({0}) ";
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < whereSql.Length; i++)
                {
                    // Each element is cut to the text between its first and last single quote,
                    // then cut again at any quote left inside. Example: "x in ('3','4')" gives
                    // "3','4" and then "3".
                    whereSql[i] = whereSql[i].Substring(whereSql[i].IndexOf('\'') + 1, whereSql[i].LastIndexOf('\'') - whereSql[i].IndexOf('\'') - 1);
                    if (whereSql[i].IndexOf('\'') > -1)
                    {
                        whereSql[i] = whereSql[i].Substring(0, whereSql[i].IndexOf('\''));
                    }
                    // The extracted values are quoted again and joined. The last comma is removed
                    // before they go into "A.ID in (...)".
                    sb.Append("'" + whereSql[i] + "',");
                }
                string whereAddtion = sb.ToString();
                whereAddtion = whereAddtion.Substring(0, whereAddtion.Length - 1);
                strWhere = string.Format(strWhere, whereAddtion);
            }

            // Each row pairs a voucher ID with its member's mobile phone and email, plus an empty
            // message column for the caller to fill.
            sql = @" select A.id as id,B.mobilephone as phone,B.email as mail,'' as message 
                     from Me_MemberStorage A,AA_DR_Member B 
                     where A.idmember=B.id 
                                  ";
            sql += strWhere;
            return DBSessionFactory.getDBSession().findTable(sql);
        }
        #endregion

        #region 根据会员档案主键和本次储值金额返回满足储值规则

		/// <summary>
        /// 获取会员储值规则：返回满足储值规则的会员信息（会员类型ID、会员ID、本次储值金额、储值余额、累计储值余额、储值赠送规则、是否储值赠送积分）
        /// </summary>
        /// <param name="voucherDate">单据日期</param>
        /// <param name="thisStorageAmount">本次储值金额</param>
        /// <param name="membercode">会员编码</param>
        /// <returns>满足储值规则的会员信息（会员类型ID、会员ID、本次储值金额、储值余额、累计储值余额、储值赠送规则、是否储值赠送积分）</returns>
        public DataTable GetSingleMemberStorageRules(DateTime voucherDate, string thisStorageAmount, string membercode)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();//开始时间
            DBSession session = DBSessionFactory.getDBSession();
            StringBuilder sbMemberids = new StringBuilder();
            // The member's cumulative storage is read by member code. A missing member or null
            // value becomes 0 through the fallback below.
            string balanceTotalStorage = Convert.ToString(session.findValue("select balanceTotalStorage from AA_DR_Member where code='" + membercode?.Replace("'", "''") + "'"));
            sbMemberids.Append("select ");
            // The amount text is converted with Convert.ToDecimal under the current culture, so
            // non-numeric text throws here.
            sbMemberids.Append(Convert.ToDecimal(thisStorageAmount).ToString() + " as thisStorageAmount");
            // The cumulative figure tested by '2100' rules is the stored cumulative plus this
            // amount. Example: 800 + 500 gives 1300.
            sbMemberids.Append("," + (SafeConvert.SafeDecimal(balanceTotalStorage, 0M) + Convert.ToDecimal(thisStorageAmount)).ToString() + " as balanceTotalStorage");
            sbMemberids.Append(",'" + membercode?.Replace("'", "''") + "' as membercode");
            // The rule query matches getMemberStorageRules, but it joins the member by code and
            // returns membercode. The string-returning overload filters on that column.
            string sql = @"Select Member.id as memberid,MemberTable.membercode,StorageRule.PresentAmount,StorageRule.StorageType,StorageRule.FullAmount,StorageRule.isStorageIntegral,Enum.Name,Enum.ID,Enum.Code AS EnumCode
                                    From AA_DR_MemberType_StorageRule StorageRule 
                                    Inner Join AA_DR_Member Member on Member.idmembertype=StorageRule.idMemberTypeDTO
                                    Inner Join (" + sbMemberids.ToString() + @") MemberTable on Member.code=MemberTable.membercode 
                                    Left Join eap_EnumItem Enum on StorageRule.storagetype=Enum.id
                                    Where   (StorageRule.EffectiveDate<=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.EffectiveDate is NULL)
	                                        and (StorageRule.ExpirationDate>=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.ExpirationDate is NULL)
		                                    and ((MemberTable.thisStorageAmount>=StorageRule.fullamount and StorageRule.storagetype='2099')
                                            or (MemberTable.balanceTotalStorage>=StorageRule.fullamount and StorageRule.storagetype='2100'))";
            DataTable dt = session.findDataTable(sql);
            // The elapsed time from the start of the method, including both queries, goes to the
            // performance log.
            LogPerformance.Info("GetSingleMemberStorageRules", watch);//日志写入性能评估

            return dt;
        }

        /// <summary>
        /// 根据会员档案主键和本次储值金额返回满足储值规则
        /// </summary>
        /// <param name="voucherDate">单据日期</param>
        /// <param name="thisStorageAmount">本次储值金额</param>
        /// <param name="memberId">会员主键</param>
        /// <returns>满足储值规则的会员信息（会员类型ID、会员ID、本次储值金额、储值余额、累计储值余额、储值赠送规则、是否储值赠送积分）</returns>
        public DataTable GetSingleMemberStorageRules(DateTime voucherDate, string thisStorageAmount, int memberId)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();//开始时间
            DBSession session = DBSessionFactory.getDBSession();
            StringBuilder sbMemberids = new StringBuilder();
            // Same steps as the code-based overload, but the member is looked up and joined by
            // numeric ID. The result carries memberid and membercode.
            string balanceTotalStorage = Convert.ToString(session.findValue("select balanceTotalStorage from AA_DR_Member where id='" + memberId + "'"));
            sbMemberids.Append("select ");
            sbMemberids.Append(Convert.ToDecimal(thisStorageAmount).ToString() + " as thisStorageAmount");
            sbMemberids.Append("," + (SafeConvert.SafeDecimal(balanceTotalStorage, 0M) + Convert.ToDecimal(thisStorageAmount)).ToString() + " as balanceTotalStorage");
            sbMemberids.Append(",'" + memberId + "' as memberId");
            string sql = @"Select Member.id as memberid,Member.code as membercode,StorageRule.PresentAmount,StorageRule.StorageType,StorageRule.FullAmount,StorageRule.isStorageIntegral,Enum.Name,Enum.ID,Enum.Code AS EnumCode
                                    From AA_DR_MemberType_StorageRule StorageRule 
                                    Inner Join AA_DR_Member Member on Member.idmembertype=StorageRule.idMemberTypeDTO
                                    Inner Join (" + sbMemberids.ToString() + @") MemberTable on Member.id=MemberTable.memberId 
                                    Left Join eap_EnumItem Enum on StorageRule.storagetype=Enum.id
                                    Where   (StorageRule.EffectiveDate<=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.EffectiveDate is NULL)
	                                        and (StorageRule.ExpirationDate>=" + TPDateTime.ToSQL(voucherDate, TPDateTime.ToSQLStyle.DateTimeMin) + @" or StorageRule.ExpirationDate is NULL)
		                                    and ((MemberTable.thisStorageAmount>=StorageRule.fullamount and StorageRule.storagetype='2099')
                                            or (MemberTable.balanceTotalStorage>=StorageRule.fullamount and StorageRule.storagetype='2100'))";
            DataTable dt = session.findDataTable(sql);
            LogPerformance.Info("GetSingleMemberStorageRules", watch);//日志写入性能评估
            return dt;
        }
        #endregion
        #region 第三方公司接口必须参数
        /// <summary>
        /// 第三方公司接口专用返回默认结算方式结算方式
        /// </summary>
        public BankAccountDTO GetBankAccount()
        {
            var accService = ServiceFactory.getService<IRowAuthService>();  //账户权限服务   
            string bankAccountDTOAuth = string.Empty;
            // When archive rights on account type "94" are not controlled for this user, the row
            // rights for "94" are fetched and may narrow the account list.
            if (!accService.IsControlArchivesAuth(this.UserInfo.UserID, "94")) //判断是否进行档案权限控制
            {
                //获取记录行权限
                var holdRowAuth = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService>();
                var bankAccountRowAuthArr = holdRowAuth.GetRowAuth(this.UserInfo.UserID, "94");  //得到银行账户的过滤条件
                // A null, " 1=1" or empty rights string adds no filter. Any other string is used
                // as the list inside "and id in (...)".
                if (bankAccountRowAuthArr != null && bankAccountRowAuthArr != " 1=1" && bankAccountRowAuthArr != String.Empty)
                {
                    bankAccountDTOAuth = (" and id in (" + bankAccountRowAuthArr + ")");
                }
            }
            var persister = new NewDTOPersister();//持久层对象
            OqlCommand cmdBankAccount = new OqlCommand();//账户专用的查询Ogl
            UserDTO userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            // Only active accounts of the current user's marketing organ with bankNoType '309' are
            // candidates.
            cmdBankAccount.WhereOql = " bankNoType='309' and disabled=0 and idMarketingOrgan='" + userDTO.IdMarketingOrgan?.ToString() + "' " + bankAccountDTOAuth;
            IList lstBankAccount = persister.Search(new BankAccountDTO(), cmdBankAccount);
            BankAccountDTO bankAccount = null;
            // Among accounts whose BankNoType code is "00" and currency code is "RMB", the first
            // is kept, but one named "现金" replaces it and ends the search. Example: [Bank A, 现金]
            // returns 现金. If none qualifies, the result is null.
            foreach (BankAccountDTO account in lstBankAccount)
            {
                if (account.BankNoType.Code == "00" && account.Currency.Code == "RMB")
                {
                    if (bankAccount == null)
                    {
                        bankAccount = account;
                    }
                    if (account.Name == "现金" && bankAccount.Name != "现金")
                    {
                        bankAccount = account;
                        break;
                    }
                }
            }
            return bankAccount;
        }
        /// <summary>
        /// 第三方公司接口专用返回账户列表
        /// </summary>
        public IList GetAuthBankAccount()
        {
            var accService = ServiceFactory.getService<IRowAuthService>();  //账户权限服务   
            string bankAccountDTOAuth = string.Empty;
            // The same row-rights filter as GetBankAccount is applied to the account list.
            if (!accService.IsControlArchivesAuth(this.UserInfo.UserID, "94")) //判断是否进行档案权限控制
            {
                //获取记录行权限
                var holdRowAuth = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService>();
                var bankAccountRowAuthArr = holdRowAuth.GetRowAuth(this.UserInfo.UserID, "94");  //得到银行账户的过滤条件
                if (bankAccountRowAuthArr != null && bankAccountRowAuthArr != " 1=1" && bankAccountRowAuthArr != String.Empty)
                {
                    bankAccountDTOAuth = (" and id in (" + bankAccountRowAuthArr + ")");
                }
            }
            var persister = new NewDTOPersister();//持久层对象
            OqlCommand cmdBankAccount = new OqlCommand();//账户专用的查询Ogl
            UserDTO userDTO = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            // With "IsSettleStyleForStorage" set to "1", the bankNoType filter is dropped, so
            // every active account of the organ is returned. Otherwise only type '309' accounts
            // are returned.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ME", "IsSettleStyleForStorage").Value == "1")
            {
                cmdBankAccount.WhereOql = " disabled=0 and idMarketingOrgan='" + userDTO.IdMarketingOrgan?.ToString() + "' " + bankAccountDTOAuth;
            }
            else
            {
                cmdBankAccount.WhereOql = " bankNoType='309' and disabled=0 and idMarketingOrgan='" + userDTO.IdMarketingOrgan?.ToString() + "' " + bankAccountDTOAuth;
            }
            return persister.Search(new BankAccountDTO(), cmdBankAccount);
        }
        #endregion

        #region 共通接口
        public bool IsEnableMemberStorageForMemberId(int id)
        {
            // A member with uid > 0 returns its stored issyncopenstorage flag, with null taken as
            // 0. A uid of 0 or null returns 1.
            string sql = string.Format("SELECT CASE WHEN member.uid>0 THEN ISNULL(memberstorage.issyncopenstorage,0) WHEN member.uid=0 THEN 1 ELSE 1 END FROM aa_dr_member member LEFT JOIN aa_dr_member_storage memberstorage ON member.id=memberstorage.idmember WHERE member.id='{0}';", id);
            return IsEnableMemberStorageForSql(sql);
        }
        public bool IsEnableMemberStorageForMemberUId(int uid)
        {
            // Only members with uid > 0 are considered here. A missing storage row gives 0, so the
            // result is false.
            string sql = string.Format("SELECT ISNULL(memberstorage.issyncopenstorage,0) FROM aa_dr_member member LEFT JOIN aa_dr_member_storage memberstorage ON member.id=memberstorage.idmember WHERE member.uid>0 AND member.uid='{0}';", uid);
            return IsEnableMemberStorageForSql(sql);
        }
        private bool IsEnableMemberStorageForSql(string sql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            bool run = false;
            try
            {
                // The scalar is converted to a bool, so 1 gives true and 0 gives false. If
                // findValue returns null, Convert.ToBoolean gives false.
                run = Convert.ToBoolean(session.findValue(sql));
            }
            catch (Exception e)
            {
                LogContext.MemberLog.Error(e.Message);
                // The exception is logged with its message and thrown again. The finally block
                // still closes the session on both paths.
                throw e;
            }
            finally
            {
                session.close();
            }
            return run;
        }
        #endregion
        #region 会员储值单新增服务
        /// <summary>
        /// 新增会员储值单
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        public void CreateMemberStorage(MemberStorageDTO dto, Dictionary<string, object> param)
        {
            Exception exceptionExt = null;
            // The extension object's PreCreate checks the parameters before anything is saved. Its
            // messages are collected when it fails.
            var memberStorageExt = new MemberStorageExt(this, base.Be);
            MethodReturns preCreateMethod = memberStorageExt.PreCreate(dto);            
            if (preCreateMethod.Succes)
            {                
                try
                {                    
                    IList<VoucherMessageRuleDTO> lstVoucher = new List<VoucherMessageRuleDTO>();
                    var messageRuleService = ServiceFactory.getService<IVoucherMessageRule>();//储值单据引入消息服务
                    // Message rules for object '97' are loaded once. Messages for add and audit
                    // are sent only when at least one rule exists.
                    lstVoucher = messageRuleService.FindList(" idmessageobject='97'");
                    // The code is assigned before Create. Create then calls DoCodeConcurrent on it
                    // after saving.
                    dto.Code = voucherTypeSrv.GetNewAutoCode("ME26", dto);
                    Create(dto);
                    //新增存日志
                    MemberStorageLogs(dto, "新增");
                    MemberStorageDTO memberstoragedto = FindByIdNoAuth(dto.ID);//重新查询一遍是因为编码过后的单据多维组件没回来，走不了投放规则
                    if (lstVoucher.Count > 0)
                    {
                        messageRuleService.SendMessage("ME26", SendState.Add, dto);//消息服务--新增
                    }
                    //新增是否审核
                    if (param.ContainsKey("IsAudit"))
                    {
                        try
                        {
                            Audit(memberstoragedto);
                            MemberStorageLogs(memberstoragedto, "审核");
                            if (lstVoucher.Count > 0)
                            {
                                messageRuleService.SendMessage("ME26", SendState.Pass, dto);//消息服务--审核
                            }

                        }
                        catch (BusinessException ExceptionAudit)
                        {
                            if (exceptionExt == null)
                            {
                                exceptionExt = new Exception("会员储值单记账异常；" + CommonFunctionHelper.GetResourceValue(ExceptionAudit));
                            }
                            exceptionExt.Data.Add("storageError", CommonFunctionHelper.GetResourceValue(ExceptionAudit));

                        }
                    }
                }
                catch (BusinessException ExceptionEx)
                {
                    if (exceptionExt == null)
                    {
                        exceptionExt = new Exception("会员储值单保存异常；" + CommonFunctionHelper.GetResourceValue(ExceptionEx));
                    }
                    exceptionExt.Data.Add("storageError", CommonFunctionHelper.GetResourceValue(ExceptionEx));
                }
            }
            else
            {
                // PreCreate messages are joined with ";" into one "storageError" text.
                StringBuilder sbPreCreate = new StringBuilder();
                foreach (string item in preCreateMethod.ErrorMessages)
                {
                    if (sbPreCreate.Length > 0)
                    {
                        sbPreCreate.Append(";");
                    }
                    sbPreCreate.Append(item);
                }
                exceptionExt = new Exception("会员储值单参数异常");
                exceptionExt.Data.Add("storageError", sbPreCreate.ToString());
            }
            if (exceptionExt != null)
            {
                // The error is written through its own committed session. The caller then receives
                // a new exception whose message is only the "storageError" text.
                MemberStorageErrorLogs(exceptionExt.Message, exceptionExt.Data["storageError"].ToString());
                throw new Exception(exceptionExt.Data["storageError"].ToString());
            }
        }
        #endregion
        #region 批量新增会员储值单
        /// <summary>
        /// 批量新增会员储值单
        /// </summary>
        /// <param name="dtos"></param>
        /// <param name="param"></param>
        public void CreateBatch(IList<MemberStorageDTO> dtos, Dictionary<string, object> param)
        {
            // One extension object serves the whole batch, and voucherNo counts each input from 1
            // so that errors can name which one failed.
            var memberStorageExt = new MemberStorageExt(this, base.Be);
            int voucherNo = 0;
            MemberStorageDTO memberstoragedto = new MemberStorageDTO();
            foreach (var dto in dtos)
            {
                Exception exceptionExt = null;
                voucherNo++;
                MethodReturns preCreateMethod = memberStorageExt.PreCreate(dto);
                if (preCreateMethod.Succes)
                {
                    //保存会员储值单
                    try
                    {
                        // Each voucher gets its own auto code, is created and logged, then
                        // reloaded with FindById. Data authorization applies to that reload,
                        // unlike the single-voucher path.
                        dto.Code = voucherTypeSrv.GetNewAutoCode("ME26", dto);
                        Create(dto);
                        //新增存日志
                        MemberStorageLogs(dto, "新增");
                        memberstoragedto = FindById(dto.ID);
                        //新增是否审核
                        if (param.ContainsKey("IsAudit"))
                        {
                            try
                            {
                                Audit(memberstoragedto);
                                MemberStorageLogs(memberstoragedto, "审核");
                            }
                            catch (BusinessException ExceptionAudit)
                            {
                                if (exceptionExt == null)
                                {
                                    exceptionExt = new Exception("会员储值单批量记账异常");
                                }
                                // The resource module is the first two characters of the error
                                // code. The message names the voucher's position, for example
                                // "你传入的第 3个会员储值单记账异常：…".
                                exceptionExt.Data.Add("storageError", "你传入的第 " + voucherNo.ToString() + "个会员储值单记账异常：" + ResourceHelper.GetResourceValue(ExceptionAudit.ErrorCode.Substring(0, 2), ExceptionAudit.ErrorCode));
                            }
                        }
                    }
                    catch (BusinessException exception)
                    {
                        if (exceptionExt == null)
                        {
                            exceptionExt = new Exception("会员储值单批量保存异常");
                        }
                        exceptionExt.Data.Add("storageError", "你传入的第 " + voucherNo.ToString() + "个会员储值单异常：" + ResourceHelper.GetResourceValue(exception.ErrorCode.Substring(0, 2), exception.ErrorCode));
                    }
                }
                else
                {
                    StringBuilder sbPreCreate = new StringBuilder();
                    foreach (string item in preCreateMethod.ErrorMessages)
                    {
                        if (sbPreCreate.Length > 0)
                        {
                            sbPreCreate.Append(";");
                        }
                        sbPreCreate.Append(item);
                    }
                    exceptionExt = new Exception("会员储值单参数异常");
                    exceptionExt.Data.Add("storageError", "你传入的第 " + voucherNo.ToString() + "个会员储值单异常：" + sbPreCreate.ToString());
                }
                // The first failing voucher is logged and its exception is thrown as it is.
                // Vouchers after it in the list are not processed.
                if (exceptionExt != null)
                {
                    MemberStorageErrorLogs(exceptionExt.Message, exceptionExt.Data["storageError"].ToString());
                    throw exceptionExt;
                }
            }
        }
        #endregion
        #region 会员储值单所需日志
        /// <summary>
        /// 会员储值记账过程报错记录
        /// </summary>
        /// <param name="timing"></param>
        /// <param name="error"></param>
        public void MemberStorageErrorLogs(string timing, string error)
        {
            // The log goes through its own user-controlled transaction session, which is committed
            // and closed here.
            var session = DBSessionFactory.getUserCtrlTranSession();
            // Single quotes in the error text become double quotes before the text is placed in
            // the SQL literal.
            error = error.Replace("'", "\"");
            // Error rows carry only the timing text and the details. External code, integral
            // member and maker are null, and the amounts are 0.
            var sqlErrorLog = "insert into ME_MemberStorage_Logs(ExternalCode,logtiming,recorddate,storageamount,integralmember,integral,maker,details) " +
                         "values(null,'" + timing + "'," + TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTimeMax) + ",0,null,0,null,'" + error + "')";
            session.execute(sqlErrorLog);
            session.commit();
            session.close();
        }
        /// <summary>
        /// 会员储值单记入服务
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="timing"></param>
        /// <returns></returns>
        public void MemberStorageLogs(MemberStorageDTO dto, string timing)
        {
            string sqlLog = string.Empty;  //储值记入日志写语句
            var session = DBSessionFactory.getDBSession();
            //造日志
            try
            {
                // A null voucher writes nothing and returns.
                if (dto == null)
                {
                    return;
                }
                timing = timing.Replace("'", "\"");
                // The row holds the external code, timing, current time, header amount, integral
                // member name, integral and maker. Text values have quotes doubled or replaced,
                // and null amounts are written as 0.
                sqlLog = sqlLog + "insert into ME_MemberStorage_Logs(ExternalCode,logtiming,recorddate,storageamount,integralmember,integral,maker,details) " +
                        "values('" + dto.ExternalCode?.Replace("'", "''") + "','" + timing + "'," + TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTimeMax) + "," +
                        (dto.StorageAmount ?? 0).ToString() + "," +
                        ((dto.IntegralMember == null) ? "null" : "'" + dto.IntegralMember.Name?.Replace("'", "''") + "'") + "," +
                        (dto.Integral ?? 0).ToString() + ",'" + dto.Maker?.Replace("'", "''") + "'," ;
                StringBuilder sbLog = new StringBuilder();
                int detailNo = 1;
                // Every detail row, including deleted ones, adds a numbered segment with card
                // code, name, storage, gift and after-balance to two decimals, each ending in "；".
                foreach (MemberStorageDetailDTO detail in dto.StorageDetails)
                {
                    sbLog.Append("储值明细" + detailNo.ToString() + "、会员卡号：" + detail.Member.CardCode + "，会员姓名：" + detail.Member.Name + "，本次储值金额：" + (detail.ThisStorageAmount ?? 0).ToString("0.00") + "，本次赠送金额：" + (detail.ThisPresentAmount ?? 0).ToString("0.00") + "，储值后余额：" + (detail.AfterBalanceStorage ?? 0).ToString("0.00") + "；");
                    detailNo++;
                 
                }
                // The details text is opened with a quote. The last character, the final "；", is
                // then dropped and the quote closed.
                string strStorageDetails = "'" + sbLog.ToString().Replace("'", "''");
                strStorageDetails = strStorageDetails.Substring(0, strStorageDetails.Length - 1) + "'";
                sqlLog = sqlLog + strStorageDetails + ")";
                session.execute(sqlLog);
            }
            catch (Exception err)
            {
                LogContext.MemberLog.Error("会员储值单记账服务发生错误", err);
            }
        }
        /// <summary>
        /// 定时服务供会员储值单操作记录查询服务
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IList QueryLog(Dictionary<string, object> param)
        {
            IList lstLog = new List<object>();
            var session = DBSessionFactory.getDBSession();
            string where = "1=1";
            // ExternalCode and StorageDate can each narrow the search. At least one is required.
            if (param.ContainsKey("ExternalCode"))
            {
                where = where + " and ExternalCode='" + param["ExternalCode"]?.ToString().Replace("'", "''") + "'";
            }
            if (param.ContainsKey("StorageDate"))
            {
                where = where + " and recorddate >='" + param["StorageDate"]?.ToString().Replace("'", "''") + "' and recorddate <" + TPDateTime.ToSQL(Convert.ToDateTime(param["StorageDate"]).AddDays(1), TPDateTime.ToSQLStyle.DateTimeMin);
            }
            // With neither key present, the exception carries its user-facing text under
            // Data["error"].
            if (where == "1=1")
            {
                throw new Exception("传入条件异常")
                {
                    Data = { { "error", "请输入储值单ExternalCode和日期进行查询" } }
                };
            }
            var sql = "select * from ME_MemberStorage_Logs where " + where;

            var dt = session.findTable(sql);
            foreach (DataRow dr in dt.DataTable.Rows)
            {
                // Each log row becomes an anonymous object with the date formatted by TPDateTime
                // and the amount and integral as "0.00" text.
                var OneRecord = new { ExternalCode = dr["ExternalCode"], logTiming = dr["logtiming"], recordDate = TPDateTime.ToString(Convert.ToDateTime(dr["recorddate"]), TPDateTime.ToStringStyle.DateTime), storageAmount = Convert.ToDecimal(dr["storageamount"]).ToString("0.00"), integralMember = dr["integralmember"], integral = Convert.ToDecimal(dr["integral"]).ToString("0.00"), details = dr["details"] };
                lstLog.Add(OneRecord);
            }
            return lstLog;
        }

        /// <summary>
        /// 按外部单号查询储值单（OpenAPI）：编码、日期、储值金额、单据状态，JSON；missing from the class, written from its caller MemberStorageService.
        /// </summary>
        public string QueryMemberStorage(Dictionary<string, object> param)
        {
            // Only ExternalCode is accepted. Without it the same kind of exception as QueryLog is
            // thrown with its own message.
            if (!param.ContainsKey("ExternalCode"))
            {
                throw new Exception("传入条件异常") { Data = { { "error", "请输入储值单ExternalCode进行查询" } } };
            }
            // The external code is passed as a SqlParameter, not joined into the SQL text.
            var dt = DBSessionFactory.getDBSession().findDataTable("select code, voucherdate, storageamount, voucherstate from ME_MemberStorage where ExternalCode=@code",
                new System.Data.SqlClient.SqlParameter("@code", Convert.ToString(param["ExternalCode"])));
            // Json.NET writes the DataTable as an array of row objects, so a code with no matches
            // returns "[]".
            return JsonConvert.SerializeObject(dt);
        }
        #endregion
        #region 会员储值单定时服务
        /// <summary>
        /// 定时服务供会员储值单批量记账服务
        /// </summary>
        /// <param name="cAcc_num"></param>
        public void MemberStorageAudit(string cAcc_num)
        {
            var enumService = ServiceFactory.getService<IEnumService>();
            var arapExtendPrepay = ServiceFactory.getService<IArapExtendPrepay>();
            MemberStorageDTO dto = null;
            try
            {
                // Every voucher in post state "03" is picked up, across all users, in one
                // scheduled run.
                string sql = "select id from me_memberstorage where poststate=" + enumService.getEnumValue("DocPostStates", "03").Id;//已审核
                DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            // FindById applies data authorization, so a voucher hidden from the
                            // service user raises PR_UA_00011 and is handled like the other
                            // business errors.
                            dto = FindById(dt.Rows[i]["id"]);
                            dto.PostState = enumService.getEnumValue("DocPostStates", "01");//已记账
                            dto.Status = DTOStatus.Updated;
                            // The database is checked for the voucher already being in state "01".
                            // If it is, a business error stops this voucher's processing.
                            string tag = "select count(*) from me_memberstorage with(nolock) where id=" + dto.ID?.ToString() + " and PostState=" + enumService.getEnumValue("DocPostStates", "01").Id;//已记账
                            if (Convert.ToInt32(DBSessionFactory.getDBSession().findValue(tag)) > 0)
                            {
                                throw new BusinessException("ME_MemberStorage_HasGenReceivePayment", dto.Code);
                            }
                            arapExtendPrepay.Save(dto);  //应该先将储值单回写成已记账，才能写应收预收单的时候之前的代码判定才能
                            new NewDTOPersister().SaveMultilayer(dto);
                            // Each voucher is committed on its own. A failure rolls back only that
                            // voucher, is logged with the account number, and the loop goes on.
                            ServiceMethodResvol.UserCtrlCommitTrans();  //提交当前帐套的事务   

                        }
                        catch (BusinessException ExceptionAudit)
                        {
                            ServiceMethodResvol.UserCtrlRollBackTrans();  //回滚当前帐套的事务 
                            LogContext.MemberLog.Error("帐套编码：" + cAcc_num + ",id为" + dt.Rows[i]["id"]?.ToString() + "的会员储值单记账服务发生错误，DetailMessage为：" + ExceptionAudit.DetailMessage + ";ErrorCode为：" + ExceptionAudit.ErrorCode + "ErrorMessage为：" + ExceptionAudit.Message);
                        }

                    }
                }
            }
            catch (BusinessException Ex)//针对传入的错误进行判断
            {
                ServiceMethodResvol.UserCtrlRollBackTrans();  //回滚当前帐套的事务               	    
                LogContext.MemberLog.Error("帐套编码：" + cAcc_num + "的会员储值单记账服务发生错误，DetailMessage为：" + Ex.DetailMessage + ";ErrorCode为：" + Ex.ErrorCode + "ErrorMessage为：" + Ex.Message);
            }                     
        }

        /// <summary>
        /// 获取预付卡面值储值规则
        /// </summary>
        /// <param name="thisStorageAmount">获取预付卡规则</param>
        /// <param name="membercode">会员卡号</param>
        /// <param name="memberId">会员主键</param>
        /// <returns>满足储值规则的赠送金额</returns>
        public string GetSingleMemberStorageRules(string thisStorageAmount, string membercode, int memberId)
        {
            //退卡 负值返回会员赠送折扣
            Stopwatch watch = new Stopwatch();
            watch.Start();//开始时间
            // Amount text that cannot be read becomes 0 and takes the positive path.
            decimal thisStorageAmountDec = SafeConvert.SafeDecimal(thisStorageAmount, 0M);
            // A negative amount is a card refund, so a proportional gift refund is computed
            // instead of a rule lookup. The member ID is used when it is positive, otherwise the
            // member code.
            if (thisStorageAmountDec < 0)
            {
                if (memberId > 0)
                {
                    return GetReturnStorageDiscount(memberId, thisStorageAmountDec);
                }
                else
                {
                    return GetReturnStorageDiscount(membercode, thisStorageAmountDec);
                }
            }

            DataTable dt = new DataTable();
            string where = "";
            if (memberId > 0)
            {
                // Rules are tested against the current time, not a voucher date.
                dt = GetSingleMemberStorageRules(DateTime.Now, thisStorageAmount, memberId);
                where = "memberid='" + memberId + "'";
            }
            else
            {
                dt = GetSingleMemberStorageRules(DateTime.Now, thisStorageAmount, membercode);
                where = "membercode='" + membercode?.Replace("'", "''") + "'";
            }
            DataTable dtFinal = new DataTable();
            string presentAmount = string.Empty;
            dtFinal.Merge(dt);
            // The same ordering as SelectRules picks the top gift: highest PresentAmount, lowest
            // enum code, lowest FullAmount.
            var drR = dtFinal.Select(where, "PresentAmount Desc,EnumCode Asc,FullAmount Asc");
            if (drR != null && drR.Length > 0)
            {
                // The chosen rule's PresentAmount text is returned. When no rule matches, the
                // result stays an empty string.
                presentAmount = string.Format("{0:C}", drR[0]["PresentAmount"].ToString());//固定
            }
            LogPerformance.Info("GetSingleMemberStorageRules", watch);//日志写入性能评估
            return presentAmount;
        }
        private string GetReturnStorageDiscount(int memberId, decimal thisStorageAmountDec)
        {
            var mService = ServiceFactory.getService<IMember>();
            var curMember = mService.FindById(memberId);
            // Balance and gift balance default to 0, and a zero balance returns "0" without
            // dividing.
            decimal balanceStorage = SafeConvert.SafeDecimal(curMember.BalanceStorage, 0M);
            decimal balanceStorageDiscount = curMember.BalanceStorageDiscount.GetValueOrDefault();
            if (balanceStorage == 0)
            {
                return "0";
            }
            // The refunded gift is in proportion to the gift's share of the paid balance. Example:
            // balance 1120 of which 120 is gift, refunding -500, gives -500 × 120 / 1000 = -60.00.
            return Math.Round(thisStorageAmountDec * balanceStorageDiscount / (balanceStorage - balanceStorageDiscount), 2).ToString();
        }
        private string GetReturnStorageDiscount(string membercode, decimal thisStorageAmountDec)
        {
            var mService = ServiceFactory.getService<IMember>();
            // This overload is the same calculation, with the member found by code.
            var curMember = mService.FindByCode(membercode);
            decimal balanceStorage = SafeConvert.SafeDecimal(curMember.BalanceStorage, 0M);
            decimal balanceStorageDiscount = curMember.BalanceStorageDiscount.GetValueOrDefault();
            if (balanceStorage == 0)
            {
                return "0";
            }
            return Math.Round(thisStorageAmountDec * balanceStorageDiscount / (balanceStorage - balanceStorageDiscount), 2).ToString();
        }
        /// <summary>
        /// 获取Pos机的储值信息 返回按结算方式汇总的字符串
        /// </summary>
        /// <param name="poscode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="dailyCode"></param>
        /// <returns></returns>
        public string GetPosMemberStorageInfo(string poscode, string shiftCode, string dailyCode)
        {
            // With both shift code and day code empty, no query runs and an empty string comes
            // back.
            if (shiftCode == string.Empty && dailyCode == string.Empty)
            {
                return string.Empty;
            }
            var enumService = ServiceFactory.getService<IEnumService>();
            string result = string.Empty;
            // Settlement amounts are summed per settlement style for the POS code, over vouchers
            // in post state '637' or "03".
            string sql = @" select idsettlestyle, sum(ME_MemberStorage_MutiSettle.storageamount) as storageamount 
                            from ME_MemberStorage 
                            inner join ME_MemberStorage_MutiSettle on ME_MemberStorage.id = ME_MemberStorage_MutiSettle.idMemberStorageDTO
                            where ME_MemberStorage.PosCode = '" + poscode?.Replace("'", "''") + "' And poststate in('637','" + enumService.getEnumValue("DocPostStates", "03").Id + "') ";

            // The shift and day filters are independent, so both can apply together.
            if (shiftCode != string.Empty)
            {
                sql = sql + "  and ME_MemberStorage.ShiftVoucherCode = '" + shiftCode?.Replace("'", "''") + "'";
            }
            if (dailyCode != string.Empty)
            {
                sql = sql + "  and ME_MemberStorage.DayVoucherCode = '" + dailyCode?.Replace("'", "''") + "'";
            }
            sql += " group by idsettlestyle ";
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt.Rows.Count < 1)
            {
                LogContext.MemberLog.Info("没有找到会员储值信息:poscode" + poscode + " shiftCode" + shiftCode + " dailyCode" + dailyCode + " " + sql);
                return string.Empty;
            }
            // Each group becomes "styleId|amount,", with a trailing comma. Example:
            // "3|500.00,5|120.00,".
            foreach (DataRow item in dt.Rows)
            {
                result = result + item["idsettlestyle"]?.ToString() + "|" + item["storageamount"]?.ToString() + ",";
            }
            return result;
        }
        /// <summary>
        /// 获取Pos机的储值信息 返回储值总金额
        /// </summary>
        /// <param name="poscode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="dailyCode"></param>
        /// <returns></returns>
        public string GetPosMemberStorageAll(string poscode, string shiftCode, string dailyCode)
        {
            var enumService = ServiceFactory.getService<IEnumService>();
            // This builds the same query as GetPosMemberStorageInfo without grouping, so it
            // returns a single total across all settlement styles.
            string sql = @" select sum(ME_MemberStorage_MutiSettle.storageamount) as storageamount from ME_MemberStorage inner join ME_MemberStorage_MutiSettle on ME_MemberStorage.id = ME_MemberStorage_MutiSettle.idMemberStorageDTO
where ME_MemberStorage.PosCode = '" + poscode?.Replace("'", "''") + "' And poststate in ('637','" + enumService.getEnumValue("DocPostStates", "03").Id + "') ";

            if (shiftCode != string.Empty)
            {
                sql = sql + "  and ME_MemberStorage.ShiftVoucherCode = '" + shiftCode?.Replace("'", "''") + "'";
            }
            if (dailyCode != string.Empty)
            {
                sql = sql + "  and ME_MemberStorage.DayVoucherCode = '" + dailyCode?.Replace("'", "''") + "'";
            }
            // The empty-filter test comes after the SQL is built, but it still returns before any
            // query runs.
            if (shiftCode == string.Empty && dailyCode == string.Empty)
            {
                return string.Empty;
            }
            var result = DBSessionFactory.getDBSession().executeScalar(sql);
            if (result != null)
            {
                // A SUM over no rows returns DBNull, whose ToString() is empty, so no matches and
                // a null scalar both give an empty string.
                return result.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取会员储值单状态
        /// </summary>
        /// <param name="voucherCode"></param>
        /// <param name="posCode"></param>
        /// <param name="isShift"></param>
        /// <returns></returns>
        public bool GetMemberStorePostStates(string voucherCode, string posCode, bool isShift)
        {
            string sql = string.Empty;
            // isShift picks whether voucherCode is matched as the shift code or the day code. Only
            // vouchers with ReconciliationStatus 0 on that POS are counted.
            if (isShift)
            {
                sql = "select count(1) from ME_MemberStorage where ShiftVoucherCode='" + voucherCode?.Replace("'", "''") + "' and ReconciliationStatus=0 and PosCode='" + posCode?.Replace("'", "''") + "'";
            }
            else
            {
                sql = "select count(1) from ME_MemberStorage where DayVoucherCode='" + voucherCode?.Replace("'", "''") + "' and ReconciliationStatus=0 and PosCode='" + posCode?.Replace("'", "''") + "'";
            }

            var result = DBSessionFactory.getDBSession().executeScalar(sql);
            if (result != null)
            {
                int count = 0;
                // This returns true when nothing is left unreconciled. A null result or a count
                // that cannot be parsed also gives true.
                int.TryParse(result.ToString(), out count);
                if (count <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 供外部调用的更改储值核对状态的服务
        /// </summary>
        public void SetMemberStoragePostStates()
        {
            // Every voucher listed for the current user in RE_ReceiveByRetailMemberStorage under
            // 'MemberStorage' gets reconciliation status 601.
            string sql = "update ME_MemberStorage set ReconciliationStatus=601 where ID in (select voucherid from RE_ReceiveByRetailMemberStorage where iduser='" + BusinessContext.Current.UserInfo.UserID + "' and vouchername='MemberStorage')";
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }
        private string GetVersion()
        {
            // Returns "Cloud" for a cloud deployment and the literal "12.3" otherwise.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Cloud)
            {
                return "Cloud";
            }
            else
            {
                return "12.3";
            }
        }

        /// <summary>
        /// The window starts at the stored last sync time, or at now when none is stored, and ends
        /// at now.
        /// </summary>
        public void DownLoadMemberStorageFromUMember()
        {
            // 上次同步时间
            DateTime beginTime = this.GetLastSyncTime();
            // 下载
            DateTime endTime = DateTime.Now;
            DownLoadMemberStorageFromUMember(beginTime, endTime);
        }
        public void DownLoadMemberStorageFromUMember(DateTime beginTime, DateTime endTime)
        {
            // Each download returns a dictionary whose first entry holds the vouchers and the
            // number of sites. Only that first entry is used.
            Dictionary<IList<MemberStorageDTO>, int> dictMemberStorages = new Dictionary<IList<MemberStorageDTO>, int>();
            IMember memberService = ServiceFactory.getService<IMember>();
            dictMemberStorages = memberService.DownLoadMemberStorage(beginTime, endTime, 1);
            if (dictMemberStorages.Count > 0)
            {
                KeyValuePair<IList<MemberStorageDTO>, int> kvp = dictMemberStorages.First();
                CreateMemberStorageAndAudit(kvp.Key);
                // 分站点数量
                int sites = kvp.Value;
                // Sites 2 up to the reported count are fetched one by one. Example: 3 sites give
                // calls for 1, 2 and 3.
                if (sites > 1)
                {
                    for (int i = 2; i <= sites; i++)
                    {
                        dictMemberStorages = memberService.DownLoadMemberStorage(beginTime, endTime, i);
                        if (dictMemberStorages.Count > 0)
                        {
                            kvp = dictMemberStorages.First();
                            CreateMemberStorageAndAudit(kvp.Key);
                        }
                    }
                }
            }
            var dbSesstion = DBSessionFactory.getDBSession();
            // The stored sync time moves to endTime after all sites run, even when single vouchers
            // failed, because those failures are reported through the API exception service.
            string sql = "update EAP_AccInformation set value = '" + TPDateTime.ToString(endTime, TPDateTime.ToStringStyle.DateTimeMin) + "' where name='MemberStorageLastSyncTime'";
            // The connection is opened when it is closed, so the update can run on this session.
            if (dbSesstion.Conn.State == System.Data.ConnectionState.Closed)
            {
                dbSesstion.Conn.Open();
            }
            dbSesstion.executeNonQuery(sql);
        }
        private void CreateMemberStorageAndAudit(IList<MemberStorageDTO> memberStorages)
        {
            string jsonStr = string.Empty;
            foreach (MemberStorageDTO memberStorage in memberStorages)
            {
                // Vouchers whose UID already exists locally are skipped, so downloading the same
                // window again creates no duplicates.
                if (!CheckMemberStorageIsExists(memberStorage.UID))
                {
                    try
                    {
                        // The voucher is serialized and then recreated from JSON inside
                        // CompensateCreateMemberStorageAndAudit, which works on a new object.
                        jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(memberStorage);
                        this.CompensateCreateMemberStorageAndAudit(jsonStr);
                        // Each voucher is committed on its own after it has been created and
                        // audited.
                        ServiceMethodResvol.UserCtrlCommitTrans();
                    }
                    catch (BusinessException ex)
                    {
                        string errorinfo = string.Format("U会员储值明细生成会员储值单失败：{0}", CommonFunctionHelper.GetResourceValue(ex));
                        LogContext.MemberLog.Error("U会员储值明细生成会员储值单失败，错误信息：" + CommonFunctionHelper.GetResourceValue(ex));
                        // The failure is passed on with code "51853", the card code,
                        // DownLoadMemberStorageForApi as the retry callback, and the voucher UID
                        // as its argument.
                        ApiExceptionService.ApiExceptionHandler("51853", memberStorage.CardCode, DownLoadMemberStorageForApi, memberStorage.UID.ToString(), errorinfo, ex.StackTrace, "", 0, 30);
                    }
                    catch (Exception ex)
                    {
                        string errorinfo = string.Format("U会员储值明细生成会员储值单失败：{0}", ex.Message);
                        LogContext.MemberLog.Error("U会员储值明细生成会员储值单失败，错误信息：" + ex.Message + "----" + ex.StackTrace);
                        ApiExceptionService.ApiExceptionHandler("51853", memberStorage.CardCode, DownLoadMemberStorageForApi, memberStorage.UID.ToString(), errorinfo, ex.StackTrace, "", 0, 30);
                    }
                }
            }
        }
        public bool DownLoadMemberStorageForApi(string uid)
        {
            var memberService = ServiceFactory.getService<IMember>();
            Dictionary<IList<MemberStorageDTO>, int> dictMemberStorages = new Dictionary<IList<MemberStorageDTO>, int>();
            // Downloads the vouchers for one UID. This is the retry path handed to
            // ApiExceptionService.
            dictMemberStorages = memberService.DownLoadMemberStorage(uid);
            if (dictMemberStorages.Count > 0)
            {
                KeyValuePair<IList<MemberStorageDTO>, int> kvp = dictMemberStorages.First();
                string jsonStr = string.Empty;
                foreach (MemberStorageDTO memberStorage in kvp.Key)
                {
                    if (!CheckMemberStorageIsExists(memberStorage.UID))
                    {
                        jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(memberStorage);
                        // Unlike the scheduled path, this neither commits nor catches errors. An
                        // exception reaches the caller, and true means every missing voucher was
                        // created.
                        this.CompensateCreateMemberStorageAndAudit(jsonStr);
                    }
                }
            }
            return true;
        }
        private bool CheckMemberStorageIsExists(int uid)
        {
            var session = DBSessionFactory.getDBSession();
            // A voucher is treated as already present when any voucher has this U-member UID.
            string sql = "select count(*) from ME_MemberStorage with(nolock) where uid=" + uid;
            if (Convert.ToInt32(session.findValue(sql)) > 0)
            {
                return true;
            }
            return false;
        }
        private bool CompensateCreateMemberStorageAndAudit(string jsonStr)
        {
            // The JSON copy is filled with defaults, validated and saved through Create, so the
            // full rule and check chain runs.
            MemberStorageDTO memberStorageDTO = Newtonsoft.Json.JsonConvert.DeserializeObject<MemberStorageDTO>(jsonStr);
            //赋值一些默认整单字段,生成编码
            SyncMemberStorageDTO(memberStorageDTO);
            Create(memberStorageDTO);
            //新增存日志
            MemberStorageLogs(memberStorageDTO, "新增");
            // The header and all child rows are marked UnModified before the audit.
            memberStorageDTO.Status = DTOStatus.UnModified;
            foreach (MemberStorageDetailDTO memberStorageDetailDTO in memberStorageDTO.StorageDetails)
            {
                memberStorageDetailDTO.Status = DTOStatus.UnModified;
            }
            foreach (MemberStorageMutiSettleDetailDTO memberStorageMutiSettleDetailDTO in memberStorageDTO.StorageMutiSettleDetails)
            {
                memberStorageMutiSettleDetailDTO.Status = DTOStatus.UnModified;
            }
            // base.Audit is called directly, so this class's Audit override does not run here: no
            // upgrade records, no member balance update and no post-state check.
            base.Audit(memberStorageDTO);
            MemberStorageLogs(memberStorageDTO, "审核");
            return true;
        }
        /// <summary>
        /// 补偿会员储值单赋值一些默认字段
        /// </summary>
        /// <param name="dto">会员储值单DTO</param>
        private void SyncMemberStorageDTO(MemberStorageDTO dto)
        {
            // This local service hides the field of the same name but resolves the same interface.
            IVoucherTypeService voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();
            IEnumService enumservice = ServiceFactory.getService<IEnumService>();
            VoucherTypeDTO voucherTypeDTO = voucherTypeSrv.GetCodeRule("ME26");
            int cMemberQuantity = 1;
            dto.Status = DTOStatus.New; //整单状态为新增
            // Sync creation needs auto coding for "ME26", because the code is generated here and
            // not typed in.
            if (voucherTypeDTO.IsAutoCreate == false)
            {
                throw new BusinessException("ME_MemberStorage_NotAutoCode");
            }
            dto.Code = voucherTypeSrv.GetNewAutoCode("ME26", dto);
            // The voucher date is cut to its date part by formatting it as a date and parsing it
            // back.
            dto.VoucherDate = TPDateTime.ToDateTime(TPDateTime.ToString(dto.VoucherDate, TPDateTime.ToStringStyle.DateMin), TPDateTime.ToDateTimeStyle.DateMin);
            dto.DataSource = enumservice.getEnumValue("MemberStorageDataSource", "03");
            dto.PostState = enumservice.getEnumValue("DocPostStates", "03");
            // Only the first detail row and the first settlement line are filled in. A downloaded
            // voucher is treated as one member with one settlement.
            MemberStorageDetailDTO memberStorageDetailDTO = dto.StorageDetails[0];
            memberStorageDetailDTO.Status = DTOStatus.New;
            // The valid amount is storage plus gift. A null gift makes it null.
            memberStorageDetailDTO.ThisValidStorageAmount = memberStorageDetailDTO.ThisStorageAmount + memberStorageDetailDTO.ThisPresentAmount;
            // The row's member ID arrives as a U-member uid and is replaced here by the local
            // member ID.
            memberStorageDetailDTO.Idmember = CheckMemberType(memberStorageDetailDTO.Idmember);
            dto.StorageAmount = memberStorageDetailDTO.ThisStorageAmount;
            dto.MemberQuantity = cMemberQuantity;
            dto.SingleStorageAmount = memberStorageDetailDTO.ThisStorageAmount;
            // The header gets quantity 1, the row's amount as both total and single amount, and
            // marketing organ "1".
            dto.IdmarketingOrgan = "1";
            MemberStorageMutiSettleDetailDTO memberStorageMutiSettleDetailDTO = dto.StorageMutiSettleDetails[0];
            memberStorageMutiSettleDetailDTO.Status = DTOStatus.New;
            // A settlement line without a settlement style or a bank account is refused.
            if (memberStorageMutiSettleDetailDTO.IdsettleStyle == null || memberStorageMutiSettleDetailDTO.IdbankAccount == null)
            {
                throw new BusinessException("ME_MemberStorage_NoSettleStyleOrBankAccount");
            }

        }
        /// <summary>
        /// 检查本地是否存在这个会员
        /// </summary>
        /// <param name="idMember">供应商中心的会员ID</param>
        /// <returns></returns>
        private object CheckMemberType(object idMember)
        {
            var memberSrv = ServiceFactory.getService<IMember>();
            // The local member is found by its uid, together with the storage flag of its member
            // type.
            string sql = @"select Member.id,MemberType.isstorage from AA_DR_Member Member left join AA_DR_MemberType MemberType on Member.idmembertype=MemberType.id where Member.uid = '" + idMember.ToString().Replace("'", "''") + "' ";
            var session = DBSessionFactory.getDBSession();
            DataTable dt = session.findDataTable(sql);
            // A member missing locally is downloaded with DownLoadMemberDTO("mid", uid, "insert")
            // and then queried again.
            if (dt == null || dt.Rows.Count == 0)
            {
                memberSrv.DownLoadMemberDTO("mid", idMember.ToString(), "insert");
                dt = session.findDataTable(sql);
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                // A member whose type has isstorage "0" is refused. Otherwise the local ID is
                // returned.
                if (dt.Rows[0]["isstorage"].ToString() == "0")
                {
                    throw new BusinessException("ME_MemberStorage_MemberTypeNoStorage");
                }
                return dt.Rows[0]["id"];
            }
            else
            {
                // If the member is still missing after the download, an error naming the uid is
                // raised.
                throw new BusinessException("ME_MemberStorage_NoMember", idMember.ToString());
            }
        }
        /// <summary>
        /// 获取上次会员下传时间
        /// </summary>
        /// <returns></returns>
        private DateTime GetLastSyncTime()
        {
            DateTime beginTime = DateTime.Now;
            string sql = "select value from EAP_AccInformation where name='MemberStorageLastSyncTime'";
            var session = DBSessionFactory.getDBSession();
            object value = session.findValue(sql);
            // A missing or DBNull value leaves the start at now, so a first run covers an almost
            // empty window. DateTime.Now is also the fallback when the stored text cannot be read.
            if (value != DBNull.Value && value != null)
            {
                beginTime = SafeConvert.SafeDateTime(value, DateTime.Now);
            }
            return beginTime;
        }
        public bool CheckMemberStorageByExternalCode(string externalCode)
        {
            // True when a voucher with this external code and voucherstate '189' exists. The code
            // is passed through SCMFormat.RelaceSpecialChar before it goes into the SQL.
            string sql = "select id from ME_MemberStorage where ExternalCode='" + SCMFormat.RelaceSpecialChar(externalCode) + "' and voucherstate='189'";
            return SafeConvert.SafeInt(DBSessionFactory.getDBSession().findValue(sql)) > 0;
        }
        #endregion
    }
}
