using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.AA.Interface.PriceStrategy;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.SM.Interface;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;
using Ufida.T.PR.DTO.Sale;
using Ufida.T.SCM.Base;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.PRT.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.DataAuth;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.SM.AccountOption.Interface;
using System.Data.SqlClient;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.AopBase;
using Ufida.T.UA.PR;
using System.Reflection;
using Sale = Ufida.T.PR.DTO.Sale;

namespace Ufida.T.PR.BP
{
    using SolutionDTO = Ufida.T.PR.DTO.SolutionDTO;
    using InventoryInfoDTO = Ufida.T.PR.DTO.InventoryInfoDTO;
    using GiftsDTO = Ufida.T.PR.DTO.GiftsDTO;
    public partial class SalesPromotionBP : BusinessVoucherBpBase<SalesPromotion, SalesPromotionDTO>
    {
        /// <summary>
        /// 赠货促销类型内码
        /// </summary>
        public static string SaleTrussFullGiftTypeId = SalesPromotion.GetSaleTrussFullGiftTypeId();

        /// <summary>
        ///隔开标识
        /// </summary>
        public static string SplitChar = "_";

        /// <summary>
        /// 新建时赋默认值
        /// </summary>
        /// <param name="args">[vouchercode]|[返利方式]|[是否达到]</param>
        /// <returns></returns>
        public override SalesPromotionDTO GetInstance(object args)
        {
            // Value written to AboveDiscountEffect for the voucher codes listed below; CheckSave
            // accepts only 0 or 1 there.
            int modifyDefValue = 1;
            // Arguments arrive as one string joined with '|': segment 0 is the voucher code, and
            // when present segment 1 is a cash-back way code and segment 2 a true/false text. For
            // example "PR0504|02|true" splits into three parts, while "PR0504" yields one, which
            // sends the cash-back code down the VoucherHelper path further on.
            string[] strDefault = args.ToString().Split('|');
            IEnumService enumservice = ServiceFactory.getService<IEnumService>();

            // The base receives only the voucher code segment, so it builds the header (voucher
            // number, voucher date and so on) for that voucher type without seeing the extra
            // segments.
            SalesPromotionDTO defDto = base.GetInstance((object)strDefault[0]);

            // Starting the plan at the voucher date keeps a new voucher within CheckSave's rule
            // that BeginDate may not be earlier than VoucherDate.
            defDto.BeginDate = defDto.VoucherDate;

            // The promotion-type enum code is derived from the voucher code. Every enum default
            // below is looked up only when IEnumService resolved; otherwise those fields keep
            // whatever the base instance set.
            string promotionType = VoucherHelper.GetVoucherCode(strDefault[0].ToString());

            if (enumservice != null)
            {
                //促销类型默认值
                defDto.PromotionType = enumservice.getEnumValue("DR_PromotionType", promotionType);
            }
            #region 计划时间默认值
            // The default time window covers the whole day, from midnight to the last second.
            defDto.BeginTime = "00:00:00";
            defDto.EndTime = "23:59:59";
            #endregion

            //高于折扣生效默认值                       
            if (new string[] { "PR0502", "PR0503", "PR0504", "PR0505", "PR0506", "PR0507", "PR0508", "PR0510" }.Contains(strDefault[0].ToString()))
            {
                // These voucher codes start with the above-discount flag switched on (1) and
                // PR0511 starts with it off; any other code keeps the base value.
                defDto.AboveDiscountEffect = modifyDefValue;
            }

            if (new string[] { "PR0511" }.Contains(strDefault[0].ToString()))
            {
                defDto.AboveDiscountEffect = 0;
            }

            #region  达到条件默认值

            // Meet condition, promotion object and the other enum defaults follow one pattern:
            // VoucherHelper picks a code from the voucher code, and the enum service turns it into
            // an enum item of the named enum set.
            string meetConditionCode = VoucherHelper.GetMeetConditionCode(strDefault[0].ToString());
            if (enumservice != null)
            {
                defDto.MeetCondition = enumservice.getEnumValue("DR_MeetCondition", meetConditionCode);
            }
            #endregion

            #region 促销对象默认值

            string promotionObjectCode = VoucherHelper.GetPromotionObjectCode(strDefault[0].ToString());
            if (enumservice != null)
            {
                defDto.PromotionObject = enumservice.getEnumValue("DR_PromotionObject", promotionObjectCode);
            }
            #endregion

            #region 适用客户类型默认值

            string promotionCustomerCode = string.Empty;
            // The customer-type default depends on the account option AA/IsPartnerClass. Inside
            // this branch the option is read a second time; while it is "1" the per-voucher code
            // from VoucherHelper is used, and "00" otherwise.
            if (getPartnerClassVisibility())
            {
                promotionCustomerCode = this.getPartnerClassVisibility() ? VoucherHelper.GetPromotionCustomerCode(strDefault[0]) : "00";
            }
            else
            {
                promotionCustomerCode = "00"; //默认为全部客户
            }
            #endregion

            #region 适用场所默认值

            string promotionStoreCode = string.Empty;
            // The store scope starts at code "00" for every voucher code; the customer and store
            // enum items are filled together just below.
            promotionStoreCode = "00"; //默认为全部门店

            #endregion
   
            if (enumservice != null)
            {
                defDto.PromotionCustomer = enumservice.getEnumValue("DR_PromotionCustomer", promotionCustomerCode);

                defDto.PromotionStore = enumservice.getEnumValue("DR_PromotionStore", promotionStoreCode);
            }

            #region 是否原价
            // Whether the promotion works on the original price is a plain boolean from
            // VoucherHelper, so it is set even when the enum service is missing.
            bool isOriginalPrice = VoucherHelper.GetIsOriginalPrice(strDefault[0].ToString());
            defDto.IsOriginalPrice = isOriginalPrice;

            #endregion
            #region 是否达到
            string discountWayCode = VoucherHelper.GetDiscountWayCode(strDefault[0]);
            string cashBackWayCode = string.Empty;
            // IsMeetCondition defaults to true and is overridden only when the caller passed extra
            // segments.
            defDto.IsMeetCondition = true;  //默认值
            if (strDefault.Length > 1)
            {              
                cashBackWayCode = strDefault[1];
                // Segment 2 is compared to "true" ignoring case, so "PR0510|01|False" gives
                // cash-back code "01" and IsMeetCondition false, and any text other than a
                // spelling of true also means false.
                defDto.IsMeetCondition = strDefault[2].Equals("true", StringComparison.OrdinalIgnoreCase);   
            }
            else
            {
                // With a single segment the cash-back code is derived from the whole argument
                // string, which at that point is just the voucher code.
                cashBackWayCode = VoucherHelper.GetCashBackWayCode(args.ToString());  
            }

            #endregion

            #region 折扣方式   返利方式
            if (enumservice != null)
            {
                defDto.DiscountWay = enumservice.getEnumValue("DR_DiscountWay", discountWayCode);
                defDto.CashBackWay = enumservice.getEnumValue("DR_CashBackWay", cashBackWayCode);
            }
            #endregion

            //多品赠货默认值
            defDto.IsMultipleGift = VoucherHelper.GetIsMultipleGift(strDefault[0].ToString());

            #region  默认条件组成方式
            // The truss-condition code also comes from the voucher code and is converted only when
            // the enum service is present.
            string trussCondition = VoucherHelper.GetTrussConditionCode(strDefault[0].ToString());
           
            if (enumservice != null)
            {
                //条件组成方式默认值
               defDto.TrussCondition = enumservice.getEnumValue("DR_TrussCondition", trussCondition);
            }
            #endregion
            // The same instance the base created is returned; no copy is made.
            SalesPromotionDTO dto = defDto;

            return dto;
        }

        /// <summary>
        /// 得到”适用客户类型“可见性
        /// </summary>
        /// <returns></returns>
        public bool getPartnerClassVisibility()
        {
            // True only when the account option value is exactly the text "1"; any other value,
            // including "0" or empty, hides the customer-type setting.
            if (this.GetProperty("AA", "IsPartnerClass").Value == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取账户参数
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="property"></param>
        public AccInformationDTO GetProperty(string sysId, string property)
        {
            // Returns null when IAccountOptionService is not registered, so callers receive no
            // option object in that case.
            IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO infoDTO = null;
            if (accountOptionService != null)
            {
                infoDTO = accountOptionService.GetAccountInfo(sysId, property);
            }
            return infoDTO;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        public override void Create(SalesPromotionDTO dto)
        {
            // A null DTO is rejected before any service is touched.
            if (dto == null)
            {
                throw new ArgumentNullException();
            }
            // The current user supplies the marketing organ only when the voucher carries none, so
            // an organ chosen on the voucher is kept.
            Ufida.T.EAP.Privilege.DTO.UserDTO user = ServiceFactory.getService<IUserService>().GetCurrentUser() as Ufida.T.EAP.Privilege.DTO.UserDTO;
            if (dto.IdmarketingOrgan == null)
            {
                dto.MarketingOrgan = user.MarketingOrganDTO;
                dto.IdmarketingOrgan = user.IdMarketingOrgan;
            }
            // For a single-discount voucher (type code "00") a blank detail row is added when the
            // row counter reports no rows, before reference sync runs over the details.
            if (dto.PromotionType.Code == "00")
            {
                SingleDiscountAndNewNullDetail(dto);
            }
            // Reference sync refreshes referenced fields and reports a failure through the dynamic
            // field ErrorProperty; its text is appended to the resource key, so a value of
            // "Inventory" raises PR_SyncError_Inventory.
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            string errProperty = Convert.ToString(dto.GetFieldValue("ErrorProperty"));
            if (!string.IsNullOrEmpty(errProperty))
            {
                throw new BusinessException("PR_SyncError_" + errProperty);
            }            
            
            // CheckCreate runs after sync because CheckSave reads the synced enum items and also
            // rewrites fields such as EffectDate and the discount and threshold columns.
            CheckCreate(dto);
            //如果促销方式=单品赠货，返利方式=会员赠货，则无论原有数量是多少，以保存为准
            //（每行均需求重新编号）
            setQuantityMeetValue(dto);
                                      
            //会员类促销时会员相关信息设置为空
            if (dto.PromotionType.Code == "10" || dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
            {
                // Member-type promotions (codes 10, 11, 12) are stored without a member-type text
                // or list.
                dto.MemberType = string.Empty;
                dto.MemberTypes = null;
            }            

            // Persistence happens only after every check passed; a BusinessException above leaves
            // nothing written.
            base.Be.Create(dto);
        }

        /// <summary>
        /// 如果促销方式=单品赠货，返利方式=会员赠货，则无论原有数量是多少，以保存为准（每行均需求重新编号）
        /// </summary>
        /// <param name="dto"></param>
        private void setQuantityMeetValue(SalesPromotionDTO dto)
        {
            // Renumbering applies only when the promotion type is 01, 02 or 03, the cash-back way
            // is 02 and Details holds at least one row; a null anywhere along that chain leaves
            // the DTO unchanged.
            if (dto != null)
            {
                if (dto.PromotionType != null)
                {
                    if (new string[] { "01", "02", "03" }.Contains(dto.PromotionType.Code))
                    {
                        if (dto.CashBackWay != null)
                        {
                            if (dto.CashBackWay.Code == "02")
                            {
                                //返利方式=会员赠货
                                if (dto.Details != null)
                                {
                                    if (dto.Details.Count > 0)
                                    {
                                        int no = 0;
                                        // Type 03 numbers its SubsDetails rows, while types 01 and
                                        // 02 number their Details rows.
                                        if (dto.PromotionType.Code == "03")
                                            foreach (SalesPromotionSubsDetailDTO detail in dto.SubsDetails)
                                            {
                                                if (detail.Status != DTOStatus.Delete)
                                                {
                                                    // Deleted rows are skipped and do not consume a
                                                    // number, so rows [A, deleted B, C] end with
                                                    // QuantityMeet and PieceMeet of 1 for A and 2 for C,
                                                    // whatever values they held before.
                                                    no++;
                                                    detail.QuantityMeet = no;
                                                    detail.PieceMeet = no;
                                                }
                                            }
                                        else
                                            foreach (SalesPromotionDetailDTO detail in dto.Details)
                                            {
                                                if (detail.Status != DTOStatus.Delete)
                                                {
                                                    no++;
                                                    detail.QuantityMeet = no;                                                    
                                                    detail.PieceMeet = no;
                                                }
                                            }
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存前验证
        /// </summary>
        /// <param name="dto"></param>
        public override void ValidateUpdate(SalesPromotionDTO dto)
        {
            // Base validation runs first, so its errors take precedence over the
            // promotion-specific ones below.
            base.ValidateUpdate(dto);
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            // The voucher type code is derived from the promotion type code and decides whether
            // the audit workflow applies; a missing voucher type service counts as no audit step.
            string vouchertypecode = Ufida.T.PR.BE.VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);
            //该单据类型是否需要审核
            bool isNeedAudit = null != voucherTypeService && voucherTypeService.IsNeedAudit(vouchertypecode);
            // IsExecuting queries the database here even when the type requires audit and the
            // result is not used.
            bool isExecuting = this.IsExecuting(dto);
            // Without an audit step, a voucher already referenced by orders or already used
            // (usequantity not zero) may not be modified; with an audit step these checks are left
            // to the audit-side paths.
            if (!isNeedAudit && this.IsOrderCalled(dto))
            {
                throw new BusinessException("PR_SalesPromotion_00057");
            }

            //执行中不能修改
            if (!isNeedAudit && isExecuting)
            {
                throw new BusinessException("PR_UA_00044");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto"></param>
        public override void Delete(SalesPromotionDTO dto)
        {
            // CheckDelete throws before anything is removed; closed vouchers, audited vouchers and
            // used or referenced ones stop here depending on the audit setting.
            CheckDelete(dto);

            base.Be.Delete(dto);
            // Cache keys are built from the DTO's MemberTypes, which are still in memory after the
            // database row is gone.
            this.ClearCache(dto);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="dto"></param>
        public override void Update(SalesPromotionDTO dto)
        {
            // The pre-edit snapshot travels in the dynamic field __old_dto__; it may be absent, so
            // it is only touched behind a null check.
            SalesPromotionDTO oldDto = dto.GetDynamicFieldValue("__old_dto__") as SalesPromotionDTO;
            var user = ServiceFactory.getService<IUserService>().GetCurrentUser() as Ufida.T.EAP.Privilege.DTO.UserDTO;
            // As in Create, a missing marketing organ is filled from the current user.
            if (dto.IdmarketingOrgan == null)
            {
                dto.MarketingOrgan = user.MarketingOrganDTO;
                dto.IdmarketingOrgan = user.IdMarketingOrgan;
            }
            // Reference sync and the ErrorProperty check mirror Create, so both save paths fail
            // the same way on stale references.
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            string errProperty = Convert.ToString(dto.GetFieldValue("ErrorProperty"));
            if (!string.IsNullOrEmpty(errProperty))
            {
                throw new BusinessException("PR_SyncError_" + errProperty);
            }
            // When the dynamic IsChanged flag is true the full CheckUpdate pass is skipped and the
            // snapshot is only marked changed; otherwise all save checks, member recalculation and
            // the referenced and executing checks run.
            if (dto.GetFieldValue("IsChanged") != null && (bool)dto.GetFieldValue("IsChanged"))
            {
                if (oldDto != null)
                    oldDto.IsChanged = true;
            }
            else
            {
                this.CheckUpdate(dto);
            }
          
            //当促销类型=单品折扣时，发生OnBeforeUpdate事件时，
            if (dto.PromotionType.Code == "00")
            {
                // Single-discount vouchers drop new blank rows and, if every remaining row is
                // marked deleted, gain one blank row so the detail grid is not left empty.
                SingleDiscountBeforeUpdateNullDetail(dto);
            }
            //如果促销方式=单品赠货，返利方式=会员赠货，则无论原有数量是多少，以保存为准（每行均需求重新编号）
            setQuantityMeetValue(dto);

            //会员类促销时会员相关信息设置为空
            if (dto.PromotionType.Code == "10" || dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
            {
                dto.MemberType = string.Empty;
                dto.MemberTypes = null;
            }
            
            // The voucher is persisted first, then member promotion cache keys are removed so
            // later reads rebuild them from the saved rules.
            base.Be.Update(dto);
            this.ClearCache(dto);

        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="dto"></param>
        public override void Audit(SalesPromotionDTO dto)
        {
            //同步引用型字段
            SyncReferenceHelper.SyncReferenceProperty(dto, null);

            // Unlike Create and Update, any non-null ErrorProperty here, even an empty string,
            // aborts with a concurrency error.
            if (dto.GetFieldValue("ErrorProperty") != null)
            {
                throw new BusinessException("BAP_VoucherConcurrency");
            }
            // Dimension checks run before the effect date is stamped, so a rejected audit leaves
            // EffectDate untouched.
            CheckAudit(dto);
            // The effect date is written into the DTO so that Be.Audit persists it together with
            // the audit.
            GetAuditDate(dto);

            base.Be.Audit(dto);
            this.ClearCache(dto);
        }

        /// <summary>
        /// 审核前验证
        /// </summary>
        /// <param name="dto"></param>
        public override void CheckBeforeAudit(SalesPromotionDTO dto)
        {
            // The promotion-specific dimension checks run before the base pre-audit checks.
            CheckAudit(dto);

            base.CheckBeforeAudit(dto);
        }

        /// <summary>
        /// 得到审核时间
        /// </summary>
        /// <param name="dto"></param>
        private void GetAuditDate(SalesPromotionDTO dto)
        {

            // The leading space in the format lets the date text and the clock time be
            // concatenated directly, giving "date HH:mm:ss".
            string time = DateTime.Now.ToString(" HH:mm:ss");

            //单据日期
            var voucherDate = dto.GetFieldValue("VoucherDate");
            // A missing voucher date falls back to DateTime.MinValue, so the login date is chosen
            // below.
            DateTime date = DateTime.MinValue;
            if (voucherDate != null)
            {
                date = (DateTime)voucherDate;
            }
            // The effect date is the later of the login date and the voucher date, plus the
            // current clock time: a voucher dated three days after the login date takes its own
            // date, one dated earlier takes the login date; equal dates take the voucher date.
            if (DateTime.Compare(UserInfo.LoginDate, date) <= 0)
            {
                dto.SetFieldValue("EffectDate", TPDateTime.ToString(date) + time);
            }
            else
            {
                dto.SetFieldValue("EffectDate", TPDateTime.ToString(UserInfo.LoginDate) + time);
            }
        }

        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="dto"></param>
        public override void Unaudit(SalesPromotionDTO dto)
        {
            // The unaudit checks run first; only if they pass is the effect date cleared and the
            // entity unaudited.
            CheckUnaudit(dto);
            //弃审之后，将审核时间清空以免下次审核时出现无法弃审的情况(会员储值审核后生效)
            dto.EffectDate = null;
            base.Be.Unaudit(dto);
            this.ClearCache(dto);

        }

        /// <summary>
        /// 关闭/终止
        /// </summary>
        /// <param name="dto"></param>
        public override void Close(SalesPromotionDTO dto)
        {
            // Member type data is set on the DTO before the base close, and ClearCache afterwards
            // reads the same DTO's MemberTypes to build its keys.
            PromotionMemberLogic.SetMemberType(dto);
            base.Close(dto);
            this.ClearCache(dto);
        }

        /// <summary>
        /// 重新启用 打开 
        /// </summary>
        /// <param name="dto"></param>
        public override void Open(SalesPromotionDTO dto)
        {
            // Reopening reuses the audit checks, so a voucher whose store or customer dimensions
            // are mixed cannot be reopened.
            CheckAudit(dto);
            base.Open(dto);
            this.ClearCache(dto);
        }

        /// <summary>
        /// 复制促销单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public override SalesPromotionDTO Copy(SalesPromotionDTO dto)
        {
            // The base copy carries the header and child rows; everything below resets identity
            // and state so the copy saves as a new voucher instead of updating the source rows.
            SalesPromotionDTO copiedDTO = base.Copy(dto);

            // A new voucher number is taken for the voucher type that matches the source promotion
            // type.
            VoucherCodeHelper.SetVoucherCode(VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code), copiedDTO);
            // The copy's plan starts at its own voucher date, which keeps it within CheckSave's
            // begin-date rule.
            copiedDTO.BeginDate = copiedDTO.VoucherDate;
            //未复制之前促销单是否已启用遗留下来的值
            copiedDTO.EndDate = DateTime.MinValue;
            // Usage markers and the generated description are cleared, and EffectDate goes back to
            // null so it is set again on save or audit.
            copiedDTO.IsNoModify = string.Empty;
            copiedDTO.PromotionDetails = string.Empty;
            copiedDTO.EffectDate = null; 

            #region 清除门店数据的ID，否则会把原因的门店修改
            // Each store row is marked New with a null ID and pointed at the copy's ID, so the
            // persister inserts it instead of touching the source row; customer, detail, member
            // and subs rows below get the same treatment.
            foreach (SalesPromotionStoreDTO item in copiedDTO.Stores)
            {
                item.Status = DTOStatus.New;
                item.ID = null;
                item.IdsalesPromotionDTO = copiedDTO.ID;
            }

            #endregion
            #region 调价客户
            foreach (SalesPromotionCustomerDTO item in copiedDTO.Customers)
            {
                item.Status = DTOStatus.New;
                item.ID = null;
                item.IdsalesPromotionDTO = copiedDTO.ID;
            }
            #endregion

            #region 清除商品数据的ID，否则会把原因的商品修改
            foreach (SalesPromotionDetailDTO detail in copiedDTO.Details)
            {
                detail.IdsalesPromotionDTO = copiedDTO.ID;
                detail.Status = DTOStatus.New;
                detail.ID = null;
                // Prices are refreshed only for rows that name both a goods item and a unit; class
                // and brand rows keep their copied values.
                if (detail.Idinventory != null && detail.Idunit != null)
                {
                    //获取当前商品的零售价
                    IPriceStrategyService priceStrategyService = ServiceFactory.getService<IPriceStrategyService>();
                    if (priceStrategyService != null)
                    {
                        // Retail price comes from the current price strategy at copy time rather
                        // than from the source voucher; it stays as copied when the price service
                        // is missing.
                        decimal? retailPrice = priceStrategyService.GetInventoryRetailPrice(detail.Idinventory, detail.Idunit);
                        detail.RetailPrice = retailPrice;
                    }
                    //获取商品会员价
                    decimal? memberPrice = AAInforHelper.GetMemberPrice(detail.Idinventory, detail.Idunit);
                    detail.MemberPrice = memberPrice;
                    // Cost columns are refreshed only for promotion types 00 and 10.
                    if (copiedDTO.PromotionType.Code == "00" || copiedDTO.PromotionType.Code == "10")
                    {
                        string costs = GetInventoryCostByIdAndUnitId(detail.Idinventory, detail.Idunit);
                        // The helper returns three comma-separated parts (standard, latest and
                        // average cost) in both of its branches, so indexes 0 to 2 exist; an empty
                        // part leaves the copied value, so ",12.5," changes only LatestCost.
                        string invSCost = costs.Split(',')[0];
                        string LatestCost = costs.Split(',')[1];
                        string AvagCost = costs.Split(',')[2];
                        if (!string.IsNullOrEmpty(invSCost))
                        {
                            detail.InvSCost = Convert.ToDecimal(invSCost);
                        }
                        if (!string.IsNullOrEmpty(LatestCost))
                        {
                            detail.LatestCost = Convert.ToDecimal(LatestCost);
                        }
                        if (!string.IsNullOrEmpty(AvagCost))
                        {
                            detail.AvagCost = Convert.ToDecimal(AvagCost);
                        }
                    }
                }

                //清除赠品行数据的ID，否则会把原因的赠品修改
                foreach (SalesPromotionMultDetailDTO multiDetail in detail.MultDetails)
                {
                    // Gift rows under each detail are reset the same way, marked New with a null
                    // ID and linked to the detail's current ID.
                    multiDetail.IdsalesPromotionDetailDTO = detail.ID;
                    multiDetail.Status = DTOStatus.New;
                    multiDetail.ID = null;
                    if (multiDetail.Idinventory != null && multiDetail.Idunit != null)
                    {
                        //获取当前商品的零售价
                        IPriceStrategyService priceStrategyService = ServiceFactory.getService<IPriceStrategyService>();
                        if (priceStrategyService != null)
                        {
                            decimal? retailPrice = priceStrategyService.GetInventoryRetailPrice(multiDetail.Idinventory, multiDetail.Idunit);
                            multiDetail.RetailPrice = retailPrice;
                        }
                    }
                }

            }
            #endregion
            //会员类促销复制时不需保存会员范围
            if (ValidateHelper.IsFunctionEnable("SM", "Member"))
            {
                // With the member module on, non-member promotions keep their member scope as new
                // rows; member promotions (10, 11, 12) leave their rows as copied, and Create
                // later empties MemberTypes for them.
                if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
                {
                    foreach (SalesPromotionMemberTypeDTO member in copiedDTO.MemberTypes)
                    {
                        member.IdsalesPromotionDTO = copiedDTO.ID;
                        member.Status = DTOStatus.New;
                        member.ID = null;
                    }
                }
            }
            else
            {
                //未启用会员模块
                PromotionMemberLogic.MemberUnEnable(copiedDTO);
            }

            #region 复制促销单时复制赠品数据

            // Subs gift rows are reset and re-priced in the same way as the details.
            foreach (SalesPromotionSubsDetailDTO item in copiedDTO.SubsDetails)
            {
                item.IdsalesPromotionDTO = copiedDTO.ID;
                item.Status = DTOStatus.New;
                item.ID = null;
                if (item.Idinventory != null && item.Idunit != null)
                {
                    //获取当前商品的零售价
                    IPriceStrategyService priceStrategyService = ServiceFactory.getService<IPriceStrategyService>();
                    if (priceStrategyService != null)
                    {
                        decimal? retailPrice = priceStrategyService.GetInventoryRetailPrice(item.Idinventory, item.Idunit);
                        item.RetailPrice = retailPrice;
                    }
                }
            }
            #endregion
            // The returned copy is not saved here; it goes through Create like any new voucher.
            return copiedDTO;
        }

        #region 验证

        /// <summary>
        /// 保存时的校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckCreate(SalesPromotionDTO dto)
        {
            // When the member module is off the member data is stripped; when it is on, the member
            // range is computed into MemberTypes before the shared save checks run.
            if (!ValidateHelper.IsFunctionEnable("SM", "Member"))
            {
                PromotionMemberLogic.MemberUnEnable(dto);                
            }
            else
            {
                //保存时计算会员范围到促销会员（SalesPromotion_MemberType）
                PromotionMemberLogic.SetMemberTypeList(dto);
            }

            CheckSave(dto);
        }

        /// <summary>
        /// 发生OnBeforeUpdate事件时，移除新增的空商品行；若所有行均为删除状态，则增加一个空白行
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountBeforeUpdateNullDetail(SalesPromotionDTO dto)
        {
            // Walking from the end means a removal never shifts a row that has not been visited
            // yet; with rows 0 to 2 where 0 and 2 are blank, index 2 goes first and index 0 is
            // still valid.
            for (int i = dto.Details.Count ; i > 0; i--)
            {
                // A blank row here is a New row with no goods, class or brand; rows that were
                // already saved are never removed by this pass.
                if (dto.Details[i - 1].Status == DTOStatus.New && dto.Details[i - 1].Inventory == null && dto.Details[i - 1].InventoryClass == null && dto.Details[i - 1].CorpBrand == null)
                {
                    dto.Details.Remove(dto.Details[i - 1]);
                }
            }
            int dtoDeletedCount = dto.Details.Count(detail => detail.Status == DTOStatus.Delete);
            // A blank row is appended only when at least one row remains and all remaining rows
            // are marked Delete; an empty list does not satisfy the test.
            if (dtoDeletedCount > 0 && dtoDeletedCount == dto.Details.Count)
            {
                SingleDiscountAndNewNullDetail(dto);
            }
        }

        /// <summary>
        /// 明细表中没有任何行时增加空白行；多于一行且首行为空行时，将首行状态置为修改并清除表头关联
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountNullDetailProcess(SalesPromotionDTO dto)
        {
            // An empty list first gets a blank row, which leaves a single row and returns at the
            // next check.
            if (dto.Details.Count == 0)
            {
                SingleDiscountAndNewNullDetail(dto);
            }
            if (dto.Details.Count <= 1)
            {
                return;
            }
            // With two or more rows, a blank, non-deleted first row is flipped to Updated and
            // detached from the header ID.
            if (dto.Details[0].Inventory == null && dto.Details[0].InventoryClass == null && dto.Details[0].CorpBrand == null && dto.Details[0].Status != DTOStatus.Delete)
            {
                dto.Details[0].Status = DTOStatus.Updated;
                dto.Details[0].IdsalesPromotionDTO = null;
            }
        }

        /// <summary>
        /// 创建时如果仅有一个商品行且该行为空行，则清空明细
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountOnCreateNullDetail(SalesPromotionDTO dto)
        {
            // Exactly one row with no goods, class or brand means nothing was entered, so the list
            // is emptied; any other shape is left alone.
            if (dto.Details.Count == 1 && dto.Details[0].Inventory == null && dto.Details[0].InventoryClass == null && dto.Details[0].CorpBrand == null)
            {
                dto.Details.Clear();
            }
        }

        /// <summary>
        /// 发生OnAfterUpdate事件时，如果只有一个商品行且该行为新增或修改的空行，则清空明细
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountAfterUpdateNullDetail(SalesPromotionDTO dto)
        {
            // Only a single-row list is considered: a row with content or marked Delete is kept,
            // and a blank New or Updated row is dropped.
            if (dto.Details.Count != 1)
            {
                return;
            }
            else
            {
                if (dto.Details[0].Inventory != null || dto.Details[0].InventoryClass != null || dto.Details[0].CorpBrand != null || dto.Details[0].Status == DTOStatus.Delete)
                {
                    return;
                }
                if (dto.Details[0].Status == DTOStatus.New || dto.Details[0].Status == DTOStatus.Updated)
                {
                    dto.Details.Clear();                    
                }
            }
        }

        /// <summary>
        /// 当促销类型=单品折扣时，当明细行没有任何内容时，增加一个空白行。
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountAndNewNullDetail(SalesPromotionDTO dto)
        {
            // The blank row is added only when the row-count helper reports zero rows for the
            // current details.
            if (0 == VoucherDetailHelper.GetDetaiRowCount(dto.Details))
            {
                List<SalesPromotionDetailDTO> modifiedDetails = new List<SalesPromotionDetailDTO>();
                // The new row carries the placeholder code "0000", the header ID and New status,
                // so it is inserted as part of this voucher.
                SalesPromotionDetailDTO newDetail =
                     new SalesPromotionDetailDTO { Code = "0000", IdsalesPromotionDTO = dto.ID, Status = DTOStatus.New };
                // The detail sync helper takes a list of base DTOs, so the new row is wrapped in a
                // one-element list.
                IList<Ufida.T.EAP.Domains.DTO> detailDTOs = new List<Ufida.T.EAP.Domains.DTO>(); 
                detailDTOs.Add(newDetail);
                SalesPromotionSysncReference reference = new SalesPromotionSysncReference();
                if (detailDTOs.Count >= 1)
                {
                    // The PRSyncFlagForCount marker with value 600 exists on the row only while
                    // the detail sync runs and is removed right after, so it is not left on the
                    // saved row.
                    detailDTOs[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                }
                reference.SyncReferencePropertyForDetail(detailDTOs);
                if (detailDTOs.Count >= 1)
                {
                    detailDTOs[0].RemoveDynamicFieldValue("PRSyncFlagForCount");
                }
                modifiedDetails.Add(newDetail);
                // The synced row is appended to the voucher's own Details collection.
                dto.Details.Add(newDetail);
            }
        }
        #endregion

        /// <summary>
        /// 保存、修改时校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckSave(SalesPromotionDTO dto)
        {
            // The weekday rule applies to every promotion type except the member types 10, 11 and
            // 12.
            if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
            {
                CheckPromotionWeek(dto);
            }
            // Row count, voucher date, plan start and the above-discount range are checked before
            // any field is rewritten, so a failing voucher is not half-normalized.
            PromotionDetailDataLogic.CheckDetailRowCount(dto);
            ValidateHelper.CheckVoucherDate(dto);
            if (!CheckWhetherBegindateLaterThanVoucherDate(dto))
            {
                throw new BusinessException("PR_SalesPromotion_00073");
            }
            // AboveDiscountEffect must be 0 or 1; GetInstance sets it to one of these.
            if (dto.AboveDiscountEffect < 0 || dto.AboveDiscountEffect > 1)
            {
                throw new BusinessException("PR_SalesPromotion_00054");
            }

            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            string voucherTypeCode = VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);            
            //该单据类型是否需要审核
            if (voucherTypeService == null || !voucherTypeService.IsNeedAudit(voucherTypeCode))
            {
                // Without an audit step the voucher takes effect on save: EffectDate becomes the
                // voucher date text plus the current time, as "date 14:05:09". This branch also
                // runs when the voucher type service is missing.
                string strDate = TPDateTime.ToString(dto.VoucherDate);
                string time = DateTime.Now.ToString(" HH:mm:ss");
                dto.EffectDate = strDate + time;
            }

            // An EffectDate made only of whitespace is stored as null.
            if (dto.EffectDate != null)
            {
                if (dto.EffectDate.Trim() == string.Empty)
                {
                    dto.EffectDate = null;
                }
            }

            #region 校验促销对象
            PromotionObjectLogic promotionObjectLogic = new PromotionObjectLogic();
            // Promotion-object rules are applied to the DTO before the value columns are cleared
            // below.
            promotionObjectLogic.AccordingToThePromotionObjectSet(dto);
            #endregion

            #region 按返利方式清空各行的折扣额或折扣率

            if (dto.CashBackWay != null)
            {
                // Cash-back way "00" keeps rates and drops amounts, "01" keeps amounts and drops
                // rates, on details, their gift rows and subs rows; other ways keep both columns.
                if (dto.CashBackWay.Code == "00")
                {
                    foreach (SalesPromotionDetailDTO item in dto.Details)
                    {
                        item.DiscountAmount = null;
                        foreach (SalesPromotionMultDetailDTO subDetail in item.MultDetails)
                        {
                            subDetail.DiscountAmount = null;
                        }
                    }
                    foreach (SalesPromotionSubsDetailDTO item in dto.SubsDetails)
                    {
                        item.DiscountAmount = null;
                    }
                }
                else if (dto.CashBackWay.Code == "01")
                {
                    foreach (SalesPromotionDetailDTO item in dto.Details)
                    {
                        item.DiscountRate = null;
                        foreach (SalesPromotionMultDetailDTO subDetail in item.MultDetails)
                        {
                            subDetail.DiscountRate = null;
                        }
                    }
                    foreach (SalesPromotionSubsDetailDTO item in dto.SubsDetails)
                    {
                        item.DiscountRate = null;
                    }
                }
            }

            //达到条件为全部，所有行的“数量达到”清空 
            if (dto.MeetCondition != null)
            {
                // Meet condition "00" clears the subs AmountMeet; then truss "01" clears detail
                // TrussQuantity, while any other truss code clears subs QuantityMeet.
                if (dto.MeetCondition.Code == "00")
                {
                    foreach (SalesPromotionSubsDetailDTO item in dto.SubsDetails)
                    {
                        item.AmountMeet = null;
                    }
                    //条件组成方式为单个商品，所有行的“达到数量”清空
                    //条件组成方式为组合商品，所有行的“达到数量清空”
                    if (dto.TrussCondition != null)
                    {
                        if (dto.TrussCondition.Code == "01")
                        {
                            foreach (SalesPromotionDetailDTO item in dto.Details)
                            {
                                item.TrussQuantity = null;
                            }
                        }
                        else
                        {
                            foreach (SalesPromotionSubsDetailDTO item in dto.SubsDetails)
                            {
                                item.QuantityMeet = null;
                            }
                        }
                    }
                }
                else if (dto.MeetCondition.Code == "01")
                {
                    // Meet condition "01" drops the truss condition and clears both quantity
                    // thresholds.
                    dto.TrussCondition = null;

                    foreach (SalesPromotionDetailDTO item in dto.Details)
                    {
                        item.TrussQuantity = null;
                    }
                    foreach (SalesPromotionSubsDetailDTO item in dto.SubsDetails)
                    {
                        item.QuantityMeet = null;
                    }
                }
            }
            #endregion
            //判断是否有全部门店的权限 没有全部门店的权限并选择促销场所为全部门店
            //或门店  或商圈时提示： 您没有权限使用全部门店，请选择单个门店保存。
            #region 只有全部门店管理权限才可以选择适用场所为全部门店

            if (!dto.PromotionType.Id.Equals("2103") && !dto.PromotionType.Id.Equals("2104") && !dto.PromotionType.Id.Equals("51115"))
            {
                // A user without all-store row rights may not pick store scope codes 01, 03 or 04.
                // This block is skipped for the three type IDs 2103, 2104 and 51115.
                if (!IsHasAllStoreAuth())
                {
                    if (dto.PromotionStore != null)
                    {
                        if (dto.PromotionStore.Code == "01" || dto.PromotionStore.Code == "03" || dto.PromotionStore.Code == "04")
                        {
                            throw new BusinessException("PR_Auth_NoStoreAuth");
                        }
                    }
                }

                // Store-row uniqueness and store-dimension checks apply only to non-member
                // promotion types.
                if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
                {

                    //适用门店 保存时的校验 相同内容的行不能重复维护
                    //当适用门店为门店  类型  部门  商圈时
                    #region 校验适用门店

                    if (dto.Stores != null && dto.Stores.Count > 0 )
                    {
                        PromotionStoreLogic promoStoreLogic = new PromotionStoreLogic();

                        // Each non-deleted store row is checked against the whole list by the rule
                        // matching the store scope code (00 to 03) and gets CreatedTime stamped;
                        // other scope codes only get the timestamp.
                        foreach (SalesPromotionStoreDTO stores in dto.Stores)
                        {
                            if (stores.Status != DTOStatus.Delete)
                            {
                                if (dto.PromotionStore != null)
                                {
                                    switch (dto.PromotionStore.Code)
                                    {
                                        //PR_SalesPromotion_00071	适用店中存在重复行！

                                        case "00":
                                            promoStoreLogic.CheckStoreUnique(stores, dto.Stores);
                                            break;
                                        case "01":
                                            promoStoreLogic.CheckStoreUnique_Type(stores, dto.Stores);
                                            break;
                                        case "02":
                                            promoStoreLogic.CheckStoreUnique_Department(stores, dto.Stores);
                                            break;
                                        case "03":
                                            promoStoreLogic.CheckStoreUnique_District(stores, dto.Stores);
                                            break;
                                    }
                                }
                                stores.CreatedTime = DateTime.Now;
                            }
                        }
                    }

                    #endregion

                    #region 校验 适用场所维度是否单一

                    if (dto.PromotionStore != null)
                    {
                        // With a scope other than 00, mixed store dimensions raise
                        // PR_SalesPromotion_00066; the same PromotionCustomerLogic helper also
                        // serves the customer-dimension check further down.
                        if (dto.PromotionStore.Code != "00" &&
                            PromotionCustomerLogic.IsSameDimensionUniqueness(dto))
                        {
                            //"PR_SalesPromotion_00066	适用场所各维度只能存在一个！"
                            throw new BusinessException("PR_SalesPromotion_00066");
                        }
                    }

                    #endregion
                }
            }
            #endregion

            PromotionInventoryLogic inventoryLogic = new PromotionInventoryLogic();
            // Goods uniqueness is checked for each non-deleted detail against the voucher's
            // Details list, with the rule set chosen by promotion type and cash-back way.
            foreach (SalesPromotionDetailDTO detail in dto.Details)
            {
                if (detail.Status != DTOStatus.Delete)
                {
                    #region 商品唯一性校验
                    // Types 01 and 05 with cash-back way 02 use the plain goods, class and brand
                    // uniqueness rules; with another cash-back way they use the value-aware rules,
                    // which also receive the voucher's meet condition.
                    if (dto.PromotionType.Code == "01" || dto.PromotionType.Code == "05")
                    {
                        //返利方式 赠货
                        if (dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                        {
                            inventoryLogic.CheckInventoryUnique(detail, dto.Details, 2);

                            inventoryLogic.CheckInventoryClassAndCorpBrandUnique(detail, dto.Details,
                                "IdinventoryClass", 1, 1,
                                "PR_SalesPromotion_00064");

                            inventoryLogic.CheckInventoryClassAndCorpBrandUnique(detail, dto.Details,
                                "CorpBrand", 2, 1,
                                "PR_SalesPromotion_00065");
                        }
                        else
                        {
                            inventoryLogic.CheckInventoryAndValueUnique(detail, dto.Details, dto.MeetCondition);
                            inventoryLogic.CheckInventoryClassAndValueUnique(detail, dto.Details, dto.MeetCondition);
                            inventoryLogic.CheckCorpBrandAndValueUnique(detail, dto.Details, dto.MeetCondition);
                        }
                    }
                    else if (dto.PromotionType.Code == "10" && dto.IsMeetCondition)
                    {
                        //会员折扣 返利方式 促销明细商品禁止重复 且强制 达到条件必须是数量达到
                        EnumItem meetConditionQuantity = new EnumItem { Code = "00", Name = "数量" };
                        // Member discount with IsMeetCondition set runs the value-aware rules with
                        // a locally built quantity meet condition (code "00"), whatever the
                        // voucher's own meet condition is.
                        inventoryLogic.CheckInventoryAndValueUnique(detail, dto.Details, meetConditionQuantity);
                        inventoryLogic.CheckInventoryClassAndValueUnique(detail, dto.Details, meetConditionQuantity);
                        inventoryLogic.CheckCorpBrandAndValueUnique(detail, dto.Details, meetConditionQuantity);
                    }
                    else
                    {
                        // Every other type uses the plain rules with the class and brand error
                        // keys PR_SalesPromotion_00023 and PR_SalesPromotion_00024.
                        inventoryLogic.CheckInventoryUnique(detail, dto.Details, 1);
                        inventoryLogic.CheckInventoryClassAndCorpBrandUnique(detail, dto.Details,
                            "IdinventoryClass", 1, 2,
                            "PR_SalesPromotion_00023");
                        inventoryLogic.CheckInventoryClassAndCorpBrandUnique(detail, dto.Details,
                            "CorpBrand", 2, 2,
                            "PR_SalesPromotion_00024");
                    }
                    #endregion

                    // Gift rows under each detail only need to be unique within that detail's own
                    // MultDetails.
                    foreach (SalesPromotionMultDetailDTO multiDetail in detail.MultDetails)
                    {
                        if (multiDetail.Status != DTOStatus.Delete)
                        {
                            inventoryLogic.CheckInventoryUnique(multiDetail, detail.MultDetails, 1);
                            inventoryLogic.CheckInventoryClassAndCorpBrandUnique(multiDetail, detail.MultDetails,
                                "IdinventoryClass", 1, 2,
                                "PR_SalesPromotion_00023");
                            inventoryLogic.CheckInventoryClassAndCorpBrandUnique(multiDetail, detail.MultDetails,
                                "CorpBrand", 2, 2,
                                "PR_SalesPromotion_00024");
                        }
                    }
                }
            }

            foreach (SalesPromotionSubsDetailDTO subsDetail in dto.SubsDetails)
            {
                if (subsDetail.Status != DTOStatus.Delete)
                {
                    // Subs gift rows are checked for duplicate goods within SubsDetails.
                    inventoryLogic.CheckInventoryUnique(subsDetail, dto.SubsDetails, 1);
                }
            }
            // The class-parent check runs once over the whole voucher after the row checks.
            inventoryLogic.CheckInventoryClassHasParent(dto);
            #region 方式 会员折扣  方式 会员赠货  方式 会员赠券

            if (dto.PromotionType.Code == "10" || dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
            {
                #region 校验 适用客户类型维度是否单一

                if (dto.PromotionCustomer != null)
                {
                    // For member types, a customer scope other than 00 may not mix customer
                    // dimensions.
                    if (dto.PromotionCustomer.Code != "00" &&
                        PromotionCustomerLogic.IsSameDimensionUniqueness(dto))
                    {
                        //PR_SalesPromotion_00067	适用客户类型各维度只能存在一个！
                        throw new BusinessException("PR_SalesPromotion_00067");
                    }
                }

                #endregion
            }
            #endregion

            //检查促销价/固定费用，明细行不为空行时强制不能为负数
            PromotionDetailDataLogic.CheckVoucherValueEmpty(dto);
            // The empty-value and value checks on detail values run after the cash-back clearing
            // above, so they see the normalized columns.
            PromotionDetailDataLogic.CheckVoucherValue(dto);

            #region 货款折扣检验--单品折扣
            // Single-discount vouchers also need a promo price below retail and may not set both
            // purchase limits on one row.
            if (dto.PromotionType.Code == "00")
            {
                CheckDiscountAmount(dto);
                CheckLimitedSaleQuantityValue(dto);
            }
            #endregion

            #region 限赠数量限赠天数检验
            // Types 05, 06 and 07 may not set both gift limits on one gift row.
            if (dto.PromotionType.Code == "05" || dto.PromotionType.Code == "06" ||
                 dto.PromotionType.Code == "07"
                )
            {
                CheckLimitedGiftQuantityValue(dto);
            }
            #endregion

            //参与顾客为必选项，当为会员时，明细内容不能为空，且明细内容中的会员必须在会员匹配模式下的会员清单中。
            PromotionCustomerLogic.CheckPromotionCustomerList(dto);
        }

        /// <summary>
        /// 检查开始日期是否早于单据日期，早于时返回false
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool CheckWhetherBegindateLaterThanVoucherDate(SalesPromotionDTO dto)
        {
            DateTime begindate = dto.BeginDate;
            DateTime voucherdate = dto.VoucherDate;
            // Equal dates pass; only a BeginDate strictly before VoucherDate returns false.
            if (dto.BeginDate < dto.VoucherDate)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 限赠数量和限赠天数不能同时定义
        /// </summary>
        /// <param name="dto"></param>
        private void CheckLimitedGiftQuantityValue(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionDetailDTO item in dto.Details)
            {
                foreach (var child in item.MultDetails)
                {
                    // Deleted gift rows are skipped; the parent detail's status is not checked.
                    if (child.Status != DTOStatus.Delete)
                    {
                        // The outer test is true unless both limits are null, and the inner test
                        // throws only when both carry values: 5 and null passes, 5 and 3 raises
                        // PR_SalesPromotion_00055.
                        if (!(child.LimitedGiftQuantity == null && (!child.DayLimitedGiftQuantity.HasValue)))
                        {
                            if (child.LimitedGiftQuantity.HasValue && child.DayLimitedGiftQuantity.HasValue)
                                throw new BusinessException("PR_SalesPromotion_00055");//您无法对限赠数量限赠天数同时定义，请重新录入！
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 限购数量和限购天数不能同时定义
        /// </summary>
        /// <param name="dto"></param>
        private void CheckLimitedSaleQuantityValue(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionDetailDTO item in dto.Details)
            {
                if (item.Status != DTOStatus.Delete)
                {
                    // Same rule for detail rows: a quantity limit or a day limit alone is
                    // accepted, both together raise PR_SingleDiscount_Tip01.
                    if (!(item.LimitedSaleQuantity == null && (!item.DayLimitedSaleQuantity.HasValue)))
                    {
                        if (item.LimitedSaleQuantity.HasValue && item.DayLimitedSaleQuantity.HasValue)
                            throw new BusinessException("PR_SingleDiscount_Tip01");
                    }
                }
            }
        }

        /// <summary>
        /// 检查促销价是否大于等于零售价
        /// </summary>
        /// <param name="dto"></param>
        private void CheckDiscountAmount(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionDetailDTO item in dto.Details)
            {
                if (item.Status != DTOStatus.Delete)
                {
                    // Rows missing either price are skipped; equality counts as a breach, so a
                    // promo price of 10 against a retail price of 10 throws.
                    if ((item.DiscountAmount != null) && (item.RetailPrice != null))
                        if (item.DiscountAmount >= item.RetailPrice)
                        {
                    // The message resource is filled with the goods code, or null for a row
                    // without goods such as a class or brand row.
                    string  strt = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00047"),(item.Inventory != null ? item.Inventory.Code:null));
                    throw new BusinessException("PR_SalesPromotion_00045", strt);    
                }
                }
            }
        }

        /// <summary>
        /// 按周促销校验：当周一到周日都不选择的时候，提示：您必须在按周促销中至少选择一天！
        /// </summary>
        /// <param name="dto"></param>
        private void CheckPromotionWeek(SalesPromotionDTO dto)
        {
            if (dto == null)
            {
                return;
            }

            // At least one weekday flag must be set; a null DTO passes without error.
            if (!dto.IsMonday && !dto.IsTuesday && !dto.IsWednesday && !dto.IsThursday && !dto.IsFriday && !dto.IsSaturday && !dto.IsSunday)
            {
                throw new BusinessException("PR_SalesPromotion_00018");
            }
        }

        /// <summary>
        /// 修改时的校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckUpdate(SalesPromotionDTO dto)
        {
            // With the member module on, non-member promotions recompute MemberTypes; with it off,
            // nothing is stripped here, unlike CheckCreate.
            if (ValidateHelper.IsFunctionEnable("SM", "Member"))
            {
                #region 非会员类促销

                if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
                {
                    //保存时计算会员范围到促销会员（SalesPromotion_MemberType）
                    PromotionMemberLogic.SetMemberTypeList(dto);
                }

                #endregion
            }

            // The shared save checks run next, so their field rewrites happen before the usage
            // checks.
            CheckSave(dto);

            // Without an audit step an edit is refused when the voucher is referenced (00057) or
            // already used (00036).
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            string vouchertypecode = Ufida.T.PR.BE.VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);            
            //该单据类型是否需要审核
            if (voucherTypeService == null || !voucherTypeService.IsNeedAudit(vouchertypecode))
            {
                //该单是否已经被引用
                if (this.IsOrderCalled(dto))
                {
                    throw new BusinessException("PR_SalesPromotion_00057");
                }
                //是否已执行
                if (this.IsExecuting(dto))
                {
                    throw new BusinessException("PR_SalesPromotion_00036");
                }
            }
        }

        /// <summary>
        /// 删除时的校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckDelete(SalesPromotionDTO dto)
        {
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            string vouchertypecode = VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);            
            //该单据类型是否需要审核
            bool isNeedAudit = null != voucherTypeService && voucherTypeService.IsNeedAudit(vouchertypecode);
            // Without an audit step, a user in closed-period mode may not delete a voucher dated
            // before the module's enable-period begin date.
            if (!isNeedAudit)
            {
                var context = TPContext.Current;
                if (context.User.IsPeriodOverAccount)
                {
                    string classname = dto.GetType().Name;
                    // The enable information is looked up by the DTO's class name.
                    AccInformationDTO infoDTO = ValidateHelper.GetFunctionEnableAcc(classname);
                    if (infoDTO.EnablePeriod.BeginDate > dto.VoucherDate)
                    {
                        throw new BusinessException("PR_UA_00043");
                    }
                }
            }
            // With an audit step only a non-blank Auditor blocks deletion; without one a
            // referenced voucher (00057) or a used one (00037) blocks it.
            if (isNeedAudit)
            {
                if (dto.Auditor != null && dto.Auditor.Trim().Length > 0)
                {
                    throw new BusinessException("PR_UA_00009");
                }
            }
            else
            {
                //该单是否已经被引用
                if (this.IsOrderCalled(dto))
                {
                    throw new BusinessException("PR_SalesPromotion_00057");
                }

                //是否已执行
                if (this.IsExecuting(dto))
                {
                    throw new BusinessException("PR_SalesPromotion_00037");
                }
            }

            //状态如果为关闭，不可删除
            if (dto.VoucherState.Code.Equals("02", StringComparison.OrdinalIgnoreCase))
            {
                // A closed voucher (state code "02") cannot be deleted whether or not the type is
                // audited.
                throw new BusinessException("PR_UA_00008");
            }
        }

        /// <summary>
        /// 审核时的校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckAudit(SalesPromotionDTO dto)
        {
            #region 方式 会员折扣  方式 会员赠货  方式 会员赠券
            // Member types are set on the DTO before the dimension checks run.
            PromotionMemberLogic.SetMemberType(dto);
            #endregion

            #region 审核时根据促销类型的不同进行的后台判断
            if (dto.PromotionType != null)
            {
                // Non-member types check store dimensions and member types check customer
                // dimensions instead; a null promotion type skips both.
                if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
                {
                    //判断适用场所是否唯一
                    if (dto.PromotionStore != null && dto.PromotionStore.Code != "00" && PromotionCustomerLogic.IsSameDimensionUniqueness(dto))
                    {
                        throw new BusinessException("PR_SalesPromotion_00066");
                    }
                }
                else
                {
                    if (dto.PromotionType != null)
                    {
                        if (dto.PromotionType.Code == "10" || dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
                        {
                            //判断适用客户类型是否唯一
                            if (dto.PromotionCustomer != null && dto.PromotionCustomer.Code != "00" && PromotionCustomerLogic.IsSameDimensionUniqueness(dto))
                            {                            
                                throw new BusinessException("PR_SalesPromotion_00067");
                            }
                        }                        
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 弃审时的校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckUnaudit(SalesPromotionDTO dto)
        {
            // Unaudit first repeats the audit dimension checks.
            CheckAudit(dto);
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            string vouchertypecode = VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);            
            //该单据类型是否需要审核
            if (voucherTypeService != null && voucherTypeService.IsNeedAudit(vouchertypecode))
            {
                // For types with an audit step, the closed-period rule compares the enable-period
                // begin date with the voucher date, as CheckDelete does, but raises PR_UA_00042.
                var context = TPContext.Current;
                if (context.User.IsPeriodOverAccount)
                {
                    string classname = dto.GetType().Name;
                    AccInformationDTO infoDTO = ValidateHelper.GetFunctionEnableAcc(classname);
                    if (infoDTO.EnablePeriod.BeginDate > dto.VoucherDate)
                    {
                        throw new BusinessException("PR_UA_00042");
                    }
                }
            }
            
            //该单是否已经被引用
            if (this.IsOrderCalled(dto))
            {
                // Referenced (00057) and used (00038) vouchers cannot be unaudited, whatever the
                // audit setting.
                throw new BusinessException("PR_SalesPromotion_00057");
            }

            //是否已执行
            if (this.IsExecuting(dto))
            {
                throw new BusinessException("PR_SalesPromotion_00038");
            }
        }

        #region 根据VIP标准版覆盖

        /// <summary>
        /// 判断是否已经被执行（使用数量不为0）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool IsExecuting(SalesPromotionDTO dto)
        {
            string sql = @"select usequantity from PR_SalesPromotion WHERE id = '{0}'";
            // The voucher ID is placed into the SQL text as given.
            sql = string.Format(sql, dto.ID);

            UFTable table = DBSessionFactory.getDBSession().findTable(sql);
            // A missing row counts as not executing; any non-zero usequantity, including a
            // negative one, counts as executing. UpdateBack is what raises this column.
            if (table.DataTable.Rows.Count > 0)
            {
                int number = int.Parse(table.DataTable.Rows[0]["usequantity"].ToString());
                if (number == 0)
                {
                    return false;
                }
                else
                { 
                    return true;
                }
            }

           return false;
        }
        #endregion

        #region 根据VIP标准版覆盖

        /// <summary>
        /// 判断是否有特定功能权限
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="menuCode"></param>
        /// <param name="privilegeName"></param>
        /// <returns></returns>
        public bool IsHasFunctionAuthByUserId(string userId, string menuCode, string privilegeName)
        {
            bool isHasRight = false;

            // Returns false when the hold-function service is not registered; otherwise the
            // service decides.
            var service = ServiceFactory.getService<IHoldFunctionAuthService>();
            if (service != null)
            {
                isHasRight = service.IsHasHoldFunctionAuth(userId, menuCode, privilegeName);
            }
            return isHasRight;
        }

        #endregion

        #region 数据权限
        /// <summary>
        /// 数据权限
        /// </summary>
        /// <param name="id"></param>
        /// <param name="vouchercode"></param>
        /// <returns></returns>
        public bool IsAuthById(object id, string vouchercode)
        {
            NewDTOPersister pinfo = new NewDTOPersister();

            //根据ID查询DTO是否有权限
            string ewhere = string.Format(" And SalesPromotionDTO.ID = '{0}'", id);
            // The data-rights SQL for this voucher code's findPage scope is prefixed to the ID
            // filter, as "[rights fragment] And SalesPromotionDTO.ID = '15'", and the voucher
            // counts as visible when at least one row matches.
            ewhere = new DataAuthSqlBuilder().GetDataAuthSql("PR", vouchercode, "findPage") + ewhere;
            return pinfo.GetCount(new SalesPromotionDTO(), ewhere) > 0 ? true : false;
        }

        /// <summary>
        /// 根据ID查询促销单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override SalesPromotionDTO FindById(object id)
        {
            if (id == null)
            {
                throw new ArgumentNullException();
            }

            // The voucher is loaded first because its promotion type decides which voucher code's
            // data rights apply.
            SalesPromotionDTO dto = base.FindById(id); ;
            string vouchercode = VoucherHelper.GetVoucherTypeCode(dto.PromotionType.Code);
            // A loaded voucher outside the user's data rights raises PR_UA_00011 instead of being
            // returned.
            if (!IsAuthById(id, vouchercode))
            {
                throw new BusinessException("PR_UA_00011");
            } 
            return dto;
        }

        /// <summary>
        /// 根据id查询但不维护明细表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SalesPromotionDTO FindByIdWithOutDetail(object id)
        {
            NewDTOPersister pinfo = new NewDTOPersister();
            //不访问明细行数据
            OqlCommand oqlCommand = new OqlCommand();
            if (this.IsAuthById(id))
            {
                // StandardLevel.Zero limits the search to the header, so callers get the voucher
                // without its detail rows.
                oqlCommand.StandardLevel = StandardLevel.Zero;
                SalesPromotionDTO dto = null;
                try
                {
                    // Any failure while loading or syncing references is reported as a concurrency
                    // error.
                    dto = pinfo.SearchByID(new SalesPromotionDTO(), id, oqlCommand) as SalesPromotionDTO;
                    SyncReferenceHelper.SyncReferenceProperty(dto, null);
                }
                catch
                {
                    throw new BusinessException("BAP_ConcurrencyException");
                }
                return dto;
            }
            else
            {
                string where = string.Format("{0}.ID = '{1}'", typeof(SalesPromotionDTO).Name, id);
                SalesPromotionDTO dto = (Activator.CreateInstance(typeof(SalesPromotionDTO)) as SalesPromotionDTO);
                // Without rights, a row that still exists yields the permission error and a
                // missing row yields the concurrency error, so a deleted voucher is told apart
                // from a hidden one.
                if (pinfo.GetCount(dto, where) > 0)
                {
                    throw new BusinessException("PR_UA_00011");
                }
                else
                {
                    throw new BusinessException("BAP_ConcurrencyException");
                }
            }
        }

        #endregion

        /// <summary>
        /// 回执更新使用数量
        /// </summary>
        public bool UpdateBack(UFTable table)
        {
            try
            {
                // Each table row names a promotion ID and a UseQuantity that is added to
                // usequantity; ID 15 with UseQuantity 3 moves usequantity from 5 to 8. An empty or
                // null table returns true without touching the database.
                if (table.DataTable != null && table.DataTable.Rows.Count > 0)
                {
                    for (int i = 0; i < table.DataTable.Rows.Count; i++)
                    {
                        DBSession session = DBSessionFactory.getDBSession();
                        SqlCommand cmd = session.Command as SqlCommand;
                        // When the session command is not a SqlCommand the row's update is
                        // skipped, but the cache reset below still runs for it.
                        if (cmd != null)
                        {
                            cmd.CommandType = CommandType.Text;

                            object id = table.DataTable.Rows[i]["ID"];
                            //更新数量
                            object quantity = table.DataTable.Rows[i]["UseQuantity"];

                            if (id != null && quantity != null)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append("UPDATE PR_SalesPromotion ");
                                // The quantity goes through int.Parse, so a value like "2.5"
                                // throws and ends as PR_SalesPromotion_00019; the ID is passed as
                                // a parameter.
                                sb.Append(string.Format("SET usequantity = usequantity + '{0}' ", int.Parse(quantity.ToString()))); //这里需要用“+”不是"-" 
                                sb.Append("WHERE Id=@id");
                                cmd.CommandText = sb.ToString();
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@id", id);
                                cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                            }
                        }

                        // The SalesPromotionDTO cache of the session's data source is reset once
                        // per table row.
                        DTOCacheManager.ResetCache(session.DsName, "SalesPromotionDTO", true, true);
                    }
                }
                return true;
            }
            catch 
            {
                // Any exception, from parsing or from the database, is replaced by
                // PR_SalesPromotion_00019.
                throw new BusinessException("PR_SalesPromotion_00019");
            }
        }

        /// <summary>
        /// 查找会员手机、邮箱、会员编码信息
        /// </summary>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public UFTable getMemberInfo(string[] whereSql)
        {
            StringBuilder wsql = new StringBuilder();
            // Fragments are appended after " AND " with nothing between them, so callers supply
            // their own connectors: ["a=1", " and b=2"] gives " AND a=1 and b=2". An empty array
            // adds no filter.
            if (whereSql.Length != 0)
            {
                wsql.Append(" AND ");
                for (int i = 0; i < whereSql.Length; i++)
                {
                    wsql.Append(whereSql[i]);
                }
            }

            // The result has one row per member of each member type attached to a promotion; the
            // left joins keep promotions without member types, with null phone and mail.
            string sql = new StringBuilder().Append(" select B.idSalesPromotionDTO as id,C.mobilephone as phone,C.email as mail,SalesPromotionDTO.promotiondetails as message ")
                                           .Append(" from PR_SalesPromotion SalesPromotionDTO ")
                                           .Append(" left join PR_SalesPromotion_MemberType B on B.idSalesPromotionDTO=SalesPromotionDTO.id ")
                                           .Append(" left join AA_DR_Member C on C.idmembertype=B.idmembertype ")
                                           .Append(" where 1=1 ")
                                           .Append(wsql.ToString()).ToString();

            return DBSessionFactory.getDBSession().findTable(sql);
        }

        /// <summary>
        /// Runs a text command on the current session's command object and does nothing when that
        /// command is not a SqlCommand. The cash-back list methods use it to create and fill their
        /// temp table.
        /// </summary>
        public void ExecuteNonQuery(string cmdText)
        {
            DBSession session = DBSessionFactory.getDBSession();
            SqlCommand cmd = session.Command as SqlCommand;
            if (cmd == null)
            {
                return;
            }

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = cmdText;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 获取VoucherType主键
        /// </summary>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public string getVoucherTypeId(string whereOql)
        {
            // The pattern needs exactly one whitespace character on each side of '=' and digits in
            // quotes: "PromotionType = '1618'" yields "1618", while "PromotionType='1618'" yields
            // an empty string. Case is ignored and the first match wins.
            MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(whereOql, "PromotionType\\s=\\s'([0-9]*)'", RegexOptions.IgnoreCase);
            string id = string.Empty;
            if (mc != null)
            {
                foreach (Match item in mc)
                {
                    if (item != null && item.Groups.Count > 1)
                    {
                        id = item.Groups[1].Value;
                        break;
                    }
                }            
            }

            return id;
        }

        /// <summary>
        /// 查找页面数据信息
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="totalPage"></param>
        /// <param name="whereOql"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="selectedFields"></param>
        /// <param name="aggregateFields"></param>
        /// <returns></returns>
        public override UFTable FindPage(out int totalCount, out int totalPage,
                           string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // The voucher code is recovered from the promotion type ID embedded in the filter;
            // when none is found the lookup receives an empty string.
            string voucherCode = VoucherHelper.GetVoucherCodeByTypeId(this.getVoucherTypeId(whereOql));
            string authCondition = new DataAuthSqlBuilder().GetDataAuthSql("PR", voucherCode, "findPage");
            // The data-rights fragment for the findPage scope is merged with the caller's filter
            // before the base paging runs.
            whereOql = CommonFunctionHelper.JoinOql(authCondition, whereOql);

            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }

        //明细分页重写
        public override UFTable FindDetailPage(out int totalCount, out int totalPage,
                          string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            string voucherCode = VoucherHelper.GetVoucherCodeByTypeId(this.getVoucherTypeId(whereOql));
            // The detail grid uses the detailPage scope and pages over the detail entity rather
            // than the header.
            string authCondition = new DataAuthSqlBuilder().GetDataAuthSql("PR", voucherCode, "detailPage");
            whereOql = CommonFunctionHelper.JoinOql(authCondition, whereOql);

            return new SalesPromotionDetail().FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }

        public VoucherQueryResult Execute(VoucherQueryContext context)
        {
            VoucherQueryResult result = new VoucherQueryResult();
            string voucherTypeCode = context.VoucherTypeCode;
            // Each supported voucher type code maps to a fixed promotion type ID that filters the
            // query; an unknown code returns an empty result with no SQL.
            switch (voucherTypeCode)
            {
                //折扣(调价) 
                case "PR0501":
                    {
                        string promotionTypeId = "1615";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //单品折扣
                case  "PR0502":
                    {
                        string promotionTypeId = "1616";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //会员折扣
                case  "PR0503":
                    {
                        string promotionTypeId = "1617";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //赠货促销
                case  "PR0504":
                    {
                        string promotionTypeId = "1618";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //会员赠货
                case  "PR0505":
                    {
                        string promotionTypeId = "1619";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //会员赠劵
                case  "PR0506":
                    {
                        string promotionTypeId = "1620";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //全场和店庆促销
                case  "PR0507":
                    {
                        string promotionTypeId = "1621";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //限时促销
                case  "PR0508":
                    {
                        string promotionTypeId = "1622";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //销售满送(现金返利促销)
                case  "PR0509":
                    {
                        string promotionTypeId = "2103";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                //单品赠货/销售满送(会员返利促销)
                case   "PR0510":
                    {
                        string promotionTypeId = "2104";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;
                
                case "PR0511":
                    {
                        string promotionTypeId = "51115";
                        result = GetVoucherQueryResult(voucherTypeCode, promotionTypeId, context);
                    }
                    break;

            }      
            return result;
     }
        /// <summary>
        ///促销单卡片跳转的查询视图。
        /// </summary>
        /// <param name="voucherTypeCode"></param>
        /// <param name="promotionTypeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private VoucherQueryResult GetVoucherQueryResult(string voucherTypeCode, string promotionTypeId, VoucherQueryContext context) 
        {
            VoucherQueryResult result = new VoucherQueryResult();
            SearchEntityForVoucherQuery searchEntity = new SearchEntityForVoucherQuery();

            // Department, partner and person filters are blanked; only maker, voucher code and
            // voucher date are taken from the context.
            searchEntity.Department = string.Empty;
            searchEntity.Maker = context.SearchEntity.Maker;
            searchEntity.Partner = string.Empty;
            searchEntity.Person = string.Empty;
            searchEntity.VoucherCode = context.SearchEntity.VoucherCode;
            searchEntity.VoucherDate = context.SearchEntity.VoucherDate; 
            // The generated query links each row to the voucher view page for this voucher code.
            string promotionQuerySql = Ufida.T.PRT.Interface.PRTSqlBuilder.GetVoucherQuerySql("PR_SalesPromotion", "BAPView/Voucher.aspx?mId=" + voucherTypeCode + "&sysId=PR&pId=voucherView", voucherTypeCode, searchEntity, null);
            string authCondition = new DataAuthSqlBuilder().GetDataAuthSql("PR", voucherTypeCode, "findPage");
            string filterCondition = string.Format("PR_SalesPromotion.promotiontype='{0}'", promotionTypeId);
            // The data-rights fragment, when present, and the promotion type filter are both
            // appended with "and".
            if (!string.IsNullOrEmpty(authCondition))
            {
                promotionQuerySql = string.Format("{0} and {1} and {2}",promotionQuerySql,authCondition, filterCondition);
            }
            else
            {
                promotionQuerySql = string.Format("{0} and {1}", promotionQuerySql, filterCondition);
            }
                        
            // The generic builder's joins to business type, department, partner and person are
            // stripped out afterwards.
            promotionQuerySql = GetReplaceSql(promotionQuerySql);
            
            result.DataRecordSql = promotionQuerySql;
            return result;

        }

        /// <summary>
        /// Removes the listed join clauses and turns their name columns into NULL, so the select
        /// list keeps its column count. Replace needs an exact text match, including the double
        /// space before "on"; a join written differently stays in the query.
        /// </summary>
        private string GetReplaceSql(string sql)
        {
            sql = sql.Replace(@"left join AA_BusiType  on PR_SalesPromotion.idbusitype = AA_BusiType.id", string.Empty);
            sql = sql.Replace(@"left join AA_Department  on PR_SalesPromotion.iddepartment = AA_Department.id", string.Empty);
            sql = sql.Replace(@"left join AA_Partner  on PR_SalesPromotion.idpartner = AA_Partner.id", string.Empty);
            sql = sql.Replace(@"left join AA_Person on PR_SalesPromotion.makerid = AA_Person.id", string.Empty);
            sql = sql.Replace(@"left join AA_Person on PR_SalesPromotion.idclerk = AA_Person.id", string.Empty);

            sql = sql.Replace(@"AA_BusiType.name", "NULL");
            sql = sql.Replace(@"AA_Department.name", "NULL");
            sql = sql.Replace(@"AA_Partner.name", "NULL");
            sql = sql.Replace(@"AA_Person.name", "NULL");

            return sql;
        }

        /// <summary>
        /// 获取订单录入-单品返利的POS返回值
        /// </summary>
        /// <param name="Voucherdate"></param>
        /// <param name="idCustomer"></param>
        /// <param name="idInventory"></param>
        /// <param name="idUnit"></param>
        /// <param name="Quantity"></param>
        /// <returns></returns>
        public SaleSingleCashBackReturnDTO GetSaleSingleCashBackInfo(DateTime Voucherdate, string idCustomer, string idInventory, string idUnit, decimal? Quantity,bool IsPriceStrategy = false)
        {
            SaleSingleCashBackReturnDTO dto = new SaleSingleCashBackReturnDTO();

            // Without a customer no promotion can match, so an empty DTO is returned.
            if (idCustomer == null)
            {
                return dto;
            }
            // Values placed into the SQL text have their single quotes doubled.
            idCustomer = EscapeSqlValue(idCustomer);
            idInventory = EscapeSqlValue(idInventory);
            idUnit = EscapeSqlValue(idUnit);

            // The header filter keeps vouchers of type 2103 in state 189 whose plan covers the
            // voucher date, for this customer, for a customer class, department or district listed
            // as a parent of the customer's, or for the customer's salesman.
            string sql = string.Format(@"select SalesPromotion.id,SalesPromotion.code,SalesPromotion.promotiontype,SalesPromotion.basePrice,SalesPromotion.cashbackway,SalesPromotion.ismemberintegral,
                                                         (Case SalesPromotion.cashbackway When '1633' Then SalesPromotion_b.discountrate
                         						                                             When '2114' Then SalesPromotion_b.discountprice
                         						                                             Else SalesPromotion_b.discountamount End )As discountValue
                                                              , SalesPromotion.ts , SalesPromotion_b.quantitymeet
                         								from PR_SalesPromotion SalesPromotion
                                                         join PR_SalesPromotion_Customer Customer
                                                           on Customer.idSalesPromotionDTO = SalesPromotion.id
                                                    left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                                                         where SalesPromotion.voucherstate='189' 
                                                             and SalesPromotion.promotiontype='2103'
                                                             and SalesPromotion.begindate<={0} and SalesPromotion.enddate>={0}
                                                             and(
                                                                   Customer.idCustomer = '{1}'
                                                                or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{1}') )
                                                                or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{1}') )
                                                                or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{1}') )
                                                                or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{1}'))"
                                      , TPDateTime.ToSQL(Voucherdate), idCustomer);

            sql += @" and (";

            // Meet filter: a price-strategy call keeps only promotions with IsMeetCondition 0;
            // with a quantity, rows whose quantitymeet does not exceed it and IsMeetCondition 1;
            // with neither, no filter.
            if (IsPriceStrategy)
                sql += " SalesPromotion.IsMeetCondition=0 )";
            else if (Quantity != null)
                sql += string.Format("(SalesPromotion_b.quantitymeet<={0} and SalesPromotion.IsMeetCondition=1) ) ", Quantity);
            else
                sql += " 1=1 )";

            // A detail row must match the goods and unit directly, a class listed as a parent of
            // the goods' class, or the goods' brand.
            sql += string.Format(@" and (SalesPromotion_b.idinventory='{0}' and SalesPromotion_b.idunit='{1}'", idInventory, idUnit);
            sql += string.Format(@" or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id='{0}' and idUnitBySale = '{1}'))", idInventory, idUnit);
            sql += string.Format(@" or SalesPromotion_b.corpbrand =( select productInfo from AA_Inventory where id='{0}' and idUnitBySale = '{1}')) ", idInventory, idUnit);
            // Newest effect date first, then the largest threshold, so row 0 is the chosen
            // promotion and that promotion's rows come out largest threshold first.
            sql += @"      order by SalesPromotion.effectdate desc , SalesPromotion_b.quantitymeet desc";

            // In the result, discountValue is discountrate for cash-back way 1633, discountprice
            // for 2114 and discountamount for any other way.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            // With no matching row the DTO goes back without an ID or values.
            if (dt != null && dt.Rows.Count > 0)
            {
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                // For cash-back way 2113 the value is accumulated over every matching row of the
                // chosen promotion, starting from the largest threshold.
                if (dt.Rows[0]["cashbackway"].ToString().Equals("2113", StringComparison.OrdinalIgnoreCase))
                {                    
                    string id = dt.Rows[0]["id"].ToString();
                    DataRow[] rows = dt.Select(string.Format("id='{0}'", id));
                    decimal discount = 0;
                    for(int i=0;i<rows.Count();i++)
                    {
                        decimal temp = decimal.Parse(rows[i]["quantitymeet"].ToString());
                        if (Quantity != null)
                        {
                            // Each threshold is used as often as it fits and the remainder moves
                            // on: quantity 17 with thresholds 10 (value 5) and 3 (value 1) gives 1
                            // x 5, remainder 7, then 2 x 1, total 7 with remainder 1. With no
                            // quantity the total stays 0.
                            int timesMet = (int)System.Math.Floor((decimal)Quantity / temp);
                            if (timesMet > 0)
                            {
                                discount += decimal.Parse(rows[i]["discountValue"].ToString()) * timesMet;
                                Quantity = Quantity - temp * timesMet;
                            }
                        }                        
                    }
                    dto.ID = dt.Rows[0]["id"];
                    dto.Code = dt.Rows[0]["code"].ToString();

                    if (enumService != null)
                    {
                        dto.CashBackWay = enumService.getEnumItem(dt.Rows[0]["cashbackway"].ToString());
                        dto.DiscountValue = discount;
                        dto.PromotionType = enumService.getEnumItem(dt.Rows[0]["promotiontype"].ToString());
                        dto.BasePrice = enumService.getEnumItem(dt.Rows[0]["basePrice"].ToString());
                    }
                    // The member-points flag and the row version go back as dynamic fields; the
                    // version bytes are turned into text by StringHelper.
                    dto.SetDynamicFieldValue("ismemberintegral", dt.Rows[0]["ismemberintegral"]);
                    string Ts = StringHelper.Byte2String(dt.Rows[0]["ts"] as byte[]);
                    dto.SetDynamicFieldValue("Ts", Ts);
                }
                else
                {
                    dto.ID = dt.Rows[0]["id"];
                    dto.Code = dt.Rows[0]["code"].ToString();

                    if (enumService != null)
                    {
                        dto.CashBackWay = enumService.getEnumItem(dt.Rows[0]["cashbackway"].ToString());
                        // Other cash-back ways take the single discount value of row 0.
                        dto.DiscountValue = decimal.Parse(dt.Rows[0]["discountValue"].ToString());
                        dto.PromotionType = enumService.getEnumItem(dt.Rows[0]["promotiontype"].ToString());
                        dto.BasePrice = enumService.getEnumItem(dt.Rows[0]["basePrice"].ToString());
                    }
                    dto.SetDynamicFieldValue("ismemberintegral", dt.Rows[0]["ismemberintegral"]);
                    string Ts = StringHelper.Byte2String(dt.Rows[0]["ts"] as byte[]);
                    dto.SetDynamicFieldValue("Ts", Ts);
                }
            }

            return dto;
        }
        
        /// <summary>
        /// 获取订单录入-单品返利的POS返回值
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        public SaleSingleCashBackReturnDTO GetSaleSingleCashBackInfo(QueryPromotionParameterDTO queryDto)
        {
            DateTime Voucherdate = queryDto.VoucherDate;
            // Only the first request line is used; customer, goods and unit are escaped before
            // going into the SQL.
            string idCustomer = EscapeSqlValue(queryDto.Idcustomer.ToString());
            string idInventory = EscapeSqlValue(queryDto.Details[0].IdInventory.ToString());
            string idUnit = EscapeSqlValue(queryDto.Details[0].Idunit.ToString());
            decimal? Quantity = queryDto.Details[0].Quantity;
            bool IsPriceStrategy = queryDto.IsPriceStrategy;
            SaleSingleCashBackReturnDTO dto = new SaleSingleCashBackReturnDTO();

            // The empty check runs on the escaped customer text.
            if (string.IsNullOrEmpty(idCustomer))
            {
                return dto;
            }

            // Same header, customer and meet filters as the other overload, plus the detail's
            // batch and shelf-life columns; brand matching goes through a left join on
            // AA_Inventory limited to the requested goods and sale unit.
            string sql = string.Format(@"select SalesPromotion.id,SalesPromotion.code,SalesPromotion.promotiontype,SalesPromotion.basePrice,SalesPromotion.cashbackway,SalesPromotion.ismemberintegral,
                                                         (Case SalesPromotion.cashbackway When '1633' Then SalesPromotion_b.discountrate
                         						                                             When '2114' Then SalesPromotion_b.discountprice
                         						                                             Else SalesPromotion_b.discountamount End )As discountValue
                                                              , SalesPromotion.ts , SalesPromotion_b.quantitymeet
                                                              ,SalesPromotion.IsPRBatch,SalesPromotion_b.Batch,SalesPromotion_b.DueDate,SalesPromotion_b.DueDays,SalesPromotion_b.DueDaysRate
                         								from PR_SalesPromotion SalesPromotion
                                                         join PR_SalesPromotion_Customer Customer
                                                           on Customer.idSalesPromotionDTO = SalesPromotion.id
                                                    left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                                                    left join AA_Inventory Inventory on  SalesPromotion_b.corpbrand = Inventory.productInfo and   Inventory.id = '" + idInventory + @"'   AND idUnitBySale =  '" + idUnit + @"'
                                                         where SalesPromotion.voucherstate='189' 
                                                             and SalesPromotion.promotiontype='2103'
                                                             and SalesPromotion.begindate<={0} and SalesPromotion.enddate>={0}
                                                             and(
                                                                   Customer.idCustomer = '{1}'
                                                                or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{1}') )
                                                                or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{1}') )
                                                                or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{1}') )
                                                                or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{1}'))"
                                      , TPDateTime.ToSQL(Voucherdate), idCustomer);

            sql += @" and (";

            if (IsPriceStrategy)
                sql += " SalesPromotion.IsMeetCondition=0 )";
            else if (Quantity != null)
                sql += string.Format("(SalesPromotion_b.quantitymeet<={0} and SalesPromotion.IsMeetCondition=1) ) ", Quantity);
            else
                sql += " 1=1 )";

            sql += string.Format(@" and (SalesPromotion_b.idinventory='{0}' and SalesPromotion_b.idunit='{1}'", idInventory, idUnit);
            sql += string.Format(@" or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id='{0}' and idUnitBySale = '{1}'))", idInventory, idUnit);
            // A non-null joined Inventory.id means the detail row's brand equals the requested
            // goods' brand; it takes the place of the brand subquery used by the other overload.
            sql += "  or Inventory.id is not null) ";

            // The batch and shelf-life clause is added only when the request line carries a batch
            // or a due date.
            sql += GetSaleSingleCashBackInfoSqlByQueryDto(queryDto);
            sql += @"      order by SalesPromotion.effectdate desc , SalesPromotion_b.quantitymeet desc";

            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                // The 2113 accumulation and the row-0 choice work as in the other overload.
                if (dt.Rows[0]["cashbackway"].ToString().Equals("2113", StringComparison.OrdinalIgnoreCase))
                {
                    string id = dt.Rows[0]["id"].ToString();
                    DataRow[] rows = dt.Select(string.Format("id='{0}'", id));
                    decimal discount = 0;
                    for (int i = 0; i < rows.Count(); i++)
                    {
                        decimal temp = decimal.Parse(rows[i]["quantitymeet"].ToString());
                        if (Quantity != null)
                        {
                            int timesMet = (int)System.Math.Floor((decimal)Quantity / temp);
                            if (timesMet > 0)
                            {
                                discount += decimal.Parse(rows[i]["discountValue"].ToString()) * timesMet;
                                Quantity = Quantity - temp * timesMet;
                            }
                        }
                    }
                    dto.ID = dt.Rows[0]["id"];
                    dto.Code = dt.Rows[0]["code"].ToString();

                    if (enumService != null)
                    {
                        dto.CashBackWay = enumService.getEnumItem(dt.Rows[0]["cashbackway"].ToString());
                        dto.DiscountValue = discount;
                        dto.PromotionType = enumService.getEnumItem(dt.Rows[0]["promotiontype"].ToString());
                        dto.BasePrice = enumService.getEnumItem(dt.Rows[0]["basePrice"].ToString());
                    }
                    dto.SetDynamicFieldValue("ismemberintegral", dt.Rows[0]["ismemberintegral"]);
                    string Ts = StringHelper.Byte2String(dt.Rows[0]["ts"] as byte[]);
                    dto.SetDynamicFieldValue("Ts", Ts);
                }
                else
                {
                    dto.ID = dt.Rows[0]["id"];
                    dto.Code = dt.Rows[0]["code"].ToString();

                    if (enumService != null)
                    {
                        dto.CashBackWay = enumService.getEnumItem(dt.Rows[0]["cashbackway"].ToString());
                        dto.DiscountValue = decimal.Parse(dt.Rows[0]["discountValue"].ToString());
                        dto.PromotionType = enumService.getEnumItem(dt.Rows[0]["promotiontype"].ToString());
                        dto.BasePrice = enumService.getEnumItem(dt.Rows[0]["basePrice"].ToString());
                    }
                    dto.SetDynamicFieldValue("ismemberintegral", dt.Rows[0]["ismemberintegral"]);
                    string Ts = StringHelper.Byte2String(dt.Rows[0]["ts"] as byte[]);
                    dto.SetDynamicFieldValue("Ts", Ts);
                }

                // Batch and shelf-life terms of row 0 are copied when present; a DBNull renders as
                // empty text and is skipped.
                if (!string.IsNullOrEmpty(dt.Rows[0]["Batch"].ToString()))
                {
                    dto.Batch = dt.Rows[0]["Batch"].ToString();
                }

                if (!string.IsNullOrEmpty(dt.Rows[0]["DueDate"].ToString()))
                {
                    dto.DueDate = (DateTime)dt.Rows[0]["DueDate"];
                }

                if (!string.IsNullOrEmpty(dt.Rows[0]["DueDays"].ToString()))
                {
                    dto.DueDays = (int)dt.Rows[0]["DueDays"];
                }

                if (!string.IsNullOrEmpty(dt.Rows[0]["DueDaysRate"].ToString()))
                {
                    dto.DueDaysRate = (decimal)dt.Rows[0]["DueDaysRate"];
                }
            }

            return dto;
        }

        /// <summary>
        /// Builds an extra AND clause that lets a detail row through when it has no batch or
        /// shelf-life terms at all, or when any one of the terms built from the request line holds.
        /// It returns an empty string when the line has neither a batch nor a due date.
        /// </summary>
        private string GetSaleSingleCashBackInfoSqlByQueryDto(QueryPromotionParameterDTO queryDto)
        {

            string batch = queryDto.Details[0].Batch;
            DateTime? dueDate = queryDto.Details[0].DueDate;
            DateTime? productionDate = queryDto.Details[0].ProductionDate;

            List<string> sqlList = new List<string>();
            // The batch term is added only when the line has a batch.
            if (!string.IsNullOrEmpty(batch))
            {
                sqlList.Add(string.Format(" (SalesPromotion_b.Batch = '{0}') ", EscapeSqlValue(batch)));
            }

            if (dueDate != null)
            {
                // Due-date term: the promotion's due date is not earlier than the goods' due date.
                sqlList.Add(string.Format(" (SalesPromotion_b.DueDate >= {0})", TPDateTime.ToSQL((DateTime)dueDate)));
                // Days term: DueDays is at least the days from voucher date to the goods' due
                // date; with 20 days left, DueDays 30 passes and 10 fails.
                sqlList.Add(string.Format(" (SalesPromotion_b.DueDays >= DATEDIFF(day, {0}, {1}))", TPDateTime.ToSQL(queryDto.VoucherDate), TPDateTime.ToSQL((DateTime)dueDate)));
                if (productionDate != null)
                {
                    // Ratio term, only with a production date: DueDaysRate times the total shelf
                    // life, rounded up, must reach the days left. Shelf life 100 days, 30 days
                    // left and rate 0.3 give CEILING(30) = 30, which passes.
                    sqlList.Add(string.Format(" (CEILING(SalesPromotion_b.DueDaysRate * DATEDIFF(day, {0}, {1}))>=DATEDIFF(day, {2}, {3}))",
                                TPDateTime.ToSQL((DateTime)productionDate), TPDateTime.ToSQL((DateTime)dueDate), TPDateTime.ToSQL(queryDto.VoucherDate), TPDateTime.ToSQL((DateTime)dueDate)));
                }
            }

            if (sqlList.Count == 0)
            {
                return string.Empty;
            }

            // Rows without any batch or shelf-life term pass; the collected terms are ORed onto
            // that, so one satisfied term is enough.
            string result = " and ((ISNULL(SalesPromotion_b.Batch,'')='' AND SalesPromotion_b.DueDate IS NULL AND SalesPromotion_b.DueDays IS NULL AND SalesPromotion_b.DueDaysRate IS NULL)";

            result = result + " OR " + sqlList[0];

            for (int i = 1; i < sqlList.Count; i++)
            {
                result = result + " or " + sqlList[i];
            }

            result = result + ")";

            return result;
        }

        /// <summary>
        /// 获取订单录入-单品返利的POS返回值 批量
        /// </summary>
        /// <param name="Voucherdate"></param>
        /// <param name="idCustomer"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public Dictionary<string, SaleSingleCashBackReturnDTO> GetSaleSingleCashBackList(DateTime Voucherdate, string idCustomer, List<string> keyList)
        {
            //returnObj key idinventory,idunit,quantity
            Dictionary<string, SaleSingleCashBackReturnDTO> returnObj = new Dictionary<string, SaleSingleCashBackReturnDTO>();

            //客户id为空，返回空值
            if (idCustomer == null)
            {
                // Without a customer the result dictionary is empty.
                return returnObj;
            }
            idCustomer = EscapeSqlValue(idCustomer);

            //定义临时sql
            StringBuilder sb = new StringBuilder();
            // The temp table name is suffixed with the user ID, and an existing table of that name
            // is dropped before it is created again.
            string tmpTable = "#tmp_SaleSingleCashBack_" + UserInfo.UserID.ToString();
            string createTmpTable = @" if EXISTS (SELECT * FROM tempdb..sysobjects WHERE id = OBJECT_ID(N'tempdb.." + tmpTable + @"') AND type='U') 
	                        DROP TABLE " + tmpTable + @"
                            create table " + tmpTable + @"
                            (
                            idinventory int null,
                            idunit int null,
                            quantity decimal(28,14),
                            )";
            this.ExecuteNonQuery(createTmpTable);  //创建和删除表
            sb.Append("Insert into " + tmpTable + "(idinventory,idunit,quantity)");
            decimal? tmpValue;
            string tmpInventory;
            string tmpUnit;

            bool isFirst = true;
            foreach (var item in keyList)
            {
                // Each key is "idinventory,idunit,quantity"; "12,3,5" becomes select '12','3',5,
                // and the selects are joined with UNION, which merges identical keys into one temp
                // row.
                var tmp = item.Split(',');
                tmpInventory = tmp[0].ToString();
                tmpUnit = tmp[1].ToString();
                tmpValue = decimal.Parse(tmp[2].ToString());
                if (!isFirst)
                {
                    sb.Append(" union ");   
                }
                sb.Append(string.Format(@" select '{0}','{1}',{2} ", EscapeSqlValue(tmpInventory), EscapeSqlValue(tmpUnit), tmpValue));
                isFirst = false;
            }
            this.ExecuteNonQuery(sb.ToString());  //插入表
            sb.Clear();

            // Only promotions with IsMeetCondition 1 whose threshold does not exceed the line
            // quantity qualify.
            string quantityMeet = @"  ((SalesPromotion.IsMeetCondition = 1 and SalesPromotion_b.quantitymeet <= A.quantity))";

            // ROW_NUMBER per inventory, unit and quantity, ordered by newest effect date then
            // largest threshold, marks the preferred promotion of each temp row with id 1. The
            // WHERE conditions on promotion columns drop temp rows that matched no promotion.
            sb.Append(string.Format(@"with SaleSingleCashTable as (
                        select A.idinventory,A.idunit,A.quantity,ROW_NUMBER() OVER (partition by A.idinventory,A.idunit,A.quantity ORDER BY SalesPromotion.effectdate desc , SalesPromotion_b.quantitymeet desc)  as id,
                             SalesPromotion.id as idSalesPromotion,SalesPromotion.code,SalesPromotion.promotiontype,SalesPromotion.basePrice,SalesPromotion.cashbackway,SalesPromotion.ismemberintegral,
                                                         (Case SalesPromotion.cashbackway When '1633' Then SalesPromotion_b.discountrate
                         						                When '2114' Then SalesPromotion_b.discountprice
                         						                 Else SalesPromotion_b.discountamount End )As discountValue, SalesPromotion.ts , SalesPromotion_b.quantitymeet
                        from " + tmpTable + @" A 
                            left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion_b.idinventory=A.idinventory and SalesPromotion_b.idunit=A.idunit
		                            or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id=A.idinventory and idUnitBySale = A.idunit))
		                            or SalesPromotion_b.corpbrand =( select productInfo from AA_Inventory where id=A.idinventory and idUnitBySale = A.idunit)
                         left join PR_SalesPromotion SalesPromotion on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                         left join PR_SalesPromotion_Customer Customer  on Customer.idSalesPromotionDTO = SalesPromotion.id
                         where SalesPromotion.promotiontype='2103'
                              and SalesPromotion.voucherstate='189' 
                              and SalesPromotion.begindate<={0} and SalesPromotion.enddate>={0}   
                             and " + quantityMeet + @"
                              and( Customer.idCustomer = '{1}' or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{1}') ) 
                                   or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{1}') ) 
                                   or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{1}') ) 
                                   or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{1}'))
                        )", TPDateTime.ToSQL(Voucherdate), idCustomer));
            // Other cash-back ways keep only the preferred row; for way 2113 every row of a
            // promotion that was preferred for some line is kept, so its thresholds can be
            // accumulated.
            sb.Append(@"  select * from SaleSingleCashTable  where (id=1 and cashbackway<>2113) ");
            sb.Append(@"   or (cashbackway=2113 and idSalesPromotion in (select idSalesPromotion from SaleSingleCashTable where id=1  )) ");
            //获取基础数据
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sb.ToString());
            if (dt != null && dt.Rows.Count > 0)
            {
                //获取数量精度
                int dec = BusinessContext.Current.AccountInfo.QuantityPrecision;                
                foreach (DataRow dr in dt.Rows)
                {
                    string key;
                    //dto
                    SaleSingleCashBackReturnDTO dto = new SaleSingleCashBackReturnDTO();
                    IEnumService enumService = ServiceFactory.getService<IEnumService>();
                    //拼接key
                    string tmpQuantity = string.Format("{0:F" + dec.ToString() + "}", decimal.Parse(dr["quantity"].ToString()));
                    // Keys repeat the input shape with the quantity padded to the account's
                    // quantity precision: precision 2, goods 12, unit 3 and quantity 5 give
                    // "12,3,5.00", so callers must look up with the same formatting.
                    key = dr["idinventory"].ToString() + "," + dr["idunit"].ToString() + "," + tmpQuantity;
                    // The first row seen for a key produces its entry; later rows for the same key
                    // are ignored.
                    if (!returnObj.Keys.Contains(key))
                    {
                        if (dr["cashbackway"].ToString().Equals("2113", StringComparison.OrdinalIgnoreCase))
                        {
                            string id = dr["idSalesPromotion"].ToString();
                            // Way 2113 collects the promotion's rows for this exact line and
                            // subtracts thresholds as often as they fit, in the order the rows
                            // come back, adding value times count each time.
                            DataRow[] rows = dt.Select(string.Format("idSalesPromotion='{0}' and idinventory='{1}' and idunit='{2}' and quantity = {3}", id, dr["idinventory"].ToString(), dr["idunit"].ToString(), dr["quantity"].ToString()));
                            decimal discount = 0;
                            tmpValue = decimal.Parse(dr["quantity"].ToString());
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                decimal temp = decimal.Parse(rows[i]["quantitymeet"].ToString());
                                if (tmpValue != null)
                                {
                                    int timesMet = (int)System.Math.Floor((decimal)tmpValue / temp);
                                    if (timesMet > 0)
                                    {
                                        discount += decimal.Parse(rows[i]["discountValue"].ToString()) * timesMet;
                                        tmpValue = tmpValue - temp * timesMet;
                                    }
                                }
                            }
                            dto.ID = dr["idSalesPromotion"];
                            dto.Code = dr["code"].ToString();

                            if (enumService != null)
                            {
                                dto.CashBackWay = enumService.getEnumItem(dr["cashbackway"].ToString());
                                dto.DiscountValue = discount;
                                dto.PromotionType = enumService.getEnumItem(dr["promotiontype"].ToString());
                                dto.BasePrice = enumService.getEnumItem(dr["basePrice"].ToString());
                            }
                            dto.SetDynamicFieldValue("ismemberintegral", dr["ismemberintegral"]);
                            string Ts = StringHelper.Byte2String(dr["ts"] as byte[]);
                            dto.SetDynamicFieldValue("Ts", Ts);
                        }
                        else
                        {           
                            dto.ID = dr["idSalesPromotion"];
                            dto.Code = dr["code"].ToString();

                            if (enumService != null)
                            {
                                dto.CashBackWay = enumService.getEnumItem(dr["cashbackway"].ToString());
                                dto.DiscountValue = decimal.Parse(dr["discountValue"].ToString());
                                dto.PromotionType = enumService.getEnumItem(dr["promotiontype"].ToString());
                                dto.BasePrice = enumService.getEnumItem(dr["basePrice"].ToString());
                            }
                            dto.SetDynamicFieldValue("ismemberintegral", dr["ismemberintegral"]);
                            string Ts = StringHelper.Byte2String(dr["ts"] as byte[]);
                            dto.SetDynamicFieldValue("Ts", Ts);
                        }
                        returnObj.Add(key, dto);
                    }
                }
            }

            return returnObj;
        }

        /// <summary>
        /// 批量 单品返利的POS返回值(POS调用)
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        public Dictionary<string, SaleSingleCashBackReturnDTO> GetSaleSingleCashBackList(QueryPromotionParameterDTO queryDto)
        {
            LogContext.PromotionLog.Warn("GetSaleSingleCashBackList--->Start");
            DateTime Voucherdate = queryDto.VoucherDate;
            string idCustomer = EscapeSqlValue(queryDto.Idcustomer.ToString());
            bool IsPriceStrategy = queryDto.IsPriceStrategy;
            Dictionary<string, SaleSingleCashBackReturnDTO> returnObj = new Dictionary<string, SaleSingleCashBackReturnDTO>();

            if (string.IsNullOrEmpty(idCustomer))
            {
                return returnObj;
            }

            StringBuilder sb = new StringBuilder();
            // Same per-user temp table as the key-list overload, with batch, due date, production
            // date and voucher date columns added.
            string tmpTable = "#tmp_SaleSingleCashBack_" + UserInfo.UserID.ToString();
            string createTmpTable = @" if EXISTS (SELECT * FROM tempdb..sysobjects WHERE id = OBJECT_ID(N'tempdb.." + tmpTable + @"') AND type='U') 
	                        DROP TABLE " + tmpTable + @"
                            create table " + tmpTable + @"
                            (
                            idinventory int null,
                            idunit int null,
                            quantity decimal(28,14),
                            Batch nvarchar(200) null,
							DueDate datetime NULL,
							ProductionDate datetime null,
                            VoucherDate datetime null,
                            )";
            this.ExecuteNonQuery(createTmpTable);  //创建和删除表

            decimal? tmpValue;
            string tmpDueDate;
            string tmpProductionDate;
            string tmpInventory;
            string tmpUnit;
            string tmpBatch;
            string tmpVoucherDate = TPDateTime.ToSQL(queryDto.VoucherDate);
            sb.Append("Insert into " + tmpTable + "(idinventory,idunit,quantity,Batch,DueDate,ProductionDate,VoucherDate)");
            bool isFirst = true;
            IInventoryService invServ = ServiceFactory.getService<IInventoryService>();
            List<InventoryDTO> inventoryDTOList = new List<InventoryDTO>();
            if (queryDto.Details.Any())
            {
                string idInventorys = string.Join(",", queryDto.Details.Select(c => c.IdInventory));
                LogContext.PromotionLog.Warn("GetSaleSingleCashBackList--->queryDto.Details：" + idInventorys);
                //为了效率，直接在这里查询了。
                string quotedIdInventorys = string.Join(",", queryDto.Details.Select(c => "'" + EscapeSqlValue(Convert.ToString(c.IdInventory)) + "'"));
                // Batch and shelf-life flags for all requested goods are read with one query
                // instead of one lookup per line.
                inventoryDTOList = this.GetInventoryDTOList("id,IsBatch,IsQualityPeriod", "id in(" + quotedIdInventorys + ")");
            }

            foreach (var detail in queryDto.Details)
            {
                tmpInventory = detail.IdInventory.ToString();
                tmpUnit = detail.Idunit.ToString();
                // Flags are matched by integer ID; a line whose goods was not found keeps the
                // flags of a newly created InventoryDTO.
                InventoryDTO inventoryDTO = inventoryDTOList.FirstOrDefault(c => SafeConvert.SafeInt(c.ID, 0) == SafeConvert.SafeInt(detail.IdInventory, 0));
                if (detail.Inventory == null)
                {
                    detail.Inventory = new InventoryDTO();
                }
                if (inventoryDTO != null)
                {
                    LogContext.PromotionLog.Warn($"GetSaleSingleCashBackList--->inventoryDTO--->IsBatch:{inventoryDTO.IsBatch},IsQualityPeriod:{inventoryDTO.IsQualityPeriod}");
                    detail.Inventory.IsBatch = inventoryDTO.IsBatch;
                    detail.Inventory.IsQualityPeriod = inventoryDTO.IsQualityPeriod;
                }
                // Missing dates are written as the SQL literal NULL so the temp columns stay
                // empty.
                if (detail.DueDate == null)
                {
                    tmpDueDate = "NULL";
                }
                else
                {
                    tmpDueDate = TPDateTime.ToSQL((DateTime)detail.DueDate);
                }
                if (detail.ProductionDate == null)
                {
                    tmpProductionDate = "NULL";
                }
                else
                {
                    tmpProductionDate = TPDateTime.ToSQL((DateTime)detail.ProductionDate);
                }
                tmpValue = detail.Quantity;
                tmpBatch = detail.Batch;
                if (!isFirst)
                {
                    sb.Append(" union ");
                }

                // Each line becomes one select in a UNION insert; the batch text passes through
                // SCMFormat.RelaceSpecialChar first.
                sb.Append(string.Format(@" select '{0}','{1}',{2},'{3}' ,{4},{5},{6}", EscapeSqlValue(tmpInventory), EscapeSqlValue(tmpUnit), tmpValue, SCMFormat.RelaceSpecialChar(tmpBatch), tmpDueDate, tmpProductionDate, tmpVoucherDate));
                isFirst = false;
            }

            this.ExecuteNonQuery(sb.ToString());  //插入表

            sb.Clear();
            string quantityMeet = "";
            // A price-strategy call applies no meet filter; otherwise only promotions with
            // IsMeetCondition 1 qualify. Thresholds are compared later in code against summed
            // quantities, not per line in SQL.
            if (IsPriceStrategy)
                quantityMeet = " 1=1 ";
            else
                quantityMeet = @" SalesPromotion.IsMeetCondition = 1";

            // The ranking here partitions by inventory and unit only, so lines of the same goods
            // with different quantities share one preferred promotion.
            sb.Append(string.Format(@"with SaleSingleCashTable as (
                        --select A.idinventory,A.idunit,A.quantity,ROW_NUMBER() OVER (partition by A.idinventory,A.idunit,A.quantity ORDER BY SalesPromotion.effectdate desc , SalesPromotion_b.quantitymeet desc)  as id,
                        select A.idinventory,A.idunit,A.quantity,ROW_NUMBER() OVER (partition by A.idinventory,A.idunit ORDER BY SalesPromotion.effectdate desc , SalesPromotion_b.quantitymeet desc)  as id,
                             SalesPromotion.id as idSalesPromotion,SalesPromotion.code,SalesPromotion.promotiontype,SalesPromotion.basePrice,SalesPromotion.cashbackway,SalesPromotion.ismemberintegral,
                                                         (Case SalesPromotion.cashbackway When '1633' Then SalesPromotion_b.discountrate
                         						                When '2114' Then SalesPromotion_b.discountprice
                         						                 Else SalesPromotion_b.discountamount End )As discountValue, SalesPromotion.ts , SalesPromotion_b.quantitymeet
                                                                     ,A.VoucherDate,A.DueDate,A.Batch,A.ProductionDate
			                                                         ,SalesPromotion.Voucherdate as prVoucherDate,SalesPromotion_b.Batch as prBatch,SalesPromotion_b.DueDate as prDueDate
			                                                         ,SalesPromotion_b.DueDays as prDueDays,SalesPromotion_b.DueDaysRate as prDueDaysRate,SalesPromotion.IsMeetCondition as IsMeetCondition
                                                                     ,SalesPromotion.begindate,SalesPromotion.enddate,SalesPromotion.promotiondetails
                        from " + tmpTable + @" A 
                            left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion_b.idinventory=A.idinventory and SalesPromotion_b.idunit=A.idunit
		                            or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id=A.idinventory and idUnitBySale = A.idunit))
		                            or SalesPromotion_b.corpbrand =( select productInfo from AA_Inventory where id=A.idinventory and idUnitBySale = A.idunit)
                         left join PR_SalesPromotion SalesPromotion on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                         left join PR_SalesPromotion_Customer Customer  on Customer.idSalesPromotionDTO = SalesPromotion.id
                         where SalesPromotion.promotiontype='2103'
                              and SalesPromotion.voucherstate='189' 
                              and SalesPromotion.begindate<={0} and SalesPromotion.enddate>={0}
                              and " + quantityMeet + @"
                              and( Customer.idCustomer = '{1}' or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{1}') ) 
                                   or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{1}') ) 
                                   or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{1}') ) 
                                   or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{1}'))
                        )", TPDateTime.ToSQL(Voucherdate), idCustomer));
            // All rows of other cash-back ways are kept, not only the preferred one; way 2113 rows
            // are kept when their promotion was preferred for some line.
            sb.Append(@"  select * from SaleSingleCashTable  where (( cashbackway<>2113) ");
            sb.Append(@"   or (cashbackway=2113 and idSalesPromotion in (select idSalesPromotion from SaleSingleCashTable where id=1  ))) ");


            // The batch and shelf-life filter from GetSaleSingleCashBackListSql is applied to the
            // CTE output.
            sb.Append(this.GetSaleSingleCashBackListSql());


            //获取基础数据
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sb.ToString());


            if (dt != null && dt.Rows.Count > 0)
            {

                // details is the caller's own list: matched lines are removed from it below, which
                // keeps one line from feeding two promotions and also changes queryDto.Details for
                // the caller.
                IList<QueryPromotionDetailParameterDTO> details = queryDto.Details;

                foreach (DataRow dr in dt.Rows)
                {
                    if (details.Count == 0)
                    {
                        //明细已全部匹配完毕
                        break;
                    }
                    //dto
                    Guid newGuid = Guid.NewGuid();
                    // Entries are keyed by a fresh GUID, so the result is a set of promotions
                    // rather than a lookup by goods.
                    string key = newGuid.ToString();
                    SaleSingleCashBackReturnDTO dto = new SaleSingleCashBackReturnDTO();
                    IEnumService enumService = ServiceFactory.getService<IEnumService>();
                    
                    dto.ID = dr["idSalesPromotion"];
                    dto.Code = dr["code"].ToString();

                    if (enumService != null)
                    {
                        dto.CashBackWay = enumService.getEnumItem(dr["cashbackway"].ToString());
                        // Each result row carries its own discount value; the 2113 scaling happens
                        // further down.
                        dto.DiscountValue = decimal.Parse(dr["discountValue"].ToString());
                        dto.PromotionType = enumService.getEnumItem(dr["promotiontype"].ToString());
                        dto.BasePrice = enumService.getEnumItem(dr["basePrice"].ToString());
                    }

                    dto.SetDynamicFieldValue("ismemberintegral", dr["ismemberintegral"]);
                    string Ts = StringHelper.Byte2String(dr["ts"] as byte[]);
                    dto.SetDynamicFieldValue("Ts", Ts);

                    if (!string.IsNullOrEmpty(dr["prBatch"].ToString()))
                    {
                        dto.Batch = dr["prBatch"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dr["prDueDate"].ToString()))
                    {
                        dto.DueDate = (DateTime)dr["prDueDate"];
                    }
                    if (!string.IsNullOrEmpty(dr["prDueDays"].ToString()))
                    {
                        dto.DueDays = (int)dr["prDueDays"];
                    }
                    if (!string.IsNullOrEmpty(dr["prDueDaysRate"].ToString()))
                    {
                        dto.DueDaysRate = (decimal)dr["prDueDaysRate"];
                    }
                    // Plan dates and the description are copied for the response.
                    dto.BeginDate = (DateTime)dr["begindate"];
                    dto.EndDate = (DateTime)dr["enddate"];
                    dto.PromotionDesc = dr["promotiondetails"].ToString();

                    // quantityMeetOfClient sums the quantities of all request lines this promotion
                    // row accepts.
                    decimal quantityMeetOfClient = decimal.Zero;
                    for (int i = 0; i < details.Count; i++)
                    {
                        QueryPromotionDetailParameterDTO detail = details[i];
                        // Both spans are null when either date is missing, which makes the ratio
                        // test below fail.
                        TimeSpan? clientDif = detail.DueDate - detail.ProductionDate;
                        TimeSpan? promotionProductionDateAtBeginDif = detail.DueDate - Voucherdate;
                        // A promotion with a batch applies only to batch-managed goods, and goods
                        // without shelf-life control skip promotions that carry any due term.
                        if (detail.Inventory.IsBatch || string.IsNullOrWhiteSpace(dto.Batch))
                        {
                            //商品未启用保质期时，跳过定义了效期条件的促销
                            if (!detail.Inventory.IsQualityPeriod && (dto.DueDate != null ||
                                      dto.DueDays != null ||
                                      dto.DueDaysRate != null))
                            {
                                continue;
                            }
                            // The row's idInventory and idunit come from the temp table, so class
                            // and brand matches still compare against the requested line.
                            if (dr["idInventory"].ToString() == detail.IdInventory.ToString() &&
                                    dr["idunit"].ToString() == detail.Idunit.ToString())
                            {
                                bool isMatch;
                                //明细 无批号 无效期
                                if (string.IsNullOrEmpty(detail.Batch) && detail.DueDate == null)
                                {
                                    // A line with no batch and no due date, or a promotion with no
                                    // batch or due terms, matches outright; after that an equal
                                    // batch, a later or equal promotion due date, enough DueDays
                                    // or the ratio test can match. A null promotion DueDate
                                    // becomes DateTime.MinValue and a null DueDays compares false,
                                    // so those branches fail.
                                    isMatch = true;
                                }
                                //单据 无批号 无效期条件
                                else if (string.IsNullOrEmpty(dto.Batch) && dto.DueDate == null && dto.DueDays == null && dto.DueDaysRate == null)
                                {
                                    isMatch = true;
                                }
                                //明细 有批号 - 单据批号相同
                                else if (!string.IsNullOrEmpty(detail.Batch) && dto.Batch == detail.Batch)
                                {
                                    isMatch = true;
                                }
                                //单据有效期晚于明细有效期
                                else if (detail.DueDate != null && dto.DueDate.GetValueOrDefault() >= detail.DueDate)
                                {
                                    isMatch = true;
                                }
                                //有效期天数不少于单据日期到明细有效期的天数
                                else if (detail.DueDate != null && dto.DueDays >= (detail.DueDate.Value - Voucherdate).Days)
                                {
                                    isMatch = true;
                                }
                                //比例数*生产日期到明细有效期天数 不少于 单据日期到明细有效期的天数
                                else
                                {
                                    // Ratio: shelf life 100 days, 30 days left and rate 0.3 give
                                    // Ceiling(30) = 30, which reaches 30 and matches; a rate of 0
                                    // or null never matches.
                                    isMatch = clientDif != null && promotionProductionDateAtBeginDif != null &&
                                        dto.DueDaysRate > 0 && Math.Ceiling((decimal)dto.DueDaysRate * (decimal)clientDif.Value.Days) >= (decimal)promotionProductionDateAtBeginDif.Value.Days;
                                }

                                if (isMatch)
                                {
                                    // Two matching lines of 3 and 4 contribute 7 toward the
                                    // threshold.
                                    quantityMeetOfClient += detail.Quantity;
                                    dto.QueryParameterList.Add(detail);
                                }
                            }
                        }
                    }
                    // Promotions without a meet condition are accepted even when no line matched;
                    // their matched lines leave the pool.
                    if (dr["IsMeetCondition"].ToString() =="0")
                    {
                        //清除已满足dto的detail
                        foreach (var item in dto.QueryParameterList)
                        {
                            details.Remove(item);
                        }
                        returnObj.Add(key, dto);
                    }
                    else if (quantityMeetOfClient >= decimal.Parse(dr["quantitymeet"].ToString()))
                    {
                        // Reaching here means the summed quantity met the row's threshold; a row
                        // that misses it is dropped and its lines stay available to later rows.
                        decimal accumulatedDiscount = decimal.Zero;
                        #region 商品赠送时按满足倍数累计

                        if (dr["cashbackway"].ToString().Equals("2113", StringComparison.OrdinalIgnoreCase))
                        {                               
                            // Way 2113 multiplies the value by the whole number of times the
                            // threshold fits: a sum of 7 against threshold 3 is 2 times, so value
                            // 5 becomes 10. Other ways keep the single value.
                            int timesMet = (int)System.Math.Floor(quantityMeetOfClient / decimal.Parse(dr["quantitymeet"].ToString()));
                            if (timesMet > 0)
                            {
                                accumulatedDiscount = dto.DiscountValue.GetValueOrDefault() * timesMet;
                            }
                            dto.DiscountValue = accumulatedDiscount;
                        }
                        #endregion
                        //清除已满足dto的detail
                        foreach (var item in dto.QueryParameterList)
                        {
                            details.Remove(item);
                        }
                        returnObj.Add(key, dto);
                    }
                }                
            }

            // Price-strategy callers drop promotions with batch or shelf-life terms, keeping only
            // unconditioned ones.
            if (IsPriceStrategy)
            {
                Dictionary<string, SaleSingleCashBackReturnDTO> temp = new Dictionary<string, SaleSingleCashBackReturnDTO>();
                foreach (var item in returnObj)
                {
                    if (!IsPrBatchCashBackPromotion(item.Value))
                    {
                        temp.Add(item.Key, item.Value);
                    }
                }
                returnObj = temp;
            }

            return returnObj;
        }

        /// <summary>
        /// Reads the id, IsBatch and IsQualityPeriod columns, so selectedFields must include all
        /// three; a flag is true only when the column text is "1". An empty filter selects every
        /// row.
        /// </summary>
        private List<InventoryDTO> GetInventoryDTOList(string selectedFields, string wheresql)
        {
            List<InventoryDTO> returnList = new List<InventoryDTO>();
            if (string.IsNullOrEmpty(wheresql))
            {
                wheresql = "1=1";
            }
            string sql = "select " + selectedFields + " from AA_InventoryEntity where " + wheresql;
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql.ToString());
            var inventoryService = ServiceFactory.getService<IInventoryService>();
            foreach (DataRow dr in dt.Rows)
            {
                InventoryDTO dto = new InventoryDTO();
                dto.ID = dr["id"];
                dto.IsBatch = dr["IsBatch"].ToString() == "1" ? true : false;
                dto.IsQualityPeriod = dr["IsQualityPeriod"].ToString() == "1" ? true : false;
                returnList.Add(dto);
            }
            return returnList;
        }

        /// <summary>
        /// The pr-prefixed columns are the promotion detail's terms and the plain ones the request
        /// line's. A row passes when the promotion has no terms, the line has no batch or due date,
        /// or any single term holds; comparisons with NULL are not true, so a missing value falls
        /// to the other branches.
        /// </summary>
        private string GetSaleSingleCashBackListSql()
        {
            return @" and (
						    (ISNULL(prBatch,'')='' AND prDueDate IS NULL AND prDueDays IS NULL AND prDueDaysRate IS NULL)
                            or (ISNULL(Batch,'')='' AND DueDate IS NULL)
                            or (Batch = prBatch) 
							or (prDueDate >= DueDate) 
							or (prDueDays >= DATEDIFF(day, VoucherDate, DueDate))
							or (CEILING(prDueDaysRate * DATEDIFF(day, ProductionDate, DueDate))>=DATEDIFF(day, VoucherDate, DueDate))								  
						 ) ";
        }

        /// <summary>
        /// 全减赠
        /// </summary>
        /// <param name="Voucherdate"></param>
        /// <param name="idCustomer"></param>
        /// <param name="idInventory"></param>
        /// <param name="idUnit"></param>
        /// <param name="Quantity"></param>
        /// <returns></returns>
        public SaleSingleFullGiftReturnDTO GetSaleSingleFullGiftInfo(DateTime Voucherdate, string idCustomer, string idInventory, string idUnit, decimal? Quantity)
        {
            SaleSingleFullGiftReturnDTO dto = new SaleSingleFullGiftReturnDTO();

            // Without a customer an empty result is returned.
            if (idCustomer == null)
            {
                return dto;
            }
            idCustomer = EscapeSqlValue(idCustomer);
            idInventory = EscapeSqlValue(idInventory);
            idUnit = EscapeSqlValue(idUnit);

            // Active 51115 vouchers for the customer; the customer match is an IN subquery, so
            // several matching customer rows do not multiply the result. Each detail row is joined
            // to its gift rows, giving one row per detail and gift.
            string sql = string.Format(@"select SalesPromotion_b.idinventory,
                        SalesPromotion_b.quantitymeet,
                        SalesPromotion_b.idunit,
                                                 
                        SalesPromotion.ts, 
                        SalesPromotion.id,
                        SalesPromotion.code,
                        SalesPromotion.promotiontype,

                        SalesPromotion_b.promotiondesc,
                        SalesPromotion_b.giftitem,

                        SalesPromotion_Mult.idinventory as idgift,
                        SalesPromotion_Mult.retailprice,
                        SalesPromotion_Mult.idunit as idgiftunit,

                        SalesPromotion.ismemberintegral,
                        SalesPromotion.AboveDiscountEffect,
                        SalesPromotion.IsMultipleGift
                from PR_SalesPromotion SalesPromotion
                        -- join PR_SalesPromotion_Customer Customer
                        -- on Customer.idSalesPromotionDTO = SalesPromotion.id
                        left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                        left join PR_SalesPromotion_Mult SalesPromotion_Mult on SalesPromotion_b.id=SalesPromotion_Mult.idSalesPromotionDetailDTO
                where   SalesPromotion.promotiontype='51115'  
                        and SalesPromotion.voucherstate='189'
                        and SalesPromotion.begindate<={0} and SalesPromotion.enddate>={0}
                        and (SalesPromotion.id in (
					                        select idSalesPromotionDTO 
                                            from PR_SalesPromotion_Customer Customer
					                        where Customer.idCustomer = '{1}'
                                                  or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{1}') )
                                                  or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{1}') )
                                                  or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{1}') )
                                                  or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{1}')))
                        and (SalesPromotion_b.idinventory='{2}' and SalesPromotion_b.idunit='{3}'", TPDateTime.ToSQL(Voucherdate), idCustomer, idInventory, idUnit);

            sql += string.Format(@" or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id='{0}' and idUnitBySale = '{1}'))", idInventory, idUnit);
            // The closing parenthesis here ends the goods condition opened in the formatted text
            // above.
            sql += string.Format(@" or SalesPromotion_b.corpbrand =( select productInfo from AA_Inventory where id='{0}' and idUnitBySale = '{1}'))", idInventory, idUnit);

            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                // Idinventory is taken from the first result row.
                dto.Idinventory = dt.Rows[0]["idinventory"];

                Dictionary<string, object> dicID = new Dictionary<string, object>();
                DetailDTO detailDto = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // One DetailDTO per promotion ID, filled from the first row seen for it; the
                    // other rows only contribute gifts.
                    if (!dicID.Keys.Contains(dt.Rows[i]["id"].ToString()))
                    {
                        detailDto = new DetailDTO();
                        dicID.Add(dt.Rows[i]["id"].ToString(), null);
                        detailDto.ID = dt.Rows[i]["id"];
                        detailDto.Code = dt.Rows[i]["code"].ToString();
                        if (enumService != null)
                        {
                            detailDto.PromotionType = enumService.getEnumItem(dt.Rows[i]["promotiontype"].ToString());
                        }
                        detailDto.PromotionDesc = dt.Rows[i]["promotiondesc"] == null ? null : dt.Rows[i]["promotiondesc"].ToString();
                        detailDto.GiftItem = decimal.Parse(dt.Rows[i]["giftitem"].ToString());
                        detailDto.QuantityMeet = decimal.Parse(dt.Rows[i]["quantitymeet"].ToString());
                        detailDto.IdUnit = dt.Rows[i]["idunit"];
                        //状态"是否会员积分"
                        detailDto.SetDynamicFieldValue("ismemberintegral", dt.Rows[i]["ismemberintegral"]);
                        //高于折扣生效
                        detailDto.SetDynamicFieldValue("AboveDiscountEffect", dt.Rows[i]["AboveDiscountEffect"]);
                        //多品赠货
                        detailDto.SetDynamicFieldValue("IsMultipleGift", dt.Rows[i]["IsMultipleGift"]);
                        string Ts = StringHelper.Byte2String(dt.Rows[i]["ts"] as byte[]);
                        detailDto.SetDynamicFieldValue("Ts", Ts);

                        // All rows of the promotion are gathered, so its Gifts list holds the gift
                        // rows of every detail row of that promotion.
                        DataRow[] rows = dt.Select(string.Format(" id ='{0}'", dt.Rows[i]["id"]));
                        Ufida.T.PR.DTO.GiftsDTO giftsDTO = null;
                        if (rows != null && rows.Length > 0)
                        {
                            foreach (DataRow row in rows)
                            {
                                giftsDTO = new Ufida.T.PR.DTO.GiftsDTO { Idinventory = row["idgift"], IdUnit = row["idgiftunit"] };
                                giftsDTO.IdUnit = row["idgiftunit"];
                                // An empty retail price text, including a DBNull, gives a null
                                // RetailPrice.
                                if (string.IsNullOrEmpty(row["retailprice"].ToString()))
                                    giftsDTO.RetailPrice = null;
                                else
                                    giftsDTO.RetailPrice = decimal.Parse(row["retailprice"].ToString());
                                detailDto.Gifts.Add(giftsDTO);
                            }
                        }
                        dto.Details.Add(detailDto);
                    }
                }
            }

            return dto;
        }

        /// <summary>
        /// 是否存在单品赠货或销售满送促销单
        /// </summary>
        /// <returns></returns>
        public bool GetWhetherEnableSaleSingleFullGift()
        {
           // True when any promotion of type 2104 or 2103 exists, whatever its state.
           string sql = "select 1 from PR_SalesPromotion where promotiontype= 2104 or promotiontype= 2103";

           DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
           if (dt != null && dt.Rows.Count > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 是否存在单品赠货 单据满送 单据满送单品赠货
        /// </summary>
        /// <returns></returns>
        public bool IsExistSalesPromotion()
        {
            // Unlike the check above, only vouchers in state 189 count, and type 51115 is
            // included.
            string sql = string.Format("select 1 from PR_SalesPromotion where voucherstate=189 and  promotiontype in ('{0}','{1}','{2}') ",
                "2104", "2103", "51115");

            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gift-promotion lookup that matches each detail row against each request line in code and
        /// scales the gift quantity by the number of threshold multiples; only solutions that end
        /// up with gifts are returned.
        /// </summary>
        private SaleFullGiftReturnDTO GetSaleSingleFullGiftInfoOld(QueryPromotionParameterDTO parameterDTO, string solutionId)
        {
            SaleFullGiftReturnDTO dto = new SaleFullGiftReturnDTO();
            SaleFullGiftReturnDTO viewDto = new SaleFullGiftReturnDTO();

            // Early exits return the empty dto; the normal path returns viewDto.
            if ((null == parameterDTO.Idcustomer) || (null == parameterDTO.VoucherDate))
            {
                return dto;
            }

            if (parameterDTO.Details.Count == 0)
            {
                return dto;
            }

            string strSQL = string.Empty;
            // Without a solution ID the single-gift query for the customer and goods runs; with
            // one, that promotion's rows are read directly.
            if (string.IsNullOrEmpty(solutionId))//单品赠货，销售满送
            {
                strSQL = GetSingleHeadAndInventoryInfoSQL(parameterDTO);
            }
            else
            {
                strSQL = GetSalePromotionHeadAndInventoryInfoSQL(solutionId);
            }
            DataTable detailTable = DBSessionFactory.getDBSession().findDataTable(strSQL);
            if (detailTable != null && detailTable.Rows.Count > 0)
            {
                //批量Gifts赠品部分sql需要id集合
                Dictionary<string, object> dicID = new Dictionary<string, object>();

                SolutionDTO promotionDTO;

                for (int i = 0; i < detailTable.Rows.Count; i++)
                {

                    dicID.Add(detailTable.Rows[i]["detailID"].ToString(), null);
                    string idInventory= detailTable.Rows[i]["idinventory"]==null ? string.Empty : detailTable.Rows[i]["idinventory"].ToString();
                    string idUnit= detailTable.Rows[i]["idunit"] == null ? string.Empty : detailTable.Rows[i]["idunit"].ToString();
                    string idInventoryClass= detailTable.Rows[i]["IdInventoryClass"] == null ? string.Empty : detailTable.Rows[i]["IdInventoryClass"].ToString();
                    string idCorpBrand= detailTable.Rows[i]["Corpbrand"] == null ? string.Empty : detailTable.Rows[i]["Corpbrand"].ToString();
                    decimal quantityMeet = decimal.Parse(detailTable.Rows[i]["QuantityMeet"].ToString());
                    foreach (QueryPromotionDetailParameterDTO item in parameterDTO.Details)
                    {
                        bool isMatch = false;
                        // A row with goods and unit needs equal goods, a quantity at least the
                        // threshold and an equal unit; otherwise the line is compared through its
                        // goods record by class or brand.
                        if(!string.IsNullOrEmpty(idInventory) && !string.IsNullOrEmpty(idUnit))
                        {
                            if(item.IdInventory.ToString() == idInventory)
                            {
                                if (item.Quantity < quantityMeet) 
                                {
                                    continue;
                                }
                                if(item.Idunit.ToString() == idUnit)
                                {
                                    isMatch = true; 
                                }
                            }
                        }
                        else
                        {
                            // This goods lookup runs once per request line for every class or
                            // brand row.
                            InventoryDTO inventoryDTO = ServiceFactory.getService<IInventoryService>().FindById(item.IdInventory);
                            if(!string.IsNullOrEmpty(idInventoryClass))
                            {
                                if(inventoryDTO.IdinventoryClass!=null)
                                {
                                    if (item.Quantity < quantityMeet) 
                                    {
                                        continue;
                                    }

                                    string sql =  "select inId from AA_InventoryClass where id="+ inventoryDTO.IdinventoryClass.ToString();
                                    string idFrom = GetIdFromGivenSqlStr(sql);
                                    // The class path inId is split on SplitChar; class 5 matches
                                    // the path "1_5_12" because "5" is one of its segments.
                                    if(!string.IsNullOrEmpty(idFrom) && idFrom.Split(new string[]{SplitChar},StringSplitOptions.None).Contains(idInventoryClass))
                                    {
                                        isMatch = true;
                                    }
                                }
                            }
                            else if(!string.IsNullOrEmpty(idCorpBrand))
                            {
                                // Brand rows need the goods' brand ID to equal the row's brand and
                                // the quantity to reach the threshold.
                                if(inventoryDTO.ProductInfo !=null && inventoryDTO.ProductInfo.Id == idCorpBrand && item.Quantity >= quantityMeet)
                                {
                                    isMatch = true;
                                }
                            }
                        }


                        if (isMatch) 
                        {
                            if (!string.IsNullOrEmpty(solutionId))
                            {
                                promotionDTO = GetSolutionDTO(detailTable.Rows[i], true);
                            }
                            else
                            {
                                promotionDTO = GetSolutionDTO(detailTable.Rows[i], false);
                            }
                            // Object, meet-condition and truss-condition IDs are set to fixed
                            // values rather than read from the row.
                            promotionDTO.IdPromotionObject = "1625"; 
                            promotionDTO.IdMeetCondition = "1628"; 
                            promotionDTO.IdTrussCondition= "2111";
                            promotionDTO.PromotionDesc = detailTable.Rows[i]["promotiondesc"] == null ? null : detailTable.Rows[i]["promotiondesc"].ToString();
                            decimal multipleCount =decimal.One;
                            // Multiple gifts scale by quantity divided by threshold, cut to a
                            // whole number through its text: 17 / 5 = 3.4 becomes 3, so
                            // GiftQuantity is three times the row's gift item. Without multiple
                            // gifts the factor is 1.
                            if(promotionDTO.IsMultipleGift)
                            {
                                multipleCount = item.Quantity/quantityMeet;
                            }
                            //倍数取整
                            if(multipleCount.ToString().Contains('.'))
                            {

                                multipleCount = decimal.Parse(multipleCount.ToString().Split('.')[0]);
                            }
                            // QuantityMeet is overwritten with the line quantity rather than the
                            // row threshold.
                            promotionDTO.QuantityMeet = item.Quantity;
                            promotionDTO.GiftQuantity = decimal.Parse(detailTable.Rows[i]["GiftQuantity"].ToString()) * multipleCount;

                            InventoryInfoDTO inventoryDTO = new InventoryInfoDTO();//目的是为了返回属于某促销的全部商品
                            inventoryDTO.ID = detailTable.Rows[i]["detailID"];
                            inventoryDTO.IdInventory = item.IdInventory;
                            inventoryDTO.IdUnit = item.Idunit;
                            inventoryDTO.QuantityMeet = item.Quantity;
                            inventoryDTO.GiftQuantity = decimal.Parse(detailTable.Rows[i]["GiftQuantity"].ToString()) * multipleCount;
                            inventoryDTO.IdInventoryClass = detailTable.Rows[i]["IdInventoryClass"];
                            inventoryDTO.Corpbrand = detailTable.Rows[i]["Corpbrand"];
                            promotionDTO.InventoryGroup.Add(inventoryDTO);

                            dto.Details.Add(promotionDTO);
                        }                        
                    }
                }

                // Gift rows are fetched for all detail IDs at once and attached by detail ID.
                string giftSQL = GetGiftSQLForSingle(dicID);
                DataTable dtGift = DBSessionFactory.getDBSession().findDataTable(giftSQL);
                SetGiftsForSingle(dto, dtGift);
            }


            // Solutions without gifts are left out of the returned result.
            foreach (SolutionDTO promotion in dto.Details)
            {
                if (promotion.Gifts.Count > 0)
                {
                    viewDto.Details.Add(promotion);
                }
            }
            return viewDto;
        }


        /// <summary>
        /// 点击折方案上的“解决方案” 过来执行
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        private SaleFullGiftReturnDTO GetSaleSingleFullGiftInfo(QueryPromotionParameterDTO parameterDTO, string solutionId)
        {
            SaleFullGiftReturnDTO dto = new SaleFullGiftReturnDTO();
            SaleFullGiftReturnDTO viewDto = new SaleFullGiftReturnDTO();

            // A missing customer or voucher date, or no request lines, returns an empty result.
            if ((null == parameterDTO.Idcustomer) || (null == parameterDTO.VoucherDate))
            {
                return dto;
            }

            if (parameterDTO.Details.Count == 0)
            {
                return dto;
            }

            string strSQL = string.Empty;
            // The query picks promotions for the customer and any requested goods; it does not
            // compare thresholds with quantities.
            if (string.IsNullOrEmpty(solutionId))//单品赠货，销售满送
            {
                strSQL = GetSingleHeadAndInventoryInfoSQL(parameterDTO);
            }
            else
            {
                strSQL = GetSalePromotionHeadAndInventoryInfoSQL(solutionId);
            }
            DataTable detailTable = DBSessionFactory.getDBSession().findDataTable(strSQL);
            if (detailTable != null && detailTable.Rows.Count > 0)
            {
                //批量Gifts赠品部分sql需要id集合
                Dictionary<string, object> dicID = new Dictionary<string, object>();

                SolutionDTO promotionDTO;

                for (int i = 0; i < detailTable.Rows.Count; i++)
                {
                    // Every detail row becomes its own SolutionDTO with its own threshold and gift
                    // quantity; deciding which apply to the cart is left to Filter.Filt.
                    dicID.Add(detailTable.Rows[i]["detailID"].ToString(), null);
                    
                    promotionDTO = GetSolutionDTO(detailTable.Rows[i], false);
                    promotionDTO.QuantityMeet = decimal.Parse(detailTable.Rows[i]["QuantityMeet"].ToString());
                    promotionDTO.GiftQuantity = decimal.Parse(detailTable.Rows[i]["GiftQuantity"].ToString());
                    promotionDTO.IdMeetCondition = "1628";
                    // The meet and truss condition IDs are fixed here, the truss value differing
                    // from the one GetSaleSingleFullGiftInfoOld sets.
                    promotionDTO.IdTrussCondition = "2110";
                    promotionDTO.PromotionDesc = detailTable.Rows[i]["promotiondesc"] == null ? null : detailTable.Rows[i]["promotiondesc"].ToString();

                    InventoryInfoDTO inventoryDTO = new InventoryInfoDTO();//目的是为了返回属于某促销的全部商品
                    inventoryDTO.ID = detailTable.Rows[i]["detailID"];
                    inventoryDTO.IdInventory = detailTable.Rows[i]["idinventory"];
                    inventoryDTO.IdUnit = detailTable.Rows[i]["idunit"];
                    inventoryDTO.QuantityMeet = decimal.Parse(detailTable.Rows[i]["QuantityMeet"].ToString());
                    inventoryDTO.GiftQuantity = decimal.Parse(detailTable.Rows[i]["GiftQuantity"].ToString());
                    inventoryDTO.IdInventoryClass = detailTable.Rows[i]["IdInventoryClass"];
                    inventoryDTO.Corpbrand = detailTable.Rows[i]["Corpbrand"];
                    inventoryDTO.Batch = detailTable.Rows[i]["Batch"] == null ? null : detailTable.Rows[i]["Batch"].ToString();
                    // A DBNull cell renders as empty text, so missing shelf-life columns become
                    // null; present ones are cast to their types.
                    inventoryDTO.DueDate = string.IsNullOrEmpty(detailTable.Rows[i]["DueDate"]?.ToString()) ? null : (DateTime?)detailTable.Rows[i]["DueDate"];
                    inventoryDTO.DueDays= string.IsNullOrEmpty(detailTable.Rows[i]["DueDays"]?.ToString()) ? null : (int?)detailTable.Rows[i]["DueDays"];
                    inventoryDTO.DueDaysRate= string.IsNullOrEmpty(detailTable.Rows[i]["DueDaysRate"]?.ToString()) ? null : (decimal?)detailTable.Rows[i]["DueDaysRate"];
                    promotionDTO.InventoryGroup.Add(inventoryDTO);

                    dto.Details.Add(promotionDTO);
                }

                // Gifts are attached through each solution's single InventoryGroup entry, whose ID
                // is the detail ID.
                string giftSQL = GetGiftSQLForSingle(dicID);
                DataTable dtGift = DBSessionFactory.getDBSession().findDataTable(giftSQL);
                SetGiftsForSingle(dto, dtGift);

                // Only solutions that received at least one gift are returned.
                foreach (SolutionDTO promotion in dto.Details)
                {
                    if (promotion.Gifts.Count > 0)
                    {
                        viewDto.Details.Add(promotion);
                    }
                }
            }
            return viewDto;
        }

        /// <summary>
        /// 订单录入-全减赠
        /// 合并单品赠货和全减赠的促销方案，过滤出可用方案
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <returns></returns>
        public SaleFullGiftReturnDTO GetSaleFullGiftInfo(QueryPromotionParameterDTO parameterDTO)
        {
            //翻译字段方便后续使用
            QueryPromotionParameterDTO newParameterDTO= AddRequestDetailInIds(parameterDTO);
            //单品赠货
            SaleFullGiftReturnDTO singleFullGiftDTO = GetSaleSingleFullGiftInfo(newParameterDTO, string.Empty);

            //全减赠
            SaleFullGiftReturnDTO fullGiftDTO = GetFullGiftInfo(newParameterDTO, null);

            // Request lines were enriched with class, brand and class path; single-gift and
            // GetFullGiftInfo solutions are merged and Filter.Filt keeps those the request
            // qualifies for.
            Filter filter = new Filter();
            SaleFullGiftReturnDTO result = filter.Filt(newParameterDTO, Merge(singleFullGiftDTO, fullGiftDTO));

            return result;
        }

        /// <summary>
        /// 补充请求明细的商品分类、品牌及分类路径
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <returns></returns>
        public QueryPromotionParameterDTO AddRequestDetailInIds(QueryPromotionParameterDTO parameterDTO)
        {
            StringBuilder idBuilder = new StringBuilder();
            // IDs of all lines with goods are collected, quoted and escaped, for a single lookup.
            foreach (QueryPromotionDetailParameterDTO detail in parameterDTO.Details)
            {
                if (detail.IdInventory != null)
                {
                    idBuilder.Append("'" + EscapeSqlValue(detail.IdInventory.ToString()) + "'");
                    idBuilder.Append(",");
                }
            }

            StringBuilder sqlBuilder = new StringBuilder();
            // A missing brand comes back as 0 and a missing class path as an empty string.
            sqlBuilder.Append("select Inventory.id,Inventory.idinventoryclass,isnull(Inventory.productInfo,0) as productInfo,isnull(InventoryClass.inId,'') as inId");
            sqlBuilder.Append(" from AA_Inventory Inventory");
            sqlBuilder.Append(" left join AA_InventoryClass InventoryClass on InventoryClass.id=Inventory.idinventoryclass ");
            sqlBuilder.Append(" where Inventory.id in(" + idBuilder.ToString().TrimEnd(',') + ")");
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sqlBuilder.ToString());

            Dictionary<string, string> inventoryClassDic = new Dictionary<string, string>();
            Dictionary<string, string> inIdDic = new Dictionary<string, string>();
            Dictionary<string, string> corpbrandDic = new Dictionary<string, string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string idInventory = dt.Rows[i]["id"].ToString();
                string idInventoryClass = dt.Rows[i]["idinventoryclass"].ToString();
                string productInfo = dt.Rows[i]["productInfo"].ToString();
                string inId = dt.Rows[i]["inId"].ToString();
                // A class or brand of "0" is treated as absent and not recorded.
                if (idInventoryClass != "0")
                {
                    inventoryClassDic[idInventory] = idInventoryClass;
                }
                if (productInfo != "0")
                {
                    corpbrandDic[idInventory] = productInfo;
                }
                if (!string.IsNullOrEmpty(inId))
                {
                    inIdDic[idInventory] = inId;
                }
            }

            // Only lines with both goods and unit are enriched; the same parameter object is
            // changed and returned.
            foreach (QueryPromotionDetailParameterDTO detail in parameterDTO.Details)
            {
                if (detail.IdInventory != null && detail.Idunit != null)
                {
                    string idInventory = detail.IdInventory.ToString();
                    if (inventoryClassDic.ContainsKey(idInventory))
                    {
                        detail.IdInventoryClass = inventoryClassDic[idInventory].ToString();
                    }
                    if (corpbrandDic.ContainsKey(idInventory))
                    {
                        detail.Corpbrand = corpbrandDic[idInventory].ToString();
                    }
                    if (inIdDic.ContainsKey(idInventory))
                    {
                        detail.InId = inIdDic[idInventory].ToString();
                    }
                }
            }
            return parameterDTO;
        }

        /// <summary>
        /// 销售订单购物车或POS调用，取得满足条件的单品赠货方案供选择。
        /// </summary>
        /// <param name="requestDto"></param>
        /// <returns></returns>
        public PromotionResponseInfo GetSaleFullGiftInfos(PromotionRequestInfo requestDto)
        {
            // Cart and POS entry point for single-gift solutions only; the full-gift side is
            // passed as null, which Merge skips.
            QueryPromotionParameterDTO parameterDTO = this.ConvertToQueryPromotionParameterDTO(requestDto);

            //翻译字段方便后续使用
            QueryPromotionParameterDTO newParameterDTO = AddRequestDetailInIds(parameterDTO);

            //单品赠货
            SaleFullGiftReturnDTO singleFullGiftDTO = GetSaleSingleFullGiftInfo(newParameterDTO, string.Empty);
            SaleFullGiftReturnDTO fullGiftDTO = null;

            SaleFullGiftReturnDTO result = new Filter().Filt(newParameterDTO, Merge(singleFullGiftDTO, fullGiftDTO));

            //转换DTO并返回
            return this.ConvertToPromotionResponseDTO(result);

        }


        public PromotionResponseInfo GetSaleCashBackInfos(PromotionRequestInfo requestDto)
        {
            // Cash-back entry point: the converted request carries batch and date data, and the
            // list lookup removes matched lines from newParameterDTO.Details while it assigns
            // them.
            QueryPromotionParameterDTO parameterDTO = this.ConvertToQueryPromotionParameterDTO(requestDto);
            //翻译字段方便后续使用
            QueryPromotionParameterDTO newParameterDTO = AddRequestDetailInIds(parameterDTO);
            var result = GetSaleSingleCashBackList(newParameterDTO);

            //转换DTO并返回
            return this.ConvertToPromotionResponseDTOForCashBack(result);
        }

        public QueryPromotionParameterDTO ConvertToQueryPromotionParameterDTO(PromotionRequestInfo requestDto)
        {
            // Header fields and each line's goods, unit, amounts, batch data and InventoryKey are
            // copied; InventoryKey becomes DetailKey and comes back in RequestInventoryKeyList so
            // the caller can map results to its lines.
            QueryPromotionParameterDTO  parameterDTO = new QueryPromotionParameterDTO();
            
                parameterDTO.Idcustomer = requestDto.Idcustomer;

                parameterDTO.VoucherDate = requestDto.VoucherDate;
                List<QueryPromotionDetailParameterDTO> detailList = new List<QueryPromotionDetailParameterDTO>();
                QueryPromotionDetailParameterDTO detailDto;
                // Request lines become query lines in the same order.
                foreach (PromotionRequestDetailInfo detailInfo in requestDto.PromotionRequestDetailList)
                {
                    detailDto = new QueryPromotionDetailParameterDTO();
                    detailDto.IdInventory = detailInfo.IdInventory;
                    detailDto.Idunit = detailInfo.Idunit;
                    detailDto.Quantity = detailInfo.Quantity;
                    detailDto.Amount = detailInfo.Amount;
                    detailDto.DiscountRate = detailInfo.DiscountRate;
                    //商品批次信息
                    detailDto.Batch = detailInfo.Batch;
                    detailDto.DueDate = detailInfo.DueDate;
                    detailDto.ProductionDate = detailInfo.ProductionDate;
                    detailDto.DetailKey = detailInfo.InventoryKey;

                    detailList.Add(detailDto);
                }
                parameterDTO.Details = detailList;
            

            return parameterDTO;
        }


        public PromotionResponseInfo ConvertToPromotionResponseDTO(SaleFullGiftReturnDTO dto)
        {
            PromotionResponseInfo responseInfo = new PromotionResponseInfo();

            List<Sale.SolutionDTO> solutions = new List<Sale.SolutionDTO>();
            foreach (SolutionDTO solution in dto.Details)
            {
                Sale.SolutionDTO dtosig = new Sale.SolutionDTO();

                //促销商品信息
                List<Sale.InventoryInfoDTO> infodTOs = new List<Sale.InventoryInfoDTO>();
                foreach (InventoryInfoDTO detailDTO in solution.InventoryGroup)
                {
                    Sale.InventoryInfoDTO newdto = new Sale.InventoryInfoDTO();
                    newdto.IdInventory = detailDTO.IdInventory;
                    newdto.IdInventoryClass = detailDTO.IdInventoryClass;
                    newdto.IdUnit = detailDTO.IdUnit;
                    // Numbers are turned into trimmed text by ConvertDecmailToString and dates
                    // into yyyy-MM-dd text.
                    newdto.GiftQuantity = ConvertDecmailToString(detailDTO.GiftQuantity);
                    newdto.QuantityMeet = ConvertDecmailToString(solution.SaleQuantity);//到达数量在购物车打包后聚合成一行可能丢失，所以调用SaleQuantity
                    newdto.Batch = detailDTO.Batch;
                    newdto.DueDate = detailDTO.DueDate?.ToString("yyyy-MM-dd");
                    newdto.DueDays = detailDTO.DueDays?.ToString();
                    newdto.DueDaysRate = detailDTO.DueDaysRate?.ToString();
                    infodTOs.Add(newdto);
                }
                dtosig.InventoryGroup = infodTOs;

                //赠品信息
                List<Sale.GiftsDTO> giftsDTOs = new List<Sale.GiftsDTO>();
                foreach (GiftsDTO giftDto in solution.Gifts)
                {
                    Sale.GiftsDTO newDto = new Sale.GiftsDTO();
                    newDto.IdInventory = giftDto.IdInventory;
                    newDto.IdUnit = giftDto.IdUnit;
                    newDto.RetailPrice = ConvertDecmailToString(giftDto.RetailPrice);
                    newDto.IsBatch = giftDto.IsBatch;
                    newDto.UserFreeItem = giftDto.UserFreeItem;
                    newDto.Batch = giftDto.Batch;
                    newDto.DueDate = giftDto.DueDate?.ToString("yyyy-MM-dd");
                    newDto.DueDays = giftDto.DueDays?.ToString();
                    newDto.DueDaysRate = giftDto.DueDaysRate?.ToString();
                    giftsDTOs.Add(newDto);
                }
                dtosig.Gifts = giftsDTOs;

                dtosig.ID = solution.ID;
                dtosig.Code = solution.Code;
                dtosig.IdPromotionType = solution.IdPromotionType;
                dtosig.PromotionTypeName = solution.PromotionTypeName;
                dtosig.IdPromotionObject = solution.IdPromotionObject;
                dtosig.IdMeetCondition = solution.IdMeetCondition;
                dtosig.IdTrussCondition = solution.IdTrussCondition;
                dtosig.GiftQuantity = ConvertDecmailToString(solution.GiftQuantity);
                dtosig.AmountMeet = ConvertDecmailToString(solution.AmountMeet);
                dtosig.QuantityMeet = ConvertDecmailToString(solution.SaleQuantity);
                dtosig.PromotionDesc = solution.PromotionDesc;
                dtosig.IsMemberIntegral = solution.IsMemberIntegral;
                dtosig.IsMultipleGift = solution.IsMultipleGift;   
                dtosig.AboveDiscountEffect = ConvertDecmailToString(solution.AboveDiscountEffect);
                dtosig.BeginDate = solution.BeginDate.ToString("yyyy-MM-dd");
                dtosig.EndDate = solution.EndDate.ToString("yyyy-MM-dd");
                // QueryDetailKeys carry the caller's line keys back in the response.
                dtosig.RequestInventoryKeyList = solution.QueryDetailKeys;
                solutions.Add(dtosig);
            }

            responseInfo.Details = solutions;
            return responseInfo;
        }
        
        /// <summary>
        ///  Dto转换
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public PromotionResponseInfo ConvertToPromotionResponseDTOForCashBack( Dictionary<string, SaleSingleCashBackReturnDTO> dtos)
        {
            PromotionResponseInfo responseInfo = new PromotionResponseInfo();

            List<Sale.SolutionDTO> solutions = new List<Sale.SolutionDTO>();
            foreach(var dto in dtos)
            {
                SaleSingleCashBackReturnDTO tempDto = dto.Value;
                // Only promotions with batch or shelf-life terms are converted; others are left
                // out of this response.
                if (this.IsPrBatchCashBackPromotion(tempDto))
                {
                    //促销商品信息
                    Sale.InventoryInfoDTO singInfo = new Sale.InventoryInfoDTO();
                    //单返利
                    Sale.SolutionDTO dtosig = new Sale.SolutionDTO();
                    
                    dtosig.ID = tempDto.ID;
                    dtosig.Code = tempDto.Code;
                    dtosig.IdPromotionType = tempDto.PromotionType.Id;
                    dtosig.PromotionTypeName = tempDto.PromotionType.Name;
                    dtosig.PromotionDesc = tempDto.PromotionDesc;
                    dtosig.BeginDate = tempDto.BeginDate.ToString("yyyy-MM-dd");
                    dtosig.EndDate = tempDto.EndDate.ToString("yyyy-MM-dd");

                    singInfo.Batch = tempDto.Batch;
                    singInfo.DueDate = tempDto.DueDate?.ToString("yyyy-MM-dd");
                    singInfo.DueDays = tempDto.DueDays?.ToString();
                    singInfo.DueDaysRate = tempDto.DueDaysRate?.ToString();

                    // The discount value lands in the rate, amount or price field by cash-back way
                    // ID; any other way leaves all three empty.
                    switch (tempDto.CashBackWay.Id) {

                        //返利方式=价格折扣%
                        case "1633": singInfo.DiscountRate = this.ConvertDecmailToString(tempDto.DiscountValue);
                            break;
                        //返利方式=金额返券
                        case "1634": singInfo.DiscountAmount = this.ConvertDecmailToString(tempDto.DiscountValue);
                            break;
                        //返利方式=商品赠送
                        case "2113": singInfo.DiscountAmount = this.ConvertDecmailToString(tempDto.DiscountValue);
                            break;
                        //返利方式=现价折扣
                        case "2114": singInfo.DiscountPrice = this.ConvertDecmailToString(tempDto.DiscountValue);
                            break;
                    }
                    dtosig.CashBackWay = tempDto.CashBackWay.Id;
                    dtosig.BasePrice = tempDto.BasePrice.Id;
                    List<string> tempList = new List<string>();
                    // Keys of the request lines this promotion took are returned so the caller
                    // knows which lines it applies to.
                    foreach (var detail in tempDto.QueryParameterList)
                    {
                        tempList.Add(detail.DetailKey);
                    }
                    dtosig.RequestInventoryKeyList = tempList;
                    var inventoryList = new List<Sale.InventoryInfoDTO>();
                    inventoryList.Add(singInfo);
                           
                        dtosig.InventoryGroup = inventoryList;

                        solutions.Add(dtosig);
                }
            }

            responseInfo.Details = solutions;
            return responseInfo;
        }

        private bool IsPrBatchCashBackPromotion(SaleSingleCashBackReturnDTO dto)
        {
            // False only when the batch is empty and all three due terms are null; any one term
            // makes it a batch promotion.
            if (string.IsNullOrEmpty(dto.Batch))
            {
                if (dto.DueDate == null && dto.DueDays == null && dto.DueDaysRate == null)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// 不联动
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SaleFullGiftReturnDTO GetCoincidentReturnDtoList(QueryPromotionParameterDTO parameterDTO, SaleFullGiftReturnDTO dto)
        {
            // Checks every request line against every solution and keeps solutions whose goods,
            // class or brand condition the line meets with enough quantity.
            SaleFullGiftReturnDTO returndDto = new SaleFullGiftReturnDTO();
            foreach (QueryPromotionDetailParameterDTO param in parameterDTO.Details)
            {
                InventoryInfoDTO invDto = new InventoryInfoDTO();
                invDto.IdInventory = param.IdInventory;
                invDto.IdUnit = param.Idunit;
                invDto.QuantityMeet = param.Quantity;
                foreach (SolutionDTO solution in dto.Details)
                {
                    bool isFilter = false;
                    // Matching follows the solution's promotion object ID; an unrecognized ID
                    // never matches.
                    switch (((object)solution.IdPromotionObject).ToString())
                    {
                        //商品
                        case "1625":
                            foreach (InventoryInfoDTO info in solution.InventoryGroup)
                            {
                                // Goods solutions need equal goods and unit and a threshold not
                                // above the line quantity.
                                if (((object)info.IdInventory).ToString() == ((object)param.IdInventory).ToString() &&
                                    ((object)info.IdUnit).ToString() == ((object)param.Idunit).ToString() &&
                                    info.QuantityMeet <= param.Quantity)
                                {
                                    invDto.GiftQuantity = solution.GiftQuantity;
                                    isFilter = true;
                                }
                            }
                            break;
                        //商品分类
                        case "1626":
                            if (!string.IsNullOrEmpty(param.InId))
                            {
                                // Class solutions match when the class ID is one segment of the
                                // line's class path split on SplitChar.
                                string[] allId = param.InId.Split(new string[] { SalesPromotionBP.SplitChar }, StringSplitOptions.None);
                                foreach (InventoryInfoDTO info in solution.InventoryGroup)
                                {
                                    if (allId.Contains(((object)info.IdInventoryClass).ToString()) && info.QuantityMeet <= param.Quantity)
                                    {
                                        invDto.IdInventoryClass = info.IdInventoryClass;
                                        invDto.GiftQuantity = solution.GiftQuantity;
                                        isFilter = true;
                                    }
                                }
                            }
                            break;
                        //商品品牌
                        case "1627":
                            // Brand solutions match on equal brand text and a threshold not above
                            // the line quantity.
                            foreach (InventoryInfoDTO info in solution.InventoryGroup)
                            {
                                if (((object)info.Corpbrand).ToString() == ((object)param.Corpbrand).ToString() && info.QuantityMeet <= param.Quantity)
                                {
                                    invDto.Corpbrand = info.Corpbrand;
                                    invDto.GiftQuantity = solution.GiftQuantity;
                                    isFilter = true;
                                }
                            }
                            break;
                    }

                    // A matching solution is changed in place: its InventoryGroup is replaced by
                    // the single line summary before it is added, so the same object may be added
                    // once per matching line.
                    if (isFilter)
                    {
                        solution.InventoryGroup.Clear();
                        solution.InventoryGroup.Add(invDto);
                        returndDto.Details.Add(solution);
                    }
                }
            }
            return returndDto;
        }

        /// <summary>
        /// 数值转字符串，去掉多余的0和小数点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string ConvertDecmailToString(object obj)
        {
            string result = string.Empty;
            decimal value = decimal.Zero;
            // Unparseable or null input becomes 0 and returns "0".
            decimal.TryParse(Convert.ToString(obj), out value);
            result = value.ToString();
            // Trailing zeros are trimmed: 12.500 gives "12.5"; for a zero integer part the leading
            // zero is put back, so 0.2500 becomes ".25" and then "0.25".
            if (result.Contains("."))
            {
                string integerPart = result.Split('.')[0];
                if (integerPart == "0")
                {
                    result = integerPart + result.Trim('0');
                }
                else
                {
                    result = result.Trim('0');
                }
            }
            // A dot left at the end is removed, so 10.000 becomes "10." and then "10".
            if (".".Equals(result.Substring(result.Length - 1, 1)))
            {
                result = result.Remove(result.Length - 1, 1);
            }
            return result;
        }

        #region 在销售订单购物车解决方案对应验证方法
        /// <summary>
        /// 根据促销方案id取得方案信息并过滤
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        public SaleFullGiftReturnDTO GetSaleFullGiftInfoBySolutionId(QueryPromotionParameterDTO parameterDTO, string solutionId)
        {
            // FindById applies the data-rights check, so a solution outside the user's rights
            // raises an error here.
            SalesPromotionDTO promotionDTO = FindById(solutionId);
            SaleFullGiftReturnDTO fullGiftReturnDTO = new SaleFullGiftReturnDTO();
            // Type code 11 goes through the single-gift path and 12 through the full-gift path;
            // any other code passes an empty result to the filter.
            if ("11" == promotionDTO.PromotionType.Code)
            {
                fullGiftReturnDTO = GetSaleSingleFullGiftInfo(parameterDTO, solutionId);
            }
            else if("12"==promotionDTO.PromotionType.Code)
            {
                fullGiftReturnDTO = GetFullGiftInfo(parameterDTO, solutionId);
            }
            Filter filter = new Filter();
            return filter.Filt(parameterDTO, fullGiftReturnDTO);
        }



        private SaleFullGiftReturnDTO Merge(SaleFullGiftReturnDTO single, SaleFullGiftReturnDTO full)
        {
            // Concatenates both lists, single solutions first; either side may be null.
            SaleFullGiftReturnDTO dto = new SaleFullGiftReturnDTO();
            if (single != null)
            {
                foreach (SolutionDTO dtos in single.Details)
                {
                    dto.Details.Add(dtos);
                }
            }
            if (full != null)
            {
                foreach (SolutionDTO dtos in full.Details)
                {
                    dto.Details.Add(dtos);
                }
            }
            return dto;
        }

        /// <summary>
        /// "促销政策--全减赠促销"
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        private SaleFullGiftReturnDTO GetFullGiftInfo(QueryPromotionParameterDTO parameterDTO,string solutionId)
        {
            SaleFullGiftReturnDTO dtos = new SaleFullGiftReturnDTO();
            // A missing customer or voucher date returns an empty result.
            if ((null == parameterDTO.Idcustomer) || (null == parameterDTO.VoucherDate))
            {
                return dtos;
            }
            string headAndInventoryInfoSQL;
            // Without a solution ID the matching promotion IDs are fetched first and then their
            // full rows; with one, only that promotion is read.
            if (string.IsNullOrEmpty(solutionId))
            {
                string ids = GetSalePromotionIds(parameterDTO);
                headAndInventoryInfoSQL = GetSalePromotionHeadAndInventoryInfoSQLByIds(ids);
            }
            else
            {
                headAndInventoryInfoSQL = GetSalePromotionHeadAndInventoryInfoSQL(solutionId);
            }
            DataTable detailTable = DBSessionFactory.getDBSession().findDataTable(headAndInventoryInfoSQL);
            if (detailTable != null && detailTable.Rows.Count > 0)
            {
                //批量Gifts赠品部分sql需要id集合
                Dictionary<string, object> dicID = new Dictionary<string, object>();
                for (int i = 0; i < detailTable.Rows.Count; i++)
                {
                    // The query yields one row per detail row, so each promotion is built once
                    // from its first row and SetInventoryInfo gathers all its detail rows.
                    if (!dicID.Keys.Contains(detailTable.Rows[i]["id"].ToString()))
                    {
                        dicID.Add(detailTable.Rows[i]["id"].ToString(), null);
                        SolutionDTO dto = GetSolutionDTO(detailTable.Rows[i], true);
                        SetInventoryInfo(detailTable, detailTable.Rows[i], dto);
                        dtos.Details.Add(dto);
                    }
                }

                //批量赠品查询，一次查询提高效率
                string giftsSQL = GetSalePromotionGiftSQL(dicID);
                // Gifts for all found promotions come from one query and are attached by promotion
                // ID.
                DataTable dtGift = DBSessionFactory.getDBSession().findDataTable(giftsSQL);
                SetGifts(dtos, dtGift);
            }
            return dtos;
        }

        /// <summary>
        /// 根据批量id找其Gifts并设置
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <param name="dtGift"></param>
        private void SetGifts(SaleFullGiftReturnDTO returnDTO, DataTable dtGift)
        {
            Dictionary<string, IList<GiftsDTO>> allGiftes = new Dictionary<string, IList<GiftsDTO>>();
            if (dtGift != null && dtGift.Rows.Count > 0)
            {
                for (int i = 0; i < dtGift.Rows.Count; i++)
                {
                    // Rows are grouped by promotion ID the first time an ID is seen.
                    if (!allGiftes.Keys.Contains(dtGift.Rows[i]["id"].ToString()))
                    {
                        DataRow[] rows = dtGift.Select(string.Format(" id ='{0}'", dtGift.Rows[i]["id"]));
                        IList<GiftsDTO> giftsDTOs = new List<GiftsDTO>();
                        if (rows != null && rows.Length > 0)
                        {
                            foreach (DataRow row in rows)
                            {
                                GiftsDTO giftsDTO = new GiftsDTO { IdInventory = row["idinventory"], IdUnit = row["idunit"] };
                                // A missing retail price becomes 0; missing batch terms are left
                                // unset.
                                giftsDTO.RetailPrice = decimal.Parse(Convert.IsDBNull(row["retailprice"]) ? "0" : row["retailprice"].ToString());
                                if (!Convert.IsDBNull(row["Batch"]))
                                {
                                    giftsDTO.Batch = row["Batch"].ToString();
                                }
                                if (!Convert.IsDBNull(row["DueDate"]))
                                {
                                    giftsDTO.DueDate = (DateTime)row["DueDate"];
                                }
                                if (!Convert.IsDBNull(row["DueDays"]))
                                {
                                    giftsDTO.DueDays = (int)row["DueDays"];
                                }
                                if (!Convert.IsDBNull(row["DueDaysRate"]))
                                {
                                    giftsDTO.DueDaysRate = decimal.Parse(row["DueDaysRate"].ToString());
                                }
                                giftsDTOs.Add(giftsDTO);
                            }
                        }
                        allGiftes.Add(dtGift.Rows[i]["id"].ToString(), giftsDTOs);
                    }
                }
            }

            foreach (var sDTO in returnDTO.Details)
            {
                // Solutions without gift rows keep whatever Gifts they already had.
                if (allGiftes.ContainsKey(sDTO.ID.ToString()))
                {
                    sDTO.Gifts = allGiftes[sDTO.ID.ToString()];
                }
            }
        }

        /// <summary>
        /// 根据批量id找其Gifts并设置
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <param name="dtGift"></param>
        private void SetGiftsForSingle(SaleFullGiftReturnDTO returnDTO, DataTable dtGift)
        {
            Dictionary<string, IList<GiftsDTO>> allGiftes = new Dictionary<string, IList<GiftsDTO>>();
            if (dtGift != null && dtGift.Rows.Count > 0)
            {
                for (int i = 0; i < dtGift.Rows.Count; i++)
                {
                    // Grouping here is by detail ID, since single-gift solutions are built per
                    // detail row.
                    if (!allGiftes.Keys.Contains(dtGift.Rows[i]["detailid"].ToString()))
                    {
                        DataRow[] rows = dtGift.Select(string.Format(" detailid ='{0}'", dtGift.Rows[i]["detailid"]));
                        IList<GiftsDTO> giftsDTOs = new List<GiftsDTO>();
                        if (rows != null && rows.Length > 0)
                        {
                            foreach (DataRow row in rows)
                            {
                                GiftsDTO giftsDTO = new GiftsDTO { IdInventory = row["idinventory"], IdUnit = row["idunit"] };
                                giftsDTO.RetailPrice = decimal.Parse(Convert.IsDBNull(row["retailprice"]) ? "0" : row["retailprice"].ToString());
                                // userfreeitem is the sum of ten flag columns, so any one set
                                // makes UserFreeItem true.
                                giftsDTO.IsBatch = (Convert.ToInt32(row["isbatch"]) >= 1) ? true : false;
                                giftsDTO.UserFreeItem = (Convert.ToInt32(row["userfreeitem"]) >= 1) ? true : false;
                                if (!Convert.IsDBNull(row["Batch"]))
                                {
                                    giftsDTO.Batch = row["Batch"].ToString();
                                }
                                if (!Convert.IsDBNull(row["DueDate"]))
                                {
                                    giftsDTO.DueDate = (DateTime)row["DueDate"];
                                }
                                if (!Convert.IsDBNull(row["DueDays"]))
                                {
                                    giftsDTO.DueDays = (int)row["DueDays"];
                                }
                                if (!Convert.IsDBNull(row["DueDaysRate"]))
                                {
                                    giftsDTO.DueDaysRate = decimal.Parse(row["DueDaysRate"].ToString());
                                }
                                giftsDTOs.Add(giftsDTO);
                            }
                        }
                        allGiftes.Add(dtGift.Rows[i]["detailid"].ToString(), giftsDTOs);
                    }
                }
            }
            // Both single-gift builders add exactly one InventoryGroup entry per solution before
            // this runs, so index 0 exists.
            foreach (SolutionDTO dTO in returnDTO.Details)
            {
                string allGiftKey=((object)dTO.InventoryGroup[0].ID).ToString();//以InventoryGroup首行的明细id为键
                if (allGiftes.ContainsKey(allGiftKey) && allGiftes[allGiftKey] !=null)
                {
                    dTO.Gifts = allGiftes[allGiftKey];
                }
            }
        }

        /// <summary>
        /// 返回单品返利的head和商品信息sql
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <returns></returns>
        private string GetSingleHeadAndInventoryInfoSQL(QueryPromotionParameterDTO parameterDTO)
        {
            string idInventoryClause = GetInventoryIdsSql(parameterDTO);

            // Type 2104 vouchers in state 189 covering the voucher date for the customer; the
            // goods clause from GetInventoryIdsSql is appended after the formatted text.
            return string.Format(@"select 
                        {0}
                from PR_SalesPromotion SalesPromotion
                     inner join eap_EnumItem on eap_EnumItem.id = SalesPromotion.promotiontype
                     left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                where   SalesPromotion.promotiontype='2104' 
                        and SalesPromotion.begindate<={1} and SalesPromotion.enddate>={1}
                        and SalesPromotion.voucherstate='189'
                        and (SalesPromotion.id in (
					                        select idSalesPromotionDTO 
                                            from PR_SalesPromotion_Customer Customer
					                        where Customer.idCustomer = '{2}'
                                                  or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{2}') )
                                                  or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{2}') )
                                                  or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{2}') )
                                                  or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{2}')))", sqlHeadAndInventoryInfoSelect, TPDateTime.ToSQL(parameterDTO.VoucherDate), EscapeSqlValue(Convert.ToString(parameterDTO.Idcustomer))) +idInventoryClause;
        }

        private  string GetInventoryIdsSql(QueryPromotionParameterDTO parameterDTO) 
        {

            StringBuilder sb = new StringBuilder();
            foreach (QueryPromotionDetailParameterDTO item in parameterDTO.Details)
            {
                // Lines without goods are skipped.
                if (item.IdInventory != null)
                {
                    sb.Append("'" + EscapeSqlValue(((object)item.IdInventory).ToString()) + "',");
                }
            }
            string ids = sb.ToString().TrimEnd(',');

            StringBuilder sb2 = new StringBuilder();
            sb2.Append("and (");
            StringBuilder sb3 = new StringBuilder();
            // A detail row qualifies through one of the requested goods, a class listed as a
            // parent of their classes, or their brands.
            sb3.Append(" (SalesPromotion_b.idinventory in (" + ids + ")) ");
            sb3.Append(" or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id in (" + ids + ")))");
            sb3.Append(" or SalesPromotion_b.corpbrand in (select productInfo from AA_Inventory where id in (" + ids + "))");
            sb2.Append(sb3.ToString());
            sb2.Append(")");

            return sb2.ToString();
        }

        /// <summary>
        /// 根据促销方案id取得head和商品信息sql
        /// </summary>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        private string GetSalePromotionHeadAndInventoryInfoSQL(string solutionId)
        {
            // Reads one promotion by ID with no state, date or customer filter; the ID goes into
            // the text unquoted.
            return string.Format(@"select 
                        {0}
                from PR_SalesPromotion SalesPromotion
                    inner join eap_EnumItem on eap_EnumItem.id = SalesPromotion.promotiontype
                    left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion.id=SalesPromotion_b.idSalesPromotionDTO
                where  SalesPromotion.id = {1}", sqlHeadAndInventoryInfoSelect, solutionId);
        }

        private string GetInventoryIds(QueryPromotionParameterDTO parameterDTO) 
        {

            // Builds a quoted list such as "'12','15'" and drops the final comma.
            StringBuilder sb = new StringBuilder();
            foreach (QueryPromotionDetailParameterDTO item in parameterDTO.Details)
            {
                sb.Append("'" + EscapeSqlValue(((object)item.IdInventory).ToString()) + "'");
                sb.Append(",");
            }

            string clause = sb.ToString();
            return clause.Remove(clause.Length - 1, 1);
        }

        /// <summary>
        /// 从全减赠政策选择入手
        /// </summary>
        /// <param name="parameterDTO"></param>
        /// <returns></returns>
        private string GetSalePromotionHeadAndInventoryInfoSQL(QueryPromotionParameterDTO parameterDTO)
        {
            string idInventoryClause = GetInventoryIds(parameterDTO);

            // Same filters as the ID query below, but returns the full column list.
            return string.Format(@"select 
                        {0}
                from PR_SalesPromotion SalesPromotion
                     inner join eap_EnumItem on eap_EnumItem.id = SalesPromotion.promotiontype
                     left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion_b.idSalesPromotionDTO=SalesPromotion.id
					 left join PR_SalesPromotion_Customer Customer on Customer.idsalesPromotionDTO=SalesPromotion.id
                where   SalesPromotion.promotiontype='51115' 
                        and SalesPromotion.voucherstate='189'
                        and SalesPromotion.begindate<={1} and SalesPromotion.enddate>={1}
                        and (Customer.idCustomer = '{2}'
                                                  or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{2}') )
                                                  or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{2}') )
                                                  or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{2}') )
                                                  or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{2}'))
                        and (
					                SalesPromotion_b.idinventory in({3})
                                          or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id in ({3}) ))
                                          or SalesPromotion_b.corpbrand in (select productInfo from AA_Inventory where id in ({3}))
				                )
	                    ", sqlHeadAndInventoryInfoSelect, TPDateTime.ToSQL(parameterDTO.VoucherDate), EscapeSqlValue(Convert.ToString(parameterDTO.Idcustomer)), idInventoryClause);

        }

        private string GetSalePromotionIds(QueryPromotionParameterDTO parameterDTO)
        {
            string ids = string.Empty;
            string idInventoryClause = GetInventoryIds(parameterDTO);
            string idSQL;
            string idField = "SalesPromotion.id";

            // Customer and detail joins can return one promotion several times, so the list may
            // repeat IDs, as "7,7,9"; the IN filter that uses it is unaffected.
            idSQL = string.Format(@"select {0}
                from PR_SalesPromotion SalesPromotion
                     inner join eap_EnumItem on eap_EnumItem.id = SalesPromotion.promotiontype
                     left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion_b.idSalesPromotionDTO=SalesPromotion.id
					 left join PR_SalesPromotion_Customer Customer on Customer.idsalesPromotionDTO=SalesPromotion.id
                where   SalesPromotion.promotiontype='51115' 
                        and SalesPromotion.voucherstate='189'
                        and SalesPromotion.begindate<={1} and SalesPromotion.enddate>={1}
                        and (Customer.idCustomer = '{2}'
                                                  or Customer.idCustomerClass in (select idparent from AA_ParentPartnerClass where idSon in (select AA_Partner.idpartnerclass from AA_Partner where id = '{2}') )
                                                  or Customer.idDepartment in (select idparent from AA_parentDepartment where idSon in (select AA_Partner.idsaledepartment from AA_Partner where id = '{2}') )
                                                  or Customer.idDistrict in (select idparent from AA_ParentDistrict where idSon in(select AA_Partner.iddistrict from AA_Partner where id = '{2}') )
                                                  or Customer.idPerson in (select AA_Partner.idsaleman from AA_Partner where id ='{2}'))
                        and (
					                SalesPromotion_b.idinventory in({3})
                                          or SalesPromotion_b.idinventoryclass in (select idparent from AA_ParentInventoryClass where idSon in(select idinventoryclass from AA_Inventory where id in ({3}) ))
                                          or SalesPromotion_b.corpbrand in (select productInfo from AA_Inventory where id in ({3}))
				                )
	                    ", idField, TPDateTime.ToSQL(parameterDTO.VoucherDate), EscapeSqlValue(Convert.ToString(parameterDTO.Idcustomer)), idInventoryClause);

            DataTable dt= DBSessionFactory.getDBSession().findDataTable(idSQL);
            if(dt!=null && dt.Rows.Count>0)
            {
                StringBuilder sb = new StringBuilder();
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    sb.Append(dt.Rows[i]["id"].ToString() + ",");
                }
                ids = sb.ToString().TrimEnd(',');
            }
            // An empty string means no promotion matched.
            return ids;
        }


        /// <summary>
        /// 根据批量促销方案id取得head和商品信息sql
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        private string GetSalePromotionHeadAndInventoryInfoSQLByIds(string Ids)
        {
            //如果库中没有满足条件的全减赠
            if (string.IsNullOrEmpty(Ids))
            {
                Ids = "-999999";
            }
            // Fetches header and detail rows for the given ID list.
            return string.Format(@"select 
                        {0}
                from PR_SalesPromotion SalesPromotion
                     inner join eap_EnumItem on eap_EnumItem.id = SalesPromotion.promotiontype
                     left join PR_SalesPromotion_b SalesPromotion_b on SalesPromotion_b.idSalesPromotionDTO=SalesPromotion.id
                where   SalesPromotion.id in ({1})
	                    ", sqlHeadAndInventoryInfoSelect, Ids);

        }

        /// <summary>
        /// 根据一批促销方案id取得赠品sql
        /// </summary>
        /// <param name="dicID"></param>
        /// <returns></returns>
        private string GetSalePromotionGiftSQL(Dictionary<string, object> dicID)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var single in dicID)
            {
                sb.Append(single.Key);
                sb.Append(",");
            }
            string ids = sb.ToString();
            // Callers build the dictionary from result rows only, so there is a final comma to
            // remove.
            ids = ids.Remove(ids.Length - 1, 1);
            // Gifts come from the subs table; disabled goods, and promotions without subs rows,
            // yield no rows because of the disabled=0 filter.
            return string.Format(@"select 
                        SalesPromotion.id,

                        SalesPromotion_Subs.idinventory,
                        SalesPromotion_Subs.retailprice,
                        SalesPromotion_Subs.idunit,
                        SalesPromotion_Subs.Batch,
						SalesPromotion_Subs.DueDate,
						SalesPromotion_Subs.DueDays,
						SalesPromotion_Subs.DueDaysRate

                from PR_SalesPromotion SalesPromotion
                        left join PR_SalesPromotion_Subs SalesPromotion_Subs on SalesPromotion.id=SalesPromotion_Subs.idSalesPromotionDTO
                        left join AA_Inventory on SalesPromotion_Subs.idinventory = AA_Inventory.id
                where SalesPromotion.id in ({0})
                      and AA_Inventory.disabled=0", ids);

        }

        private string GetGiftSQLForSingle(Dictionary<string, object> dicID)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var single in dicID)
            {
                sb.Append(single.Key);
                sb.Append(",");
            }
            string ids = sb.ToString();
            ids = ids.Remove(ids.Length - 1, 1);
            // Gift rows come from the multi-gift table under each detail, with the goods' batch
            // flag and the summed free-item flags; the disabled=0 filter drops disabled goods and
            // details without gifts.
            return string.Format(@"select 
                        SalesPromotion_b.id as detailid,
                        SalesPromotion_Mult.idinventory,
                        SalesPromotion_Mult.retailprice,
                        SalesPromotion_Mult.idunit,

						SalesPromotion_Mult.Batch,
						SalesPromotion_Mult.DueDate,
						SalesPromotion_Mult.DueDays,
						SalesPromotion_Mult.DueDaysRate,
                        AA_Inventory.isbatch,
                         (AA_Inventory.Userfreeitem0+AA_Inventory.Userfreeitem1+AA_Inventory.Userfreeitem2
	                    +AA_Inventory.Userfreeitem3+AA_Inventory.Userfreeitem4+AA_Inventory.Userfreeitem5+
	                     AA_Inventory.Userfreeitem6+AA_Inventory.Userfreeitem7+AA_Inventory.Userfreeitem8+AA_Inventory.Userfreeitem9) as  userfreeitem         

                from PR_SalesPromotion_b SalesPromotion_b
                        left join PR_SalesPromotion_Mult SalesPromotion_Mult on SalesPromotion_b.id=SalesPromotion_Mult.idSalesPromotionDetailDTO 
                        left join AA_Inventory on SalesPromotion_Mult.idinventory = AA_Inventory.id
                where SalesPromotion_b.id in ({0})
                      and AA_Inventory.disabled=0 ", ids);
        }

        private SolutionDTO GetSolutionDTO(DataRow row, bool isSaleTruessFullGift)
        {
            SolutionDTO dto = new SolutionDTO();
            dto.ID = row["id"];
            dto.Code = row["code"].ToString();
            dto.IdPromotionType = row["promotiontype"];
            dto.PromotionTypeName = row["promotionTypeName"].ToString();
            dto.IdMeetCondition = row["MeetCondition"].ToString();
            dto.IdTrussCondition =row["TrussCondition"].ToString();
            // Nullable numeric header columns become 0 when DBNull.
            dto.GiftQuantity = decimal.Parse(Convert.IsDBNull(row["headGiftQuantity"]) ? "0" : row["headGiftQuantity"].ToString());
            dto.IdPromotionObject = row["promotionObject"];
            dto.AmountMeet = decimal.Parse(Convert.IsDBNull(row["amountMeet"]) ? "0" : row["amountMeet"].ToString());
            dto.QuantityMeet = decimal.Parse(Convert.IsDBNull(row["headQuantityMeet"]) ? "0" : row["headQuantityMeet"].ToString());
            dto.BeginDate = TPDateTime.DBToDateTime(row["beginDate"]);
            dto.EndDate = TPDateTime.DBToDateTime(row["endDate"]);
            // Full-gift solutions use the promotion title as description; single-gift ones use
            // PromotionDetails.
            if (isSaleTruessFullGift)//可参加多促销活动的活动
            {
                dto.PromotionDesc = row["PromotionTitle"] == null ? null : row["PromotionTitle"].ToString();
            }
            else if (row["PromotionDetails"] != null)//可参加单促销活动
            {
                string PromotionDetails = row["PromotionDetails"] == null ? string.Empty : row["PromotionDetails"].ToString();
                // When the text holds the \x03 separator the second segment is used with
                // full-width commas turned into spaces: "A\x03B，C" gives "B C".
                if (PromotionDetails.Contains('\x03'))//含分隔符时取第二段作为描述
                {
                    dto.PromotionDesc = PromotionDetails.Split('\x03')[1].Replace('，', ' ');
                }
                else
                {
                    dto.PromotionDesc = PromotionDetails;
                }
            }
            dto.IsMemberIntegral = Convert.ToBoolean(row["ismemberintegral"]);
            //单品赠货和全减赠取高于折扣生效
            if (row["promotiontype"].ToString() == "2104" || "51115" == row["promotiontype"].ToString())
            {
                // The above-discount value is read only for types 2104 and 51115.
                if (row["AboveDiscountEffect"] != null)
                {
                    dto.AboveDiscountEffect = decimal.Parse(row["AboveDiscountEffect"].ToString());
                }
            }
            //是否允许多品赠货
            dto.IsMultipleGift = Convert.ToBoolean(row["IsMultipleGift"]);
            // The row version is passed on as text in the Ts dynamic field.
            string Ts = StringHelper.Byte2String(row["ts"] as byte[]);
            dto.SetDynamicFieldValue("Ts", Ts);
            return dto;
        }

        private void SetInventoryInfo(DataTable dt, DataRow row, SolutionDTO promotionDTO)
        {
            // Collects every row with the same promotion ID into a new InventoryGroup, replacing
            // any earlier list; TrussQuantity serves as the threshold and a DBNull becomes 0.
            DataRow[] rows = dt.Select(string.Format(" id ='{0}'", row["id"]));
            InventoryInfoDTO inventoryDTO = null;
            if (rows != null && rows.Length > 0)
            {
                promotionDTO.InventoryGroup = new List<InventoryInfoDTO>();
                foreach (DataRow dr in rows)
                {
                    inventoryDTO = new InventoryInfoDTO();
                    inventoryDTO.IdInventory = dr["idinventory"];
                    inventoryDTO.IdUnit = dr["idunit"];
                    inventoryDTO.QuantityMeet = decimal.Parse(Convert.IsDBNull(dr["TrussQuantity"]) ? "0" : dr["TrussQuantity"].ToString());
                    inventoryDTO.IdInventoryClass = dr["IdInventoryClass"];
                    inventoryDTO.Corpbrand = dr["Corpbrand"];
                    inventoryDTO.Batch = dr["Batch"] == null ? null : dr["Batch"].ToString();
                    inventoryDTO.DueDate = string.IsNullOrEmpty(dr["DueDate"]?.ToString()) ? null : (DateTime?)dr["DueDate"];
                    inventoryDTO.DueDays= string.IsNullOrEmpty(dr["DueDays"]?.ToString()) ? null : (int?)dr["DueDays"];
                    inventoryDTO.DueDaysRate= string.IsNullOrEmpty(dr["DueDaysRate"]?.ToString()) ? null : (decimal?)dr["DueDaysRate"];
                    promotionDTO.InventoryGroup.Add(inventoryDTO);
                }
            }
        }

        #endregion

        public void ValidatePromotionTs(Dictionary<string, string> dic)
        {
            // Only the keys are used: each key is a promotion ID, and the count of those in state
            // 189 must equal the key count. Three IDs with two still in that state raise
            // PR_SalesPromotion_Validate; an empty dictionary passes.
            if (dic.Keys.Count < 1)
            {
                return;
            }
            string ids = string.Empty;
            foreach (string dtoID in dic.Keys)
            {

                ids = ids + "'" + EscapeSqlValue(dtoID) + "',";
            }
            ids = ids.TrimEnd(',');
            ids = string.Format("select count(id) from PR_SalesPromotion where id in({0}) and voucherstate='189'", ids);
            object result = DBSessionFactory.getDBSession().findValue(ids);
            if (result == null || (result == System.DBNull.Value))
            {
                throw new BusinessException("PR_SalesPromotion_Validate");
            }

            if (System.Convert.ToInt32(result) != dic.Keys.Count)
            {
                throw new BusinessException("PR_SalesPromotion_Validate");
            }
        }

        /// <summary>
        /// 判断该促销单是否已经在后台被调用
        /// </summary>
        /// <returns></returns>
        public bool IsOrderCalled(SalesPromotionDTO dto)
        {
            bool result = false;
            // Only member types 10, 11 and 12 are checked; every other type reports false without
            // a query.
            if (dto.PromotionType.Code != "10" && dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
            {
                return result;
            }
            StringBuilder builder = new StringBuilder();
            // A configuration table lists each table that records promotion use, with its code and
            // type columns.
            builder.AppendLine(@"SELECT [OrderCalledTableName],[OrderCalledPromotionCodeField],[OrderCalledPromotionTypeField] FROM [PR_SALEPROMOTION_ORDERCALLED]");
            DBSession session = DBSessionFactory.getDBSession();
            DataTable tableInfo = session.findDataTable(builder.ToString());
            builder.Clear();
            // The promotion's code and type are read from the database, not taken from the DTO.
            builder.AppendLine(@" SELECT [CODE],[PROMOTIONTYPE] FROM PR_SALESPROMOTION ");
            builder.AppendLine(@" WHERE ");
            builder.AppendLine(string.Format(@"       PR_SALESPROMOTION.ID ='{0}'", dto.ID));
            DataTable promotionTable = session.findDataTable(builder.ToString());
            builder.Clear();
            if (null != promotionTable && promotionTable.Rows.Count > 0)
            {
                string code = Convert.ToString(promotionTable.Rows[0]["CODE"]);
                string type = Convert.ToString(promotionTable.Rows[0]["PROMOTIONTYPE"]);
                DataTable resultTable = null;
                if (null != tableInfo && tableInfo.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in tableInfo.Rows)
                    {
                        string tableName = Convert.ToString(dataRow["OrderCalledTableName"]);
                        string codeField = Convert.ToString(dataRow["OrderCalledPromotionCodeField"]);
                        string typeField = Convert.ToString(dataRow["OrderCalledPromotionTypeField"]);
                        // Each configured table is probed with TOP 1 on code and type until one
                        // returns a row; incomplete configuration rows are skipped.
                        if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(codeField) && !string.IsNullOrEmpty(typeField))
                        {
                            builder.Append(@" SELECT TOP 1 id FROM " + tableName);
                            builder.Append(string.Format(@" WHERE {0}= '{1}'", codeField, code));
                            builder.Append(@" AND ");
                            builder.Append(string.Format(@" {0} = '{1}'", typeField, type));
                            resultTable = session.findDataTable(builder.ToString());
                            builder.Clear();
                            if (null != resultTable && resultTable.Rows.Count > 0)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            // The session is closed before returning, on both outcomes.
            session.close();
            return result;
        }

        /// <summary>
        /// 获取销售单类型
        /// </summary>
        /// <param name="voucherCode"></param>
        public string GetVoucherType(string voucherCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string saleDeliverySql = string.Format(@"select ID from SA_SaleDelivery where code='{0}'", EscapeSqlValue(voucherCode));
            string saleSaleInvoiceSql = string.Format(@"select ID from SA_SaleInvoice where code='{0}'", EscapeSqlValue(voucherCode));
            DataTable dtSaleDelivery = session.findDataTable(saleDeliverySql);
            DataTable dtSaleSaleInvoice = session.findDataTable(saleSaleInvoiceSql);
            // A delivery with the code wins over an invoice; neither gives "Retail".
            if (dtSaleDelivery.Rows.Count > 0)
            {
                return "SaleDelivery";
            }
            else if (dtSaleSaleInvoice.Rows.Count > 0)
            {
                return "SaleInvoice";
            }
            else
            {
                return "Retail";
            }
        }

        /// <summary>
        /// 转单
        /// </summary>
        /// <param name="sourceVoucherType"></param>
        /// <param name="sourceVoucherId"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public SalesPromotionDTO ConvertFromSourceVoucherId(VoucherTypeDTO sourceVoucherType, object sourceVoucherId, Dictionary<string, object> parameters)
        {
            // The factory chooses a converter by source voucher type, and that converter does the
            // whole conversion.
            return Ufida.T.UA.PR.Transfer.SalesPromotionConvertFactory.GetInstance(sourceVoucherType).ConvertFromSourceVoucherId(sourceVoucherType, sourceVoucherId, parameters);
        }

        /// <summary>
        /// 查询客户档案
        /// </summary>
        /// <param name="IdMarketingOrgan">营销机构</param>
        /// <returns></returns>
        public IList<PartnerDTO> GetPartnerDTO(object IdMarketingOrgan)
        {
            IPartnerService partnerService = ServiceFactory.getService<IPartnerService>();
            IPartnerClassService partnerClassService = ServiceFactory.getService<IPartnerClassService>();
            IMarketingOrganService mService = ServiceFactory.getService<IMarketingOrganService>();
            List<PartnerDTO> result = new List<PartnerDTO>();
            PartnerDTO partner = null;
            string vil = string.Empty;
            // The base filter keeps sell-customers of customer or supplier-and-customer type; a
            // marketing organ, when given, narrows it further.
            if (IdMarketingOrgan == null)
            {
                vil = " SellCustomer = 1 and (PartnerType = '" + PartnerTypeEnum.Customer + "' or PartnerType = '" + PartnerTypeEnum.SupplierAndCustomer + "' ) ";
            }
            else
            {
                vil = " SellCustomer = 1 and (PartnerType = '" + PartnerTypeEnum.Customer + "' or PartnerType = '" + PartnerTypeEnum.SupplierAndCustomer + "' ) and idMarketingOrgan = '" + (IdMarketingOrgan != null ? IdMarketingOrgan.ToString() : null) + "' ";
            }
            UFTable table = partnerService.FindTable(vil);
            // Class and marketing organ are loaded with one lookup each per partner row.
            for (int i = 0, count = table.Count; i < count; i++)
            {
                partner = table.getDTO(new PartnerDTO(), i) as PartnerDTO;
                partner.PartnerClass = partnerClassService.FindById(partner.IdpartnerClass);
                partner.MarketingOrgan = ((IEntityFindService<MarketingOrganDTO>)mService).FindById(partner.IdmarketingOrgan);
                result.Add(partner);
            }
            return result;
        }

        /// <summary>
        /// 判断是否启用加盟版
        /// </summary>
        /// <returns></returns>
        public bool FranchiseAPPIsEnable()
        {
            // True only when the APP metadata property reads "1".
            if (MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断是否启用多营销
        /// </summary>
        /// <returns></returns>
        public bool MultiMarketingAPPIsEnable()
        {
            // Same rule for the multi-marketing property.
            if (MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 是否有全部门店权限
        /// </summary>
        /// <returns></returns>
        public bool IsHasAllStoreAuth()
        {
            // An empty row-rights string for archive 601 means no restriction, hence all stores;
            // any rights text returns false.
            if (string.IsNullOrEmpty(PRComm.GetRowAuth("601")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 根据商品id和单位id返回商品成本信息
        /// </summary>
        /// <param name="idInventory"></param>
        /// <param name="idUnit"></param>
        /// <returns></returns>
        public string GetInventoryCostByIdAndUnitId(object idInventory, object idUnit)
        {
            #region 成本=基础成本*基准单位和该商品单位的换算率
            int minRateOfExchange = 1;
            string returnString = string.Empty;
            // cost holds the base costs in the order of the three output parts: standard, latest
            // and average.
            decimal?[] cost = Be.GetInventoryBaseCostById(idInventory);
            decimal? rateOfExchange = Be.GetInventoryRateOfExchange(idInventory, idUnit);
            string invSCost, LatestCost, AvagCost;
            // Costs are scaled only when the unit's exchange rate is above 1: base cost 2.5 with
            // rate 12 gives 30.0. A rate of 1, below 1 or null keeps the base costs.
            if (rateOfExchange != null && rateOfExchange > minRateOfExchange)
            {
                // A cost that is zero, negative or null becomes an empty part, which Copy then
                // skips.
                if (cost[0] > 0)
                {
                    invSCost = (cost[0] * rateOfExchange).ToString();
                }
                else
                {
                    invSCost = "";
                }
                if (cost[1] > 0)
                {
                    LatestCost = (cost[1] * rateOfExchange).ToString();
                }
                else
                {
                    LatestCost = "";
                }
                if (cost[2] > 0)
                {
                    AvagCost = (cost[2] * rateOfExchange).ToString();
                }
                else
                {
                    AvagCost = "";
                }
                // Both branches return three parts joined by commas, as "30.0,,12".
                returnString = invSCost + "," + LatestCost + "," + AvagCost;
            }

            else
            {
                #region 计算前的数据
                if (cost[0] > 0)
                {
                    invSCost = cost[0].ToString();
                }
                else
                {
                    invSCost = "";
                }
                if (cost[1] > 0)
                {
                    LatestCost = cost[1].ToString();
                }
                else
                {
                    LatestCost = "";
                }
                if (cost[2] > 0)
                {
                    AvagCost = cost[2].ToString();
                }
                else
                {
                    AvagCost = "";
                }
                returnString = invSCost + "," + LatestCost + "," + AvagCost;
                #endregion
            }
            #endregion
            return returnString;
        }

        /// <summary>
        /// 执行sql取第一个值
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string GetIdFromGivenSqlStr(string sql)
        {
            object value = DBSessionFactory.getDBSession().findValue(sql);
            // Returns the first value as text, or an empty string for no row, DBNull or empty
            // text.
            if (value != null && value != System.DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
            {
                return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取有行数据的权限
        /// </summary>
        /// <param name="archivesId">档案id(商品档案id)</param>
        /// <returns></returns>
        public List<string> getAuthIdsInfo(string archivesId)
        {
            List<string> auth = new List<string>();
            // Row rights are read only when IsControlArchivesAuth returns false for the user and
            // archive; otherwise the list stays empty.
            if (!ServiceFactory.getService<IRowAuthService>().IsControlArchivesAuth(UserInfo.UserID, archivesId))
            {
                string rowAuth = ServiceFactory.getService<IHoldRowAuthService>().GetRowAuth(UserInfo.UserID, archivesId);
                // A missing or " 1=1" rights text adds no IDs; any other text is run as SQL and
                // each RowObjectId is collected.
                if (!string.IsNullOrEmpty(rowAuth) && rowAuth != " 1=1" && rowAuth != string.Empty)
                {
                    UFTable ufTable = DBSessionFactory.getDBSession().findTable(rowAuth);
                    if (ufTable.DataTable.Rows.Count > 0)
                    {
                        for (int j = 0; j < ufTable.DataTable.Rows.Count; j++)
                        {
                            auth.Add(ufTable.DataTable.Rows[j]["RowObjectId"].ToString());
                        }
                    }
                }
            }
            return auth;
        }

        /// <summary>
        /// 清理会员缓存
        /// </summary>
        /// <param name="dto"></param>
        private void ClearCache(SalesPromotionDTO dto)
        {
            // Without member types no keys are built.
            if (dto.MemberTypes != null)
            {
                // Keys embed today's date in the current culture's short date format, so they only
                // hit entries written with the same date text.
                string today = DateTime.Now.ToShortDateString();
                string key = @"RE_NewRetail_Promotion_{0}_{1}_{2}";
                string keyAll = @"RE_NewRetail_AllPromotion_{0}_{1}";

                foreach (var memberType in dto.MemberTypes)
                {
                    // For each member type two account-level keys are removed: all promotions for
                    // the member type, and promotions of this type for it. SafeInt receives 1 as
                    // its fallback for the member type ID.
                    string keyAllTmp = string.Format(keyAll, today, SafeConvert.SafeInt(memberType.IdmemberType, 1));
                    string keyTmp = string.Format(key, dto.PromotionType.Id, today, SafeConvert.SafeInt(memberType.IdmemberType, 1));
                    iCacheService.RemoveCache(keyAllTmp, DataType.String, CacheLevel.Account);
                    iCacheService.RemoveCache(keyTmp, DataType.String, CacheLevel.Account);
                }
            }
        }

        /// <summary>
        /// Resolved once when the BP instance is constructed and used only by ClearCache.
        /// </summary>
        private readonly ICacheService iCacheService = ServiceFactory.getService<ICacheService>();

        /// <summary>
        /// Shared column list for the header-and-detail queries; GetSolutionDTO, SetInventoryInfo
        /// and the single-gift builders read rows by these aliases (headGiftQuantity,
        /// headQuantityMeet, detailID, giftQuantity), so renaming one means changing those readers
        /// too. The -- comment inside ends at its line break, so the following columns stay in the
        /// select.
        /// </summary>
        private readonly string sqlHeadAndInventoryInfoSelect = @"
                        SalesPromotion.id,
                        SalesPromotion.code,
                        SalesPromotion.promotiontype,
                        eap_EnumItem.name as promotionTypeName,
                        SalesPromotion.ts, 
                        SalesPromotion.ismemberintegral,
                        SalesPromotion.AboveDiscountEffect,
                        SalesPromotion.IsMultipleGift,
                        SalesPromotion.promotionObject,
                        SalesPromotion.MeetCondition,
                        SalesPromotion.giftitem as headGiftQuantity,
                        SalesPromotion.amountMeet,
                        SalesPromotion.quantityMeet as headQuantityMeet,
                        SalesPromotion.PromotionDetails, --promotionDesc
                        SalesPromotion.TrussCondition,
                        SalesPromotion.begindate,
                        SalesPromotion.enddate,
                        SalesPromotion.promotiontitle,

                        SalesPromotion_b.id as detailID,
                        SalesPromotion_b.idinventory,
                        SalesPromotion_b.idunit,
                        SalesPromotion_b.TrussQuantity,
                        SalesPromotion_b.quantitymeet,
                        SalesPromotion_b.IdInventoryClass,
                        SalesPromotion_b.Corpbrand,
                        SalesPromotion_b.giftitem as giftQuantity,
                        SalesPromotion_b.promotiondesc,
                        SalesPromotion_b.Batch,
                        SalesPromotion_b.DueDate,
                        SalesPromotion_b.DueDays,
                        SalesPromotion_b.DueDaysRate";

        /// <summary>
        /// 转义sql字符串值中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so a value stays inside its quoted literal: ab'c becomes
            // ab''c; null is passed through.
            return value == null ? null : value.Replace("'", "''");
        }

    }//end class
}//end namespace
