/*
 * Business logic for sales-promotion vouchers. It sets defaults on a new voucher, rebuilds the
 * readable summary texts whenever a voucher is created or updated, and saves the DTO together with
 * its child collections. It also tidies loaded vouchers for display. On create and update the text
 * steps run in a fixed order: the Week string, then each PromotionDesc, then the header
 * PromotionDetails (which reads back those descriptions), then the title for type "12", then base
 * processing and Validate. Most text comes from PR resource templates chosen by
 * PromotionType.Code, PromotionObject.Code, MeetCondition and CashBackWay, and the description and
 * summary fields are capped at 400 characters. The Find overrides resolve references, hide detail
 * rows with no bound object for type "00", and flatten member types into one string.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.SM.FunctionEnableSetting.Interface;

namespace Ufida.T.PR.BE
{
    /// <summary>
    /// Overrides the BusinessVoucherTemplate hooks for promotion vouchers and works on the DTO the
    /// base exposes. Its own state is VoucherCode plus three service or persister fields.
    /// </summary>
    public class SalesPromotion : BusinessVoucherTemplate<SalesPromotionDTO>
    {
        /// <summary>
        /// Derived from the promotion type, so it is null until PromotionType is set;
        /// OnSetDefaultValue sets it on a new voucher. OnUpdated and the VoucherCodeHelper calls
        /// read this value, and the log branch of OnUpdated returns early when it is empty.
        /// </summary>
        public override string VoucherTypeCode
        {
            get
            {
                if (DTO.PromotionType == null)
                    return null;
                // The helper maps PromotionType.Code, such as "00" or "12", to the voucher type
                // code that is passed to VoucherCodeHelper and to the operation log.
                return VoucherHelper.GetVoucherTypeCode(this.DTO.PromotionType.Code);
            }
        }

        public override string Module
        {
            // Constant module code. It is never empty, so of the two values tested before logging
            // in OnUpdated only VoucherTypeCode can cause the early return.
            get { return "PR"; }
        }

        /// <summary>
        /// Holds the first '|'-separated part of the GetInstance argument. OnSetDefaultValue turns
        /// it into the promotion type and uses it to choose the per-code defaults.
        /// </summary>
        public string VoucherCode { get; set; }

        /// <summary>
        /// Splits the argument on '|' and keeps the first part as VoucherCode; an argument without
        /// '|' is kept whole, so "PR0501|X" stores "PR0501" and "PR0501" stores "PR0501".
        /// VoucherCode is assigned before base.GetInstance runs, so anything the base does with
        /// this instance can already read it.
        /// </summary>
        public override SalesPromotionDTO GetInstance(object args)
        {
            //针对补充自定义单据类型编码:"XXXX|XXXX"
            string[] arguements = args.ToString().Split(new char[] { '|' });
            if (arguements.Length > 0)
            {
                this.VoucherCode = arguements[0];
            }
            // The base builds the new DTO. The marketing organisation is filled in afterwards, so
            // it replaces whatever the base left in those two fields.
            SalesPromotionDTO dto = base.GetInstance(args);
            SetMarketingOrgan(dto);
            return dto;
        }

        /// <summary>
        /// Persister used only by FindById(id, includeAssociation) to load a voucher by ID with an
        /// explicit OQL command.
        /// </summary>
        private readonly NewDTOPersister dtoPersister = new NewDTOPersister();
        /// <summary>
        /// Enum lookup service. It resolves the promotion type in OnSetDefaultValue, the weekday
        /// names for Week, and the operation-type name written to the update log.
        /// </summary>
        private EAP.Interface.IEnumService enumService = ServiceFactory.getService<EAP.Interface.IEnumService>();
        /// <summary>
        /// Delete-log writer shared by OnDeleted, which logs the whole voucher, and
        /// setPromotionDeleteLog, which logs child rows marked Deleted.
        /// </summary>
        private IClearDelLogTable iClearDelLogTable = ServiceFactory.getService<IClearDelLogTable>();

        /// <summary>
        /// 获取存货在指定计量单位下的换算率。
        /// </summary>
        /// <param name="idInventory"></param>
        /// <param name="idUnit"></param>
        /// <returns></returns>
        public decimal? GetInventoryRateOfExchange(object idInventory, object idUnit)
        {
            // Reads the first rateOfExchange of AA_InventoryUnitPrice for the inventory/unit pair.
            // Both IDs are converted to strings with single quotes doubled before they go into the
            // SQL literals. The result is a nullable decimal, so callers must handle "no rate"
            // separately from a rate of zero.
            string sql = string.Format(@" select top 1 rateOfExchange from AA_InventoryUnitPrice 
                                where idinventory='{0}' and idunit='{1}' ", Convert.ToString(idInventory).Replace("'", "''"), Convert.ToString(idUnit).Replace("'", "''"));
            object valueRateOfExchange = DBSessionFactory.getDBSession().findValue(sql);
            // All three tests guard the conversion: no row gives null, a NULL column gives
            // DBNull.Value, and a value that prints as empty would not convert to a decimal. Any
            // of these returns null.
            if (valueRateOfExchange != null && valueRateOfExchange != DBNull.Value && !string.IsNullOrEmpty(valueRateOfExchange.ToString()))
            {
                return Convert.ToDecimal(valueRateOfExchange);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// <para> 调用方法获取存货基础行的标准成本、最近进价、移动进价 </para>
        /// </summary>
        /// <param name="idInventory"></param>
        /// <returns></returns>
        public decimal?[] GetInventoryBaseCostById(object idInventory)
        {
            // Three slots filled in the order of the assignments below. If the inventory is not
            // found, all three stay null. If it is found, each missing cost becomes 0, so a caller
            // can tell "no such inventory" (null) from "no cost recorded" (0).
            decimal?[] InvCosts = new decimal?[3];
            // Costs come from the InventoryDTO returned by the inventory service, not from a
            // direct SQL query.
            InventoryDTO inventory = Ufida.T.EAP.Aop.ServiceFactory.getService<IInventoryService>().FindById(idInventory);
            if (inventory != null)
            {
                InvCosts[0] = inventory.InvSCost == null ? (decimal)0.00 : inventory.InvSCost; //标准成本
                InvCosts[1] = inventory.LatestCost == null ? (decimal)0.00 : inventory.LatestCost; //最新进价
                InvCosts[2] = inventory.AvagCost == null ? (decimal)0.00 : inventory.AvagCost; //移动进价
            }
            return InvCosts;
        }


        /// <summary>
        /// Runs for a new voucher. It first resolves the promotion type from VoucherCode, then
        /// applies defaults that depend on that code.
        /// </summary>
        protected override void OnSetDefaultValue()
        {
            base.OnSetDefaultValue();
            // VoucherHelper turns VoucherCode (for example "PR0501") into the enum code that
            // selects the DR_PromotionType item. Every PromotionType.Code branch later in this
            // class reads the result.
            string VoucherTypeCode = VoucherHelper.GetVoucherCode(this.VoucherCode);
            DTO.PromotionType = this.enumService.getEnumValue("DR_PromotionType", VoucherTypeCode);
            // Codes PR0501 to PR0508 start with all seven weekdays ticked; GetWeekValue then
            // returns an empty list and the summary shows no weekday restriction. PR0509 to PR0511
            // default to member points and clear MemberType. Any other code keeps the base
            // defaults.
            switch (VoucherCode)
            {
                case "PR0501":
                case "PR0502":
                case "PR0503":
                case "PR0504":
                case "PR0505":
                case "PR0506":
                case "PR0507":
                case "PR0508":
                    DTO.IsMonday = true;
                    DTO.IsTuesday = true;
                    DTO.IsWednesday = true;
                    DTO.IsThursday = true;
                    DTO.IsFriday = true;
                    DTO.IsSaturday = true;
                    DTO.IsSunday = true;
                    break;
                case "PR0509":
                case "PR0510":
                case "PR0511":
                    DTO.IsMemberIntegral = true;
                    DTO.MemberType = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order matters. setPromotionDetailsValue reads, through getPromotionDesc, the
        /// descriptions that setPromotionDescValue has just written, so swapping those two calls
        /// would build the header summary from stale or empty descriptions. All text is built
        /// before base.OnCreating and Validate run.
        /// </summary>
        protected override void OnCreating()
        {
            //设置促销时间值
            setPromotionWeek();
            // Writes PromotionDesc on the header or on each detail or subs-detail row, depending
            // on the promotion type.
            setPromotionDescValue();
            // Builds the header PromotionDetails text, but only when that field is still blank.
            setPromotionDetailsValue();
            //实现销售组合满赠标题的赋值。
            SetPromotionTitleOfSaleTrussFullGift();

            // Base creation logic runs after every generated field is in place.
            base.OnCreating();
            // Validate also copies the parent promotion ID onto multi-detail rows through
            // AutoComplementProperty.
            this.Validate();//统一调用一次校验方法
        }

        /// <summary>
        /// Once the base has created the record, the voucher number is assigned from the voucher
        /// type code.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();

            //根据单据编号设置新增的编码
            VoucherCodeHelper.SetVoucherCode(this.VoucherTypeCode, this.DTO);
        }

        protected override void Create()
        {
            // Saves the DTO with all its child layers in one call. Create and Update use the same
            // call with CheckExist set to true.
            new NewDTOPersister().SaveMultilayer(DTO, new OqlCommand { CheckExist = true });
        }

        /// <summary>
        /// Repeats the create-time rebuild in the same order, so edited rows get fresh descriptions
        /// before the base update and validation.
        /// </summary>
        protected override void OnUpdating()
        {
            //设置促销时间值
            setPromotionWeek();
            setPromotionDescValue();
            setPromotionDetailsValue();
            //实现销售组合满赠标题的赋值。
            SetPromotionTitleOfSaleTrussFullGift();
            // The base update runs after the texts are rebuilt and before Validate, the same order
            // as on create.
            base.OnUpdating();
            this.Validate();//统一调用一次校验方法

        }

        /// <summary>
        /// Post-save step. It logs child rows marked Deleted, then either writes a single
        /// end-date-extension entry to the operation log or calls the base post-update step, and
        /// finally reapplies the voucher number.
        /// </summary>
        protected override void OnUpdated()
        {
            //设置子表逻辑删除的记录
            setPromotionDeleteLog();
            //若进行了单据修改延长失效日期 则记录至操作日志  
            SalesPromotionDTO oldDTO = this.DTO.GetDynamicFieldValue("__old_dto__") as SalesPromotionDTO;
            // The previous DTO is read from the "__old_dto__" dynamic field. The log branch is
            // taken only when the voucher state ID is "189" and the end date has changed; in that
            // branch base.OnUpdated is not called.
            if (this.DTO.VoucherState.Id.Equals("189") && !oldDTO.EndDate.Equals(this.DTO.EndDate))
            {
                // Returning here also skips the SetVoucherCode call at the end of the method.
                if (string.IsNullOrEmpty(VoucherTypeCode) || string.IsNullOrEmpty(Module))
                    return;
                string code = this.DTO.Code;
                string voucherTypeCode = VoucherTypeCode;
                IOperationLogService operationLogService = ServiceFactory.getService<IOperationLogService>();
                string opType = "Edit";
                // The operation name shown in the log is the Name of the OperationType enum item
                // with code "Edit".
                string typeName = enumService.getEnumValue("OperationType", opType).Name;
                // The description records the old and the new end date, both formatted by
                // TPDateTime.
                string description = string.Format("延长失效日期[{0}]到[{1}]", TPDateTime.ToString(oldDTO.EndDate), TPDateTime.ToString(this.DTO.EndDate));
                // Recorded as a successful self-information entry under this module, voucher type
                // and voucher code.
                operationLogService.AddLogInf(BringType.SelfInf, Module, voucherTypeCode, typeName, Status.SUCCESS, code, description);
            }
            else
            {
                // Base post-update processing runs only when no end-date log entry was written.
                base.OnUpdated();
            }
            //根据单据编号设置新增的编码
            VoucherCodeHelper.SetVoucherCode(this.VoucherTypeCode, this.DTO);
        }

        protected override void Update()
        {
            // Same save path as Create, including the CheckExist flag.
            new NewDTOPersister().SaveMultilayer(DTO, new OqlCommand { CheckExist = true });
        }

        /// <summary>
        /// The delete-log entry is written first, then base processing runs, then DoBreakNumberCode
        /// releases the voucher number for this voucher type.
        /// </summary>
        protected override void OnDeleted()
        {
            //将删除的单据写入“删除数据记录表”
            this.iClearDelLogTable.AddObjectDeleteLog(DTO);

            base.OnDeleted();
            VoucherCodeHelper.DoBreakNumberCode(this.VoucherTypeCode, this.DTO);
        }

        protected override void OnDeleting()
        {
            // No promotion-specific checks run before deletion; only the base behaviour applies.
            base.OnDeleting();
        }

        /// <summary>
        /// <para>为促销单DTO的分录表定义删除逻辑删除的记录。</para>
        /// </summary>
        private void setPromotionDeleteLog()
        {
            // Walks each child collection saved with the voucher and writes a delete-log entry for
            // every row whose Status is Deleted: member types, stores, details, each detail's
            // multi-detail rows, and subs-detail rows. Multi-detail rows are checked under every
            // detail, including a detail that is itself deleted. Called from OnUpdated after the
            // save.
            foreach (SalesPromotionMemberTypeDTO memberTypeDTO in DTO.MemberTypes)
            {
                if (memberTypeDTO.Status == DTOStatus.Deleted)
                {
                    this.iClearDelLogTable.AddObjectDeleteLog(memberTypeDTO);
                }
            }
            foreach (SalesPromotionStoreDTO storeDTO in DTO.Stores)
            {
                if (storeDTO.Status == DTOStatus.Deleted)
                {
                    this.iClearDelLogTable.AddObjectDeleteLog(storeDTO);
                }
            }
            foreach (SalesPromotionDetailDTO detailDTO in DTO.Details)
            {
                if (detailDTO.Status == DTOStatus.Deleted)
                {
                    this.iClearDelLogTable.AddObjectDeleteLog(detailDTO);
                }
                // Nested rows are visited whatever the status of their parent detail.
                foreach (SalesPromotionMultDetailDTO multDetailDTO in detailDTO.MultDetails)
                {
                    if (multDetailDTO.Status == DTOStatus.Deleted)
                    {
                        this.iClearDelLogTable.AddObjectDeleteLog(multDetailDTO);
                    }
                }
            }

            // Subs-detail rows are a separate collection on the header, not rows under a detail.
            foreach (SalesPromotionSubsDetailDTO subsDetailDTO in DTO.SubsDetails)
            {
                if (subsDetailDTO.Status == DTOStatus.Deleted)
                {
                    this.iClearDelLogTable.AddObjectDeleteLog(subsDetailDTO);
                }
            }
        }

        protected virtual void SetMarketingOrgan(SalesPromotionDTO dto)
        {
            // If the user service cannot be obtained, the two fields keep whatever the base set.
            // The method is virtual, so a subclass can change where the organisation comes from.
            IUserService userService = ServiceFactory.getService<IUserService>();
            if (userService != null)
            {
                // The current user's marketing organisation ID and reference object are both
                // copied, so the ID and the displayed reference stay in step.
                UserDTO user = (UserDTO)userService.GetCurrentUser();
                dto.IdmarketingOrgan = user.IdMarketingOrgan;
                dto.MarketingOrgan = user.MarketingOrganDTO;
            }
        }

        #region 促销单 促销时间、摘要及详细信息 set methods

        /// <summary>
        /// 设置促销时间。
        /// </summary>
        private void setPromotionWeek()
        {
            // Builds DTO.Week from the ticked weekdays, using DR_Week enum items "00" (Monday) to
            // "06" (Sunday), each name followed by ';'. With Monday and Friday ticked the result
            // is those two names joined by one ';'. With no day ticked, Week becomes empty.
            SalesPromotionDTO dto = this.DTO;
            string week = string.Empty;
            // Each lookup also checks that the enum service was obtained; without it no day is
            // added and Week ends up empty.
            if (dto.IsMonday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "00");
                week += enumItem.Name + ";";
            }
            if (dto.IsTuesday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "01");
                week += enumItem.Name + ";";
            }
            if (dto.IsWednesday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "02");
                week += enumItem.Name + ";";
            }
            if (dto.IsThursday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "03");
                week += enumItem.Name + ";";
            }
            if (dto.IsFriday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "04");
                week += enumItem.Name + ";";
            }
            if (dto.IsSaturday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "05");
                week += enumItem.Name + ";";
            }
            if (dto.IsSunday == true && enumService != null)
            {
                EAP.Domains.EnumItem enumItem = enumService.getEnumValue("DR_Week", "06");
                week += enumItem.Name + ";";
            }
            // Drops the final ';' left by the last ticked day.
            if (week.Length > 0)
            {
                week = week.Substring(0, week.Length - 1);
            }
            // Week holds enum names joined by ';', which is different from the resource-based,
            // separator-joined weekday text that GetWeekValue builds for the summary.
            this.DTO.Week = week;
        }

        /// <summary>
        /// 设置促销详细信息的数据。
        /// </summary>
        private void setPromotionDetailsValue()
        {
            // Builds the header summary PromotionDetails from the bound stores and customers, the
            // date and time window, the weekdays, the descriptions of the rows, the member types
            // and several flags. Each piece comes from a PR resource template. The percent factor
            // of 100 turns stored fractions into percentages.
            int percent = 100;
            // 如果已经有促销详细信息了直接返回，不用在生成，一般情况下导入客户促销不需要重新生成促销详细信息。
            SalesPromotionDTO dto = this.DTO;
            // A PromotionDetails that is not blank is kept as it is; only a null or
            // whitespace-only value is regenerated.
            if ((dto.PromotionDetails != null) && ((dto.PromotionDetails.Trim()).Length > 0))
                return;
            DateTime beginDate = dto.BeginDate;
            DateTime endDate = dto.EndDate;
            string beginTime = dto.BeginTime;
            string endTime = dto.EndTime;
            // Resource separator placed after each store, customer, weekday name and member type.
            // After each list, one trailing character is dropped to remove the last separator.
            string separator = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_013");
            string promotionDetails = string.Empty;
            string promotionWeek = string.Empty;
            // Empty when all seven days are ticked or when none are ticked; otherwise the ticked
            // day names joined with the separator.
            promotionWeek = GetWeekValue(dto, separator, promotionWeek);
            string time;
            // The time text is left out only when the window is the whole day and there is no
            // weekday restriction. Otherwise the 023 resource text is passed to the 014 opening
            // template.
            if (beginTime == "00:00:00" && endTime == "23:59:59" && string.IsNullOrEmpty(promotionWeek))
            {
                time = string.Empty;
            }
            else
            {
                time = 	ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_023");
            }

            #region 1、一级和二级页签的描述处理

            // Collects the store, department, store type and district names of every non-deleted
            // store row, each followed by the separator.
            string bindObject = string.Empty;
            foreach (SalesPromotionStoreDTO storeDTO in dto.Stores)
            {
                if (storeDTO.Status != DTOStatus.Deleted)
                {
                    if (storeDTO.Store != null) bindObject += (storeDTO.Store).Name + separator;
                    if (storeDTO.Department != null) bindObject += (storeDTO.Department).Name + separator;
                    // StoreType is turned into text with ToString rather than a Name property,
                    // unlike the other three references.
                    if (storeDTO.StoreType != null) bindObject += (storeDTO.StoreType)?.ToString() + separator;
                    if (storeDTO.District != null) bindObject += (storeDTO.District).Name + separator;
                    // Besides building text, this loop stamps CreatedTime on every non-deleted
                    // store row at each save that regenerates the summary.
                    storeDTO.CreatedTime = DateTime.Now; //保存时给门店创建时间进行赋值
                }
            }
            if (bindObject.Length > 0)
            {
                //移出最后一个分割符
                bindObject = bindObject.Substring(0, bindObject.Length - 1);
            }

            // Customer rows contribute customer, customer class, department, person and district
            // names. Createdtime is stamped the same way as for stores.
            string bindCustomer = string.Empty;
            foreach (SalesPromotionCustomerDTO customerDTO in dto.Customers)
            {
                if (customerDTO.Status != DTOStatus.Deleted)
                {
                    if (customerDTO.Customer != null) bindCustomer += (customerDTO.Customer).Name + separator;
                    if (customerDTO.CustomerClass != null) bindCustomer += (customerDTO.CustomerClass).Name + separator;
                    if (customerDTO.Department != null) bindCustomer += (customerDTO.Department).Name + separator;
                    if (customerDTO.Person != null) bindCustomer += (customerDTO.Person).Name + separator;
                    if (customerDTO.District != null) bindCustomer += (customerDTO.District).Name + separator;
                    customerDTO.Createdtime = DateTime.Now;//保存时给终端客户创建时间进行赋值
                }
            }
            if (bindCustomer.Length > 0)
            {
                //移出最后一个分割符
                bindCustomer = bindCustomer.Substring(0, bindCustomer.Length - 1);
            }

            string memberTypes = string.Empty;
            // Member types are listed only for types other than "10", "11" and "12". For those
            // three types the list stays empty and is never appended.
            if (dto.PromotionType.Code != "10" &&
                dto.PromotionType.Code != "11" &&
                dto.PromotionType.Code != "12"
                )
            {
                foreach (SalesPromotionMemberTypeDTO memberType in dto.MemberTypes)
                {
                    // Deleted rows and rows without a member type reference are skipped.
                    if (memberType.Status != DTOStatus.Deleted && memberType.MemberType != null)
                    {
                        memberTypes += (memberType.MemberType).Name + separator;
                    }
                }
                if (memberTypes.Length > 0)
                {
                    //移出最后一个分割符
                    memberTypes = memberTypes.Substring(0, memberTypes.Length - 1);
                }
            }


            #endregion 一级和二级页签的描述处理

            #region 3、一二级页签信息组织摘要描述

            #region 不同促销类型对应的返利方式处理
            // Both values are filled by reference according to the promotion type; memberDiscount
            // is appended further down, for type "00" only.
            string cashBackWay = string.Empty;
            string memberDiscount = string.Empty;
            //根据不同的促销类型  设置返利方式  防止冲账时 促销详细信息为空
            GetCahsBackWayPromotionTypeValue(dto, ref cashBackWay, ref memberDiscount);
            #endregion

            #region 返利到账户时间
            string account = string.Empty;
            // The account-timing phrase appears only when the SM Member function is enabled. Its
            // wording (010 or 011) follows IsMemberIntegral.
            if (ValidateHelper.IsFunctionEnable("SM", "Member"))
            {
                account = dto.IsMemberIntegral ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_010") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_011");
            }
            #endregion

            #region 可累计折扣影响折扣率
            //可累计折扣影响折扣率
            string isInft = string.Empty;
            // Turns AboveDiscountEffect into a percentage inside the PR_PromotionDesc_024
            // template. When the value is null the text stays empty.
            if (dto.AboveDiscountEffect != null)
            {
                // When the value prints with a decimal point, the fraction is padded to at least
                // two digits before multiplying by 100. For example, 0.9 becomes 0.90 and then
                // 90.00, which is formatted to two places with "%" added. A value printed without
                // a point is multiplied by 100 directly.
                if (dto.AboveDiscountEffect.ToString().Contains("."))
                {
                    string[] valueBeforeSpot = dto.AboveDiscountEffect.ToString().Split(new char[] { '.' });
                    string aboveDiscountEffectDecimal = valueBeforeSpot[1].Length > 1 ? valueBeforeSpot[1] : valueBeforeSpot[1].PadRight(2, '0');
                    string decimalP = ResourceHelper.GetResourceValue("PR", "PR_PromotionDesc_024");
                    decimal? decimalQ = SCMFormat.FormatDecimal((decimal?)Convert.ToDecimal(valueBeforeSpot[0] + "." + aboveDiscountEffectDecimal) * 100, 2);
                    isInft = string.Format(decimalP, decimalQ.ToString() + "%");
                }
                else
                {
                    string decimalP = ResourceHelper.GetResourceValue("PR", "PR_PromotionDesc_024");
                    decimal? decimalQ = SCMFormat.FormatDecimal((decimal?)(dto.AboveDiscountEffect * percent), 2);
                    isInft = string.Format(decimalP, decimalQ.ToString() + "%");
                }
            }

            #endregion

            #region 摘要描述
            StringBuilder strbuile = new StringBuilder();
            // Opening sentence from template 014: stores and customers run together, then the
            // begin and end dates formatted by TPDateTime, then the optional time text.
            strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_014"),
                bindObject + bindCustomer, TPDateTime.ToString(beginDate), TPDateTime.ToString(endDate), time);

            // The weekday sentence uses 015_1 when the window is the full day or when there is no
            // weekday restriction, and 015 otherwise. With no restriction, 015_1 is filled with an
            // empty string.
            if (!string.IsNullOrEmpty(promotionWeek))
            {
                //促销时间是任意时间的不用显示这个字段
                if (beginTime == "00:00:00" && endTime == "23:59:59")
                {
                    strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_015_1"), promotionWeek);
                }
                else
                {
                    strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_015"), promotionWeek);
                }
            }
            else
            {
                strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_015_1"), promotionWeek);
            }

            //处理如果时间为当前促销促销时间为任意时间 则不显示促销时间信息
            if (beginTime != "00:00:00" || endTime != "23:59:59")
            {
                // The hour range (016) appears only when the window is not the full day and the
                // type is not "10", "11" or "12".
                if (dto.PromotionType.Code != "10" &&
                    dto.PromotionType.Code != "11" &&
                    dto.PromotionType.Code != "12")
                {
                    strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_016"), beginTime, endTime);
                }
            }

            // Reads the row or header descriptions written earlier in the same save by
            // setPromotionDescValue.
            string promotionDesc = this.getPromotionDesc();
            strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_017"), promotionDesc);

            if (!string.IsNullOrEmpty(memberTypes))
            {
                // Member types are appended as one preformatted block after the description
                // sentence.
                strbuile.AppendFormat("{0}", memberTypes);
            }
            if (dto.PromotionType.Code != "10" &&
                dto.PromotionType.Code != "11" &&
                dto.PromotionType.Code != "12")
            {
                // Fixed closing phrase (0181) used for every type except "10", "11" and "12".
                strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_0181"));
            }

            //可换购商品、可使用权益值、可使用库存
            if (dto.IsUseIntegralAndCash && dto.IsUseStorage)
            {
                // One of three phrases is added for the three combinations where at least one of
                // IsUseIntegralAndCash and IsUseStorage is set. Nothing is added when both are
                // false.
                strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_025"));
            }
            if (dto.IsUseIntegralAndCash && !dto.IsUseStorage)
            {
                strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_026"));
            }
            if (!dto.IsUseIntegralAndCash && dto.IsUseStorage)
            {
                strbuile.AppendFormat(ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_027"));
            }

            if (dto.PromotionType.Code != "10" &&
               dto.PromotionType.Code != "11" &&
               dto.PromotionType.Code != "12")
            {
                // Resource 024 goes in as an argument to "{0}", so braces inside that text are not
                // treated as placeholders.
                strbuile.AppendFormat("{0}", ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_024"));
            }

            // Member-discount text goes only on type "00". The account text is always appended and
            // may be empty. The above-discount percentage is left out for "00" and "10".
            if (dto.PromotionType.Code == "00") { strbuile.AppendFormat(memberDiscount); }
            strbuile.AppendFormat(account);
            if (dto.PromotionType.Code != "00" && dto.PromotionType.Code != "10")
            {
                strbuile.AppendFormat(isInft);
            }

            // Type "12" gets its own literal-text summary. Because of the early return at the top,
            // PromotionDetails is null or blank here, and the call runs only when it is null or
            // empty.
            if(dto.PromotionType.Code == "12")
            {
                if (string.IsNullOrEmpty(dto.PromotionDetails))
                {
                    SetPromotionDetailsValueOfSaleTrussFullGift(dto);
                }
            }
            else
            {
                //处理摘要信息  添加"……"
                if (strbuile.Length > 400)
                {
                    // Text over 400 characters is cut to 398 and given the two-character "……", so
                    // the stored value is exactly 400 long. Shorter text loses any trailing
                    // full-width commas instead.
                    dto.PromotionDetails = string.Concat(strbuile.ToString().Substring(0, 398), "……");
                }
                else
                {
                    dto.PromotionDetails = strbuile.ToString().TrimEnd('，');
                }
            }
            #endregion
            #endregion
        }
        #endregion

        #region 促销适用时段方法处理

        /// <summary>
        /// 根据页面勾选情况获取促销单时间字符串
        /// </summary>
        /// <param name="dto">促销单dto</param>
        /// <param name="sign">分隔符</param>
        /// <param name="week">时间字符串</param>
        /// <returns></returns>
        private static string GetWeekValue(SalesPromotionDTO dto, string sign, string week)
        {
            // The week list is built only when at least one day is unticked. The names come from
            // one resource string split on ';' in Monday-to-Sunday order, so that resource must
            // hold seven names. The week parameter is the starting text, and the caller passes an
            // empty string.
            if (!(dto.IsMonday && dto.IsTuesday && dto.IsWednesday && dto.IsThursday && dto.IsFriday && dto.IsSaturday && dto.IsSunday))
            {
                string[] weekdayNames = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_001").Split(';');
                if (dto.IsMonday) week += weekdayNames[0] + sign;
                if (dto.IsTuesday) week += weekdayNames[1] + sign;
                if (dto.IsWednesday) week += weekdayNames[2] + sign;
                if (dto.IsThursday) week += weekdayNames[3] + sign;
                if (dto.IsFriday) week += weekdayNames[4] + sign;
                if (dto.IsSaturday) week += weekdayNames[5] + sign;
                if (dto.IsSunday) week += weekdayNames[6] + sign;

            }
            // Removes one character, the separator after the last name. With all seven days ticked
            // the result stays empty.
            if (week.Length > 0)
            {//移出最后一个分割符
                week = week.Substring(0, week.Length - 1);
            }
            return week;
        }
        #endregion

        #region 促销详细信息方法处理

        /// <summary>
        /// 获取促销类型对应的返利方式处理  防止冲账时 促销详细信息为空
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="cashBackWay"></param>
        /// <param name="memberDiscount"></param>
        private static void GetCahsBackWayPromotionTypeValue(SalesPromotionDTO dto, ref string cashBackWay, ref string memberDiscount)
        {
            // Chooses the refund-way text by promotion type. "00" uses 009 and, when the SM Member
            // function is on, a member-discount phrase chosen by IsMemberDiscount. "01" to "04"
            // use 002 when CashBackWay.Code is "00" and 003 otherwise. "05" to "07" use 008. Any
            // other type leaves both outputs untouched.
            switch (dto.PromotionType.Code)
            {
                case "00": //整单折扣
                    cashBackWay = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_009");
                    if (ValidateHelper.IsFunctionEnable("SM", "Member"))
                    {
                        memberDiscount = dto.IsMemberDiscount ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_019") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_020");
                    }
                    break;
                case "01":
                    cashBackWay = dto.CashBackWay.Code == "00" ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_002") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_003");
                    break;
                case "02":
                    cashBackWay = dto.CashBackWay.Code == "00" ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_002") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_003");
                    break;
                case "03":
                    cashBackWay = dto.CashBackWay.Code == "00" ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_002") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_003");
                    break;
                case "04":
                    cashBackWay = dto.CashBackWay.Code == "00" ? ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_002") : ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_003");
                    break;
                case "05":
                    cashBackWay = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_008");
                    break;
                case "06":
                    cashBackWay = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_008");
                    break;
                case "07":
                    cashBackWay = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_008");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 返回不同促销类型的返利描述
        /// </summary>
        /// <returns></returns>
        private string getPromotionDesc()
        {
            // Returns the description shown in the header summary. Type "00" with an overall
            // discount rate, "07" and "12" return the header PromotionDesc. "03" joins the
            // subs-detail descriptions, and every other type, including "00" without a rate, joins
            // the detail descriptions. Deleted rows are skipped, the 013_1 separator follows each
            // description, and the last separator character is removed.
            string promotionDesc = string.Empty;
            SalesPromotionDTO dto = this.DTO;
            string promotionType = dto.PromotionType.Code;
            //为优化性能，将此处的资源多次读取，修改为一次读取
            string format = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_013_1");
            if (promotionType == "00")//整单折扣
            {
                // The rate counts as present only when it is not null and prints as a non-empty
                // string.
                if (dto.OverallDiscountRate != null && dto.OverallDiscountRate.ToString() != string.Empty)
                {
                    return dto.PromotionDesc;
                }
            }
            if (promotionType == "03")
            {
                foreach (SalesPromotionSubsDetailDTO subsDetailDTO in dto.SubsDetails)
                {
                    if (subsDetailDTO.Status == DTOStatus.Deleted)
                        continue;
                    promotionDesc += subsDetailDTO.PromotionDesc + format;
                }
            }
            else if (promotionType == "04")
            {
                foreach (SalesPromotionDetailDTO detailDTO in dto.Details)
                {
                    if (detailDTO.Status == DTOStatus.Deleted)
                        continue;
                    promotionDesc += detailDTO.PromotionDesc + format;
                }
            }
            else if (promotionType == "07")
            {
                return dto.PromotionDesc;
            }
            else if (promotionType == "12")//销售组合满赠
            {
                return dto.PromotionDesc;
            }
            else
            {
                foreach (SalesPromotionDetailDTO detailDTO in dto.Details)
                {
                    if (detailDTO.Status == DTOStatus.Deleted)
                        continue;
                    promotionDesc += detailDTO.PromotionDesc + format;
                }

                // For "11", the two fragments that setPromotionDescValue adds to each row when
                // IsMemberIntegral or IsMultipleGift is set are removed from the joined text.
                if (promotionType == "11")//销售组合单品满赠
                {
                    promotionDesc = promotionDesc.Replace(ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t1"), string.Empty)
                        .Replace(ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t2"), string.Empty);
                }
            }
            // Drops one trailing character, the last separator; an empty result stays empty.
            if (promotionDesc.Length > 0)
            {
                //移出最后一个分割符
                promotionDesc = promotionDesc.Substring(0, promotionDesc.Length - 1);
            }
            return promotionDesc;
        }


        /// <summary>
        /// 设置促销单的摘要描述。
        /// </summary>
        private void setPromotionDescValue()
        {
            // Writes PromotionDesc. For types "07", "12" and "00" with an overall rate it goes on
            // the header; for "03" on each non-deleted subs-detail row; for the other handled
            // types on each non-deleted detail row. Rates are shown times 100 with two places plus
            // "%". Quantities use the account quantity precision. Prices and amounts use the price
            // precision or are trimmed by ConvertDecmailToString.
            int percent = 100;
            SalesPromotionDTO dto = this.DTO;

            // Account option UA/QuantityPrecision gives the number of decimals for quantity
            // thresholds and is used as the width of an "f" format.
            AccInformationDTO accQuantityPrecession = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision");
            StringBuilder sbString = new StringBuilder();
            string promotionType = dto.PromotionType.Code;
            string dscFlagType = string.Empty;//优惠类型
            string strDesc = string.Empty;// 摘要描述
            string pieceMeetValue = string.Empty;//件数满足条件的描述
            string trussCode = string.Empty;//满足条件类型名称
            string meetConditionValue = string.Empty;//满足条件的值
            if (dto.MeetCondition != null)
            {
                // The meet condition and the refund way go into the templates by Name, not by
                // Code.
                trussCode = dto.MeetCondition.Name;
            }
            string cashBackWayValue = string.Empty;//返利方式的值
            string cashBackWayCode = string.Empty;//返利方式编号
            if (dto.CashBackWay != null)
            {
                cashBackWayCode = dto.CashBackWay.Name;
            }
            string discountWayValue = string.Empty;//优惠方式的值
            string lmtQtyFlagType = string.Empty;//限量类型
            string lmtQtyFlag = string.Empty;//限量范围
            string discountFlag = string.Empty;//折扣描述
            string discountValue = string.Empty;//优惠数量
            string multipleGiftDesc = string.Empty;//倍数赠送的描述
            if (dto.DiscountWay != null)
            {
                // DiscountWay.Code chooses the discount phrase for type "00" rows ("00", "01" or
                // "02").
                discountFlag = dto.DiscountWay.Code;//折扣描述
            }
            if (dto != null)
            {
                if (promotionType == "03")
                {
                    // A TrussCondition ID of "2110" selects the combination-quantity wording. Any
                    // other value, or no TrussCondition, selects the amount/quantity wording.
                    if (dto.TrussCondition != null && dto.TrussCondition.Id != null && dto.TrussCondition.Id.ToUpper() == "2110")
                    {
                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0504_PromotionDesc_02");
                        sbString.Clear();
                        #region 组合数量的情况

                        List<SalesPromotionSubsDetailDTO> subsDetailList = dto.SubsDetails;
                        foreach (SalesPromotionSubsDetailDTO subsDetailDTO in subsDetailList)//整单单品折扣存储在单身里
                        {
                            if (subsDetailDTO.Status != DTOStatus.Deleted)
                            {
                                // The buffer is cleared for each row, so each subs-detail's
                                // PromotionDesc holds only its own sentence.
                                sbString.Clear();

                                // Rate first, then amount, so the amount wins when both are set.
                                if (subsDetailDTO.DiscountRate != null && subsDetailDTO.DiscountRate.ToString() != string.Empty)
                                {
                                    decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(subsDetailDTO.DiscountRate * percent), 2);
                                    discountValue = decimalP + "%";  //将优惠值变成百分数显示 防止出现数组越界
                                }
                                if (subsDetailDTO.DiscountAmount != null && subsDetailDTO.DiscountAmount.ToString() != string.Empty)
                                {
                                    discountValue = ConvertDecmailToString(subsDetailDTO.DiscountAmount);
                                }
                                // The object list names every non-deleted detail by quantity, unit
                                // or type label, and name, joined by '+'. The same list is used
                                // for each subs-detail row.
                                SetPromotionDescValue(sbString, subsDetailDTO, dscFlagType, GetPromotionObjectNameTrussQuantity(dto, dto.Details), cashBackWayCode, discountValue);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // A CashBackWay code of "02" selects template 04 instead of 01.
                        if (dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                        {
                            dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0504_PromotionDesc_04");
                        }
                        else
                        {
                            dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0504_PromotionDesc_01");
                        }
                        #region 金额和数量的情况
                        List<SalesPromotionSubsDetailDTO> subsDetailList = dto.SubsDetails;
                        foreach (SalesPromotionSubsDetailDTO subsDetailDTO in subsDetailList)//整单单品折扣存储在单身里
                        {
                            if (subsDetailDTO.Status != DTOStatus.Deleted)
                            {
                                sbString.Clear();
                                //整单单品折扣满足条件的值和优惠方式处理
                                SetCashBackWayValueForTrussFullCashBack(subsDetailDTO, ref meetConditionValue, ref discountValue);

                                // Every subs-detail row gets the same detail-wide object list.
                                // Each row supplies its own threshold and discount through the
                                // helper above.
                                SetPromotionDescValue(sbString, subsDetailDTO, dscFlagType, GetPromotionObjectName(dto, dto.Details), trussCode, meetConditionValue, cashBackWayCode, discountValue);
                            }
                        }
                        #endregion
                    }
                    // Type "03" stops here; the per-detail loop further down does not run for it.
                    return;
                }
                else if (promotionType == "07")
                {
                    // Type "07" writes a single description on the header rather than one per row.
                    if (dto.TrussCondition != null && dto.TrussCondition.Id != null && dto.TrussCondition.Id.ToUpper() == "2110")
                    {
                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0508_PromotionDesc_03");
                        string promotionObject = GetPromotionObjectNameTrussQuantity(dto, dto.Details);
                        //处理赠送是否倍数赠送的描述
                        if (dto.IsMultipleGift)
                        {
                            multipleGiftDesc = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_028");
                        }
                        // The combination-quantity branch passes the object list, the refund-way
                        // name, the discount text and the multiple-gift phrase.
                        SetPromotionDescValue(sbString, dto, dscFlagType, promotionObject, cashBackWayCode, discountValue, multipleGiftDesc);

                        return;
                    }

                    sbString.Clear();
                    // Nullable ToString returns an empty string when there is no value, so each
                    // pair of tests rejects a missing number. The quantity is read after the
                    // amount and wins when both are set.
                    if (dto.AmountMeet.ToString() != string.Empty)
                    {
                        if (dto.AmountMeet != null)
                        {
                            meetConditionValue = ConvertDecmailToString(dto.AmountMeet);
                        }
                    }
                    if (dto.QuantityMeet.ToString() != string.Empty)
                    {
                        if (dto.QuantityMeet != null)
                        {
                            meetConditionValue = ConvertDecmailToString(dto.QuantityMeet);
                        }
                    }
                    dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0508_PromotionDesc_02");
                    string promotionObjectName = GetPromotionObjectName(dto, dto.Details);
                    //处理赠送是否倍数赠送的描述
                    if (dto.IsMultipleGift)
                    {
                        multipleGiftDesc = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_028");
                    }
                    SetPromotionDescValue(sbString, dto, dscFlagType, promotionObjectName, trussCode, meetConditionValue, multipleGiftDesc);
                    return;
                }
                else if (promotionType == "12")//销售组合满赠
                {
                    // Type "12" is handled with literal text by
                    // setPromotionDescValueOfSaleTrussFullGift.
                    setPromotionDescValueOfSaleTrussFullGift(dto);
                    return;
                }
                else if (promotionType == "00")//整单折扣
                {
                    // Type "00" with an overall rate writes one header sentence with the rate as a
                    // percentage; for example 0.85 times 100 is 85.00 before two-place formatting
                    // and "%". Without a rate, "00" falls through to per-row processing.
                    if (dto.OverallDiscountRate != null && dto.OverallDiscountRate.ToString() != string.Empty)
                    {
                        string overallDiscountRate = string.Empty;
                        decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(dto.OverallDiscountRate * percent), 2);
                        overallDiscountRate = decimalP + "%";  //将优惠值变成百分数显示
                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_02");
                        SetPromotionDescValue(sbString, dto, dscFlagType, overallDiscountRate);
                        return;
                    }
                }

                //有详细信息时根据促销类型区分不同的促销描述
                if (dto.Details != null)
                {
                    List<SalesPromotionDetailDTO> detailList = dto.Details;

                    foreach (SalesPromotionDetailDTO detailDTO in detailList)
                    {
                        if (detailDTO.Status != DTOStatus.Deleted)
                        {
                            // Cleared for each row so the previous row's text does not end up in
                            // this row's PromotionDesc.
                            sbString.Clear();

                            //返利方式为赠品时，件数满足条件的描述
                            if (promotionType == "01" && dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                            {
                                // The piece-threshold text (the count plus the unit word from
                                // resource 03) is built only for refund way "02" in the
                                // piece-based branches.
                                pieceMeetValue = detailDTO.PieceMeet.HasValue ? detailDTO.PieceMeet.ToString() : string.Empty;
                                if (!string.IsNullOrEmpty(pieceMeetValue))
                                {
                                    pieceMeetValue += ResourceHelper.GetResourceValue("PR", "PR0502_PromotionDesc_03");
                                }
                            }

                            if (promotionType == "02" || promotionType == "03")
                            {
                                if (dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                                {
                                    pieceMeetValue = detailDTO.PieceMeet.HasValue ? detailDTO.PieceMeet.ToString() : string.Empty;
                                    if (!string.IsNullOrEmpty(pieceMeetValue))
                                    {
                                        pieceMeetValue += ResourceHelper.GetResourceValue("PR", "PR0502_PromotionDesc_03");
                                    }
                                }
                            }

                            //满足条件的值处理
                            if (detailDTO.AmountMeet.ToString() != string.Empty)
                            {
                                if (detailDTO.AmountMeet != null)
                                {
                                    meetConditionValue = ConvertDecmailToString(detailDTO.AmountMeet);
                                }
                            }
                            if (detailDTO.QuantityMeet.ToString() != string.Empty)
                            {
                                if (detailDTO.QuantityMeet != null)
                                {
                                    // The quantity threshold is printed with the account quantity
                                    // precision, so 5 with precision 2 gives "5.00". An amount
                                    // threshold is trimmed by ConvertDecmailToString instead, and
                                    // the quantity wins when both are set.
                                    decimal Num = Convert.ToDecimal(detailDTO.QuantityMeet);
                                    meetConditionValue = Num.ToString("f" + accQuantityPrecession.Value);
                                }
                            }

                            //整单单品折扣满足条件的值和优惠方式处理
                            if (detailDTO.DiscountRate != null && detailDTO.DiscountRate.ToString() != string.Empty)
                            {
                                // Priority for discountValue is price over amount over rate,
                                // because each later assignment overwrites the earlier one. Amount
                                // and price use the price precision.
                                decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(detailDTO.DiscountRate * percent), 2);
                                discountValue = decimalP + "%";  //将优惠值变成百分数显示
                            }
                            if (detailDTO.DiscountAmount.ToString() != string.Empty)
                            {
                                if (detailDTO.DiscountAmount != null)
                                {
                                    discountValue = ConvertToRightDecimalString(detailDTO.DiscountAmount);
                                }
                            }
                            if (detailDTO.DiscountPrice.ToString() != string.Empty)
                            {
                                if (detailDTO.DiscountPrice != null)
                                {
                                    discountValue = ConvertToRightDecimalString(detailDTO.DiscountPrice);
                                }
                            }

                            // cashBackWayValue follows the same priority, but the price is
                            // formatted by ConvertDecmailToString, so its trailing zeros are
                            // dropped.
                            if (detailDTO.DiscountRate != null && detailDTO.DiscountRate.ToString() != string.Empty)
                            {
                                decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(detailDTO.DiscountRate * percent), 2);
                                cashBackWayValue = decimalP + "%";  //将优惠值变成百分数显示
                            }
                            if (detailDTO.DiscountAmount.ToString() != string.Empty)
                            {
                                if (detailDTO.DiscountAmount != null)
                                {
                                    cashBackWayValue = ConvertToRightDecimalString(detailDTO.DiscountAmount);
                                }
                            }
                            if (detailDTO.DiscountPrice.ToString() != string.Empty)
                            {
                                if (detailDTO.DiscountPrice != null)
                                {
                                    cashBackWayValue = ConvertDecmailToString(detailDTO.DiscountPrice);
                                }
                            }

                            //限量相关的逻辑
                            if (detailDTO.LimitedSaleQuantity != null)
                            {
                                // The daily limit is read after the total limit, so when both are
                                // set the daily wording and value are used.
                                if (detailDTO.LimitedSaleQuantity.ToString() != string.Empty)
                                {
                                    lmtQtyFlagType = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_06");
                                    lmtQtyFlag = ConvertDecmailToString(detailDTO.LimitedSaleQuantity);
                                }
                            }
                            if (detailDTO.DayLimitedSaleQuantity != null)
                            {
                                if (detailDTO.DayLimitedSaleQuantity.ToString() != string.Empty)
                                {
                                    lmtQtyFlagType = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_07");
                                    lmtQtyFlag = ConvertDecmailToString(detailDTO.DayLimitedSaleQuantity);
                                }
                            }

                            //根据不同的促销类型进行摘要描述
                            switch (promotionType)
                            {
                                // Type "00" rows: the discount phrase depends on DiscountWay.Code
                                // and is combined with the row's object name, value and limit
                                // text.
                                case "00":
                                    dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_01");
                                    if (discountFlag == "00")
                                    {
                                        discountWayValue = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_03");
                                    }
                                    else if (discountFlag == "01")
                                    {
                                        discountWayValue = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_05");
                                    }
                                    else if (discountFlag == "02")
                                    {
                                        discountWayValue = ResourceHelper.GetResourceValue("PR", "PR0501_PromotionDesc_04");
                                    }
                                    SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), discountWayValue, cashBackWayValue, lmtQtyFlagType, lmtQtyFlag);
                                    break;
                                case "01":
                                    // Type "01": refund way "02" uses the piece-threshold
                                    // sentence, with strDesc still empty at this point; other
                                    // refund ways use the amount/quantity threshold sentence.
                                    if (dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0502_PromotionDesc_02");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), strDesc, pieceMeetValue, cashBackWayCode, discountValue);
                                    }
                                    else
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0502_PromotionDesc_01");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, meetConditionValue, cashBackWayCode, discountValue);
                                    }
                                    break;
                                case "02":
                                    // Type "02" follows the "01" pattern but leaves the object
                                    // name out of the arguments.
                                    if (dto.CashBackWay != null && dto.CashBackWay.Code == "02")
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0503_PromotionDesc_02");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, strDesc, pieceMeetValue, cashBackWayCode, discountValue);
                                    }
                                    else
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0503_PromotionDesc_01");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, trussCode, meetConditionValue, cashBackWayCode, discountValue);
                                    }
                                    break;
                                case "04":
                                    // Type "04": template 02 is filled once for each non-deleted
                                    // multi-detail row with that row's object name, refund way and
                                    // discount, and the pieces are joined into one argument.
                                    dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0505_PromotionDesc_01");
                                    string additionalPrice = ResourceHelper.GetResourceValue("PR", "PR0505_PromotionDesc_02");
                                    string giftMeetCondition = string.Empty;
                                    string promotionStr = string.Empty;
                                    sbString.Clear();
                                    foreach (SalesPromotionMultDetailDTO multDetailDTO in detailDTO.MultDetails)
                                    {
                                        if (multDetailDTO.Status != DTOStatus.Deleted)
                                        {
                                            SetCashBackWayValueForWholeFullSingleDiscount(dto, multDetailDTO, ref discountValue, ref giftMeetCondition);

                                            // giftMeetCondition is the multi-detail row's object
                                            // name, set by reference in the helper just above.
                                            promotionStr += string.Format(additionalPrice, giftMeetCondition, cashBackWayCode, discountValue);
                                        }
                                    }
                                    SetPromotionDescValue(sbString, detailDTO, dscFlagType, trussCode, meetConditionValue, promotionStr);
                                    break;
                                case "05":
                                    // Types "05" and "06" take their template from the row's first
                                    // non-deleted multi-detail row, through
                                    // GetPromotionDescString. "05" includes the object name and
                                    // "06" does not.
                                    dscFlagType = GetPromotionDescString(promotionType, detailDTO);
                                    //处理赠送是否倍数赠送的描述
                                    if (dto.IsMultipleGift)
                                    {
                                        multipleGiftDesc = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_028");
                                    }
                                    SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, meetConditionValue, multipleGiftDesc);
                                    break;
                                case "06":
                                    dscFlagType = GetPromotionDescString(promotionType, detailDTO);
                                    //处理赠送是否倍数赠送的描述
                                    if (dto.IsMultipleGift)
                                    {
                                        multipleGiftDesc = ResourceHelper.GetResourceValue("PR", "PR_PromotionDetails_028");
                                    }
                                    SetPromotionDescValue(sbString, detailDTO, dscFlagType, trussCode, meetConditionValue, multipleGiftDesc);
                                    break;
                                case "10":
                                    // Type "10": the discount text comes from GetCashBackWayValue,
                                    // and IsMeetCondition decides whether the threshold value is
                                    // part of the sentence.
                                    discountValue = GetCashBackWayValue(detailDTO);
                                    if (dto.IsMeetCondition)
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0509_PromotionDesc_01");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, meetConditionValue, cashBackWayCode, discountValue);
                                    }
                                    else
                                    {
                                        dscFlagType = ResourceHelper.GetResourceValue("PR", "PR0509_PromotionDesc_02");
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, cashBackWayCode, discountValue);
                                    }
                                    break;
                                case "11":
                                    dscFlagType = GetPromotionDescString(promotionType, detailDTO);
                                    // Type "11": member points count as enabled when the SM Member
                                    // account info has a non-empty idEnablePeriod, and only then
                                    // is the member-points fragment appended. GiftItem is cast to
                                    // int for the gift count.
                                    bool EnableMemberIntegral = false;//是否启用权益值
                                    AccInformationDTO accountInfoDTO = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo("SM", "Member");
                                    if (accountInfoDTO != null)
                                    {
                                        if (accountInfoDTO.idEnablePeriod.ToString() != string.Empty || accountInfoDTO.idEnablePeriod.ToString().Length > 0)
                                        {
                                            EnableMemberIntegral = true;
                                        }
                                    }
                                    if (EnableMemberIntegral)
                                    {
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, meetConditionValue, (int)detailDTO.GiftItem.Value,
                                        (dto.IsMemberIntegral ? ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t1") : string.Empty) + (dto.IsMultipleGift ? ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t2") : string.Empty));
                                    }
                                    else
                                    {
                                        SetPromotionDescValue(sbString, detailDTO, dscFlagType, GetPromotionObjectName(dto, detailDTO), trussCode, meetConditionValue, (int)detailDTO.GiftItem.Value,
                                        (string.Empty + (dto.IsMultipleGift ? ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t2") : string.Empty)));
                                    }

                                    // An Unchanged row is flagged Updated so that its regenerated
                                    // description counts as a change to the row.
                                    if (detailDTO.Status == DTOStatus.Unchanged)
                                    {
                                        detailDTO.Status = DTOStatus.Updated;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// 按单价精度转换为字符串
        /// </summary>
        /// <param name="InputValue"></param>
        /// <returns></returns>
        private string ConvertToRightDecimalString(decimal? InputValue)
        {
            // Formats using the account's UA/PricePrecision as the width of an "f" format, so 3.5
            // with precision 2 gives "3.50". Null gives an empty string. The option is read on
            // every call.
            AccInformationDTO accPricePrecession = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "PricePrecision");
            if (InputValue != null)
            {
                return Convert.ToDecimal(InputValue).ToString("f" + accPricePrecession.Value);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the first value present in the order price, amount, rate. Price and amount use
        /// the price precision; the rate is shown as a percentage with two places. Returns empty
        /// when none is set. Used only by the type "10" branch.
        /// </summary>
        private string GetCashBackWayValue(SalesPromotionDetailDTO detailDTO)
        {
            int percent = 100; //折扣影响折扣率中会使用到 百分比
            AccInformationDTO accPricePrecession = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "PricePrecision");
            string cashBackWayValue = string.Empty;
            if (detailDTO.DiscountPrice.ToString() != string.Empty)
            {
                if (detailDTO.DiscountPrice != null)
                {
                    decimal Num = Convert.ToDecimal(detailDTO.DiscountPrice);
                    cashBackWayValue = Num.ToString("f" + accPricePrecession.Value);
                    return cashBackWayValue;
                }
            }
            if (detailDTO.DiscountAmount.ToString() != string.Empty)
            {
                if (detailDTO.DiscountAmount != null)
                {
                    decimal Num = Convert.ToDecimal(detailDTO.DiscountAmount);
                    cashBackWayValue = Num.ToString("f" + accPricePrecession.Value);
                    return cashBackWayValue;
                }
            }
            if (detailDTO.DiscountRate.ToString() != string.Empty)
            {
                if (detailDTO.DiscountRate != null)
                {
                    decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(detailDTO.DiscountRate * percent), 2);
                    cashBackWayValue = decimalP + "%";  //将优惠值变成百分数显示
                }
            }

            return cashBackWayValue;
        }
        #endregion

        #region 促销单摘要的生成

        /// <summary>
        /// Object name for one detail row, chosen by PromotionObject.Code: "00" gives the inventory
        /// name plus a batch or expiry suffix, "01" the inventory class, "02" the brand. Any other
        /// or empty code gives an empty string.
        /// </summary>
        private string GetPromotionObjectName(SalesPromotionDTO dto, SalesPromotionDetailDTO detailDTO)
        {
            string promotionObjectName = string.Empty;
            if (!string.IsNullOrEmpty(dto.PromotionObject.Code))
            {
                if (dto.PromotionObject.Code == "00")
                {
                    promotionObjectName = (detailDTO.Inventory).Name;
                    //数量单价（单品级）
                    promotionObjectName += SetPRBatchInventoryInfo(detailDTO);
                }
                if (dto.PromotionObject.Code == "01")
                {
                    promotionObjectName = (detailDTO.InventoryClass).Name;
                }
                if (dto.PromotionObject.Code == "02")
                {
                    promotionObjectName = (detailDTO.CorpBrand).Name;
                }
            }

            return promotionObjectName;
        }

        /// <summary>
        /// 数量单价（单品级）存货相关信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private string SetPRBatchInventoryInfo(SalesPromotionDetailDTO dto)
        {
            // Returns one suffix for per-batch inventory rows, checking in this order: batch
            // number, due date, a positive DueDays, then a DueDaysRate strictly between 0 and 100.
            // The first match wins, and no match gives an empty string. The rate case multiplies
            // by 100 with two decimals, so 0.25 becomes "25.00%".
            int percent = 100; //折扣影响折扣率中会使用到 百分比
            if (!string.IsNullOrEmpty(dto.Batch))
            {
                return "-批号" + dto.Batch;
            }
            else if (dto.DueDate != null && dto.DueDate != DateTime.MinValue)
            {
                // A due date equal to DateTime.MinValue is treated as no due date. The date is
                // formatted as year, month and day with literal characters between the parts.
                return string.Format("-失效日期{0:yyyy}年{0:MM}月{0:dd}日之前 ", dto.DueDate);
            }
            else if (dto.DueDays != null && dto.DueDays > 0)
            {
                return "-到期天数小于" + dto.DueDays + "天 ";
            }
            else if (dto.DueDaysRate != null && dto.DueDaysRate > 0 && dto.DueDaysRate < percent)
            {
                return "-到期天数低于" + (dto.DueDaysRate * 100).Value.ToString("#0.00") + "%";
            }
            return string.Empty;
        }

        /// <summary>
        /// Joins the names of all non-deleted detail rows with "、" and drops the last one, so two
        /// inventory rows give "A、B". The kind of name follows PromotionObject.Code, as in the
        /// single-row overload, but without the batch suffix.
        /// </summary>
        private string GetPromotionObjectName(SalesPromotionDTO dto, IEnumerable<SalesPromotionDetailDTO> list)
        {
            string promotionObjectName = string.Empty;
            foreach (SalesPromotionDetailDTO detailDTO in list)
            {
                if (detailDTO.Status != DTOStatus.Deleted && !string.IsNullOrEmpty(dto.PromotionObject.Code))
                {
                    if (dto.PromotionObject.Code == "00")
                    {
                        promotionObjectName += (detailDTO.Inventory).Name + "、";
                    }
                    if (dto.PromotionObject.Code == "01")
                    {
                        promotionObjectName += (detailDTO.InventoryClass).Name + "、";
                    }
                    if (dto.PromotionObject.Code == "02")
                    {
                        promotionObjectName += (detailDTO.CorpBrand).Name + "、";
                    }
                }
            }

            // Removes one character, the final "、".
            if (promotionObjectName.Length > 0)
            {
                //移出最后一个分割符
                promotionObjectName = promotionObjectName.Substring(0, promotionObjectName.Length - 1);
            }
            return promotionObjectName;
        }

        /// <summary>
        /// Builds the combination-quantity list. Each non-deleted row becomes its quantity, then
        /// the unit name ("00") or the 03 resource label ("01"/"02"), then the object name,
        /// followed by '+'. The last '+' is removed, so two rows produce two entries joined by one
        /// '+'.
        /// </summary>
        private string GetPromotionObjectNameTrussQuantity(SalesPromotionDTO dto, IList<SalesPromotionDetailDTO> list)
        {
            string promotionObjectName = string.Empty;
            string typeName = ResourceHelper.GetResourceValue("PR", "PR0504_PromotionDesc_03");
            foreach (SalesPromotionDetailDTO detailDTO in list)
            {
                if (detailDTO.Status != DTOStatus.Deleted && !string.IsNullOrEmpty(dto.PromotionObject.Code))
                {
                    if (dto.PromotionObject.Code == "00")
                    {
                        promotionObjectName += string.Format("{0}{1}{2}+", ConvertDecmailToString(detailDTO.TrussQuantity),
                            (detailDTO.Unit).Name, (detailDTO.Inventory).Name);
                    }
                    if (dto.PromotionObject.Code == "01")
                    {
                        promotionObjectName += string.Format("{0}{1}{2}+", ConvertDecmailToString(detailDTO.TrussQuantity),
                            typeName, (detailDTO.InventoryClass).Name);
                    }
                    if (dto.PromotionObject.Code == "02")
                    {
                        promotionObjectName += string.Format("{0}{1}{2}+", ConvertDecmailToString(detailDTO.TrussQuantity),
                            typeName, (detailDTO.CorpBrand).Name);
                    }
                }
            }

            if (promotionObjectName.Length > 0)
            {
                //移出最后一个分割符
                promotionObjectName = promotionObjectName.Substring(0, promotionObjectName.Length - 1);
            }
            return promotionObjectName;
        }

        /// <summary>
        /// Only the first non-deleted multi-detail row decides, because both branches leave the
        /// loop. If its AdditionalPrice has a value, "05"/"06" use their 01 template and "11" gets
        /// an empty string. Otherwise "05"/"06" use 02 and "11" uses the _t template. With no such
        /// row, or any other type, the result is empty.
        /// </summary>
        private string GetPromotionDescString(string promotionCode, SalesPromotionDetailDTO detailDTO)
        {
            string descStr = string.Empty;
            foreach (SalesPromotionMultDetailDTO multDetailDTO in detailDTO.MultDetails)
            {
                if (multDetailDTO.Status != DTOStatus.Deleted)
                {
                    if (multDetailDTO.AdditionalPrice.ToString() != string.Empty)
                    {
                        if (multDetailDTO.AdditionalPrice != null)
                        {
                            switch (promotionCode)
                            {
                                case "05":
                                    descStr = ResourceHelper.GetResourceValue("PR", "PR0506_PromotionDesc_01");
                                    break;
                                case "06":
                                    descStr = ResourceHelper.GetResourceValue("PR", "PR0507_PromotionDesc_01");
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    }

                    switch (promotionCode)
                    {
                        case "05":
                            descStr = ResourceHelper.GetResourceValue("PR", "PR0506_PromotionDesc_02");
                            break;
                        case "06":
                            descStr = ResourceHelper.GetResourceValue("PR", "PR0507_PromotionDesc_02");
                            break;
                        case "11":
                            descStr = ResourceHelper.GetResourceValue("PR", "PR0510_PromotionDesc_02_t");
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }

            return descStr;
        }


        /// <summary>
        /// Appends the formatted entry and stores the whole buffer on the header PromotionDesc, cut
        /// to 398 characters plus "……" when it exceeds 400. The buffer is not cleared here; callers
        /// clear it when a target should hold only its own text.
        /// </summary>
        private void SetPromotionDescValue(StringBuilder sbString, SalesPromotionDTO dto, string format, params object[] args)
        {
            sbString.AppendFormat(format, args);
            //处理摘要信息  添加"……"
            string retStrValue = sbString.ToString();
            if (sbString.Length > 400)
            {
                dto.PromotionDesc = retStrValue.Substring(0, 398) + "……";
            }
            else
            {
                dto.PromotionDesc = retStrValue;
            }
        }

        /// <summary>
        /// Builds the header summary for type "12" from literal text rather than resources. It
        /// covers the date range, the objects of up to two non-deleted rows, the threshold and gift
        /// count, and an optional discount-floor sentence. Called from setPromotionDetailsValue.
        /// </summary>
        private void SetPromotionDetailsValueOfSaleTrussFullGift(SalesPromotionDTO dto)
        {
            StringBuilder sbString = new StringBuilder();
            // Dates here use the fixed yyyy-MM-dd pattern instead of the TPDateTime formatting
            // used in the other summary.
            sbString.Append("在" + dto.BeginDate.ToString("yyyy-MM-dd") + "到" + dto.EndDate.ToString("yyyy-MM-dd") + "期间内，");

            StringBuilder sbInv1 = new StringBuilder();
            StringBuilder sbInv2 = new StringBuilder();
            int countDetail = 0;
            int detailNum = 0;
            // For each object kind, a first pass counts the non-deleted rows and a second pass
            // lists the first two of them: sbInv1 holds names only, sbInv2 holds names with
            // combination quantities.
            if (dto.PromotionObject.Code == "00")
            {
                #region 促销类型为：按存货

                foreach(SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.Inventory != null)
                        {
                            sbInv1.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + "、");

                            sbInv2.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + ConvertDecmailToString(d.TrussQuantity) + d.Unit.Name + "、");
                        }
                        // Stops after the second non-deleted row. A row without the referenced
                        // object still counts toward the two but adds no text.
                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }
                #endregion
            }
            else if (dto.PromotionObject.Code == "01")
            {
                #region 促销类型为：按存货分类

                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.InventoryClass != null)
                        {
                            sbInv1.Append(d.InventoryClass.Name + "、");
                            sbInv2.Append(d.InventoryClass.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                        }

                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }

                #endregion
            }
            else if (dto.PromotionObject.Code == "02")
            {
                #region 按销售品牌

                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.CorpBrand != null)
                        {
                            sbInv1.Append(d.CorpBrand.Name + "、");
                            sbInv2.Append(d.CorpBrand.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                        }

                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }
                #endregion
            }
            string promotionObject = sbInv1.ToString().TrimEnd('、');
            string promotionObjectNum = sbInv2.ToString().TrimEnd('、');
            // With more than two non-deleted rows a trailing "等" is added to both lists; for
            // example, four rows show the first two names plus "等".
            if(countDetail > 2)
            {
                promotionObject += "等";
                promotionObjectNum += "等";
            }
            // MeetCondition "01" is the amount threshold. "00" is a quantity threshold: with
            // TrussCondition null or "01" it uses the total quantity and the name list, and with
            // TrussCondition "00" it lists each object with its own quantity. Any other
            // combination adds no sentence.
            if (dto.MeetCondition.Code == "01")
            {
                #region  //订购金额满赠
                StringBuilder sb = new StringBuilder();
                sb.Append("组合商品");
                sb.Append(promotionObject);
                sb.Append("订购金额满");
                sb.Append(ConvertDecmailToString(dto.AmountMeet));
                if (dto.IsMultipleGift)
                {
                    sb.Append("成倍赠送");
                }
                else
                {
                    sb.Append("可赠送");
                }
                // GiftItem is cast to int to print the number of gifts.
                sb.Append(((int)dto.GiftItem.Value).ToString());
                sb.Append("件赠品。");
                sbString.Append(sb.ToString());
                #endregion
            }
            else if (dto.MeetCondition.Code == "00")
            {
                if (dto.TrussCondition == null)
                {
                    //订购数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append("组合商品");
                    sb.Append(promotionObject);
                    sb.Append("订购数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "01")
                {
                    //订购固定的组合数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append("组合商品");
                    sb.Append(promotionObject);
                    sb.Append("订购数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "00")
                {
                    StringBuilder sb = new StringBuilder();
                    //订购不固定的组合数量满赠
                    sb.Append("订购组合商品");
                    sb.Append(promotionObjectNum);
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
            }
            string descSuffix = string.Empty;
            // AboveDiscountEffect is printed with the "p" percent format, and a null value
            // converts to 0. The floor sentence is added unless that text is exactly "100.00%" or
            // "0.00%", so in a culture that prints 0.85 as "85.00%" the sentence is added.
            if (Convert.ToDecimal(dto.AboveDiscountEffect).ToString("p") != "100.00%"
                && Convert.ToDecimal(dto.AboveDiscountEffect).ToString("p") != "0.00%")
            {
                descSuffix = "促销仅对不低于" + Convert.ToDecimal(dto.AboveDiscountEffect).ToString("p")
                    + "折扣的商品有效。";
            }
            sbString.Append(descSuffix);

            // Same 400-character cap as the other summaries: 398 characters plus "……".
            if (sbString.ToString().Length > 400)
            {
                dto.PromotionDetails = sbString.ToString().Substring(0, 398) + "……";
            }
            else
            {
                dto.PromotionDetails = sbString.ToString();
            }
        }

        /// <summary>
        /// Builds PromotionTitle for type "12" only. It uses the same row selection and threshold
        /// sentences as the type "12" summary but has no date range, no discount-floor sentence and
        /// no length cap. Other types return at once and leave the title unchanged.
        /// </summary>
        private void SetPromotionTitleOfSaleTrussFullGift()
        {
            SalesPromotionDTO dto = this.DTO;
            if(dto.PromotionType.Code != "12")
            {
                return; //不是销售组合满赠则不处理。
            }
            StringBuilder sbString = new StringBuilder();
            StringBuilder sbInv1 = new StringBuilder();
            StringBuilder sbInv2 = new StringBuilder();
            int countDetail = 0;
            int detailNum = 0;
            // Same first-two-non-deleted-rows selection and "等" rule as in
            // SetPromotionDetailsValueOfSaleTrussFullGift.
            if (dto.PromotionObject.Code == "00")
            {
                #region 促销类型为：按存货

                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.Inventory != null)
                        {
                            sbInv1.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + "、");

                            sbInv2.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + ConvertDecmailToString(d.TrussQuantity) + d.Unit.Name + "、");
                        }
                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }
                #endregion
            }
            else if (dto.PromotionObject.Code == "01")
            {
                #region 促销类型为：按存货分类

                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.InventoryClass != null)
                        {
                            sbInv1.Append(d.InventoryClass.Name + "、");
                            sbInv2.Append(d.InventoryClass.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                        }

                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }

                #endregion
            }
            else if (dto.PromotionObject.Code == "02")
            {
                #region 按销售品牌

                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        countDetail++;
                    }
                }
                foreach (SalesPromotionDetailDTO d in dto.Details)
                {
                    if (d.Status != DTOStatus.Deleted)
                    {
                        detailNum++;
                        if (d.CorpBrand != null)
                        {
                            sbInv1.Append(d.CorpBrand.Name + "、");
                            sbInv2.Append(d.CorpBrand.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                        }

                        if (detailNum == 2)
                        {
                            break;
                        }
                    }
                }
                #endregion
            }
            string promotionObject = sbInv1.ToString().TrimEnd('、');
            string promotionObjectNum = sbInv2.ToString().TrimEnd('、');
            if(countDetail > 2)
            {
                promotionObject += "等";
                promotionObjectNum += "等";
            }
            if (dto.MeetCondition.Code == "01")
            {
                #region  //订购金额满赠
                StringBuilder sb = new StringBuilder();
                sb.Append("组合商品");
                sb.Append(promotionObject);
                sb.Append("订购金额满");
                sb.Append(ConvertDecmailToString(dto.AmountMeet));
                if (dto.IsMultipleGift)
                {
                    sb.Append("成倍赠送");
                }
                else
                {
                    sb.Append("可赠送");
                }
                sb.Append(((int)dto.GiftItem.Value).ToString());
                sb.Append("件赠品。");
                sbString.Append(sb.ToString());
                #endregion
            }
            else if (dto.MeetCondition.Code == "00")
            {
                if (dto.TrussCondition == null)
                {
                    //订购数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append("组合商品");
                    sb.Append(promotionObject);
                    sb.Append("订购数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "01")
                {
                    //订购固定的组合数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append("组合商品");
                    sb.Append(promotionObject);
                    sb.Append("订购数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "00")
                {
                    StringBuilder sb = new StringBuilder();
                    //订购不固定的组合数量满赠
                    sb.Append("订购组合商品");
                    sb.Append(promotionObjectNum);
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("可赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");
                    sbString.Append(sb.ToString());
                }
            }

            // Overwritten on every create and update of a type "12" voucher. It is empty when
            // MeetCondition matches none of the branches.
            dto.PromotionTitle = sbString.ToString();
        }

        /// <summary>
        /// Header PromotionDesc for type "12". Unlike the summary and title builders, it takes the
        /// first two rows by index whatever their status, and adds "等" when the list holds more
        /// than two rows counting deleted ones.
        /// </summary>
        private void setPromotionDescValueOfSaleTrussFullGift(SalesPromotionDTO dto)
        {
            StringBuilder sbString = new StringBuilder();
            //第一部分
            StringBuilder sbInv1 = new StringBuilder();
            //第二部分
            StringBuilder sbInv2 = new StringBuilder();
            if (dto.PromotionObject.Code == "00")
            {
                #region 促销类型为：按存货

                int detailLen = dto.Details.Count;
                for (int i = 0; i < detailLen; i++)
                {
                    SalesPromotionDetailDTO d = dto.Details[i];
                    if (d.Inventory != null)
                    {
                        sbInv1.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + "、");

                        sbInv2.Append(d.Inventory.Name + SetPRBatchInventoryInfo(d) + ConvertDecmailToString(d.TrussQuantity) + d.Unit.Name + "、");
                    }
                    // i == 1 is the second row, so at most two rows are read.
                    if (i == 1)
                    {
                        //只处理前两条
                        break;
                    }

                }
                #endregion
            }
            else if (dto.PromotionObject.Code == "01")
            {
                #region 促销类型为：按存货分类

                int detailLen = dto.Details.Count;
                for (int i = 0; i < detailLen; i++)
                {
                    SalesPromotionDetailDTO d = dto.Details[i];
                    if (d.InventoryClass != null)
                    {
                        sbInv1.Append(d.InventoryClass.Name + "、");
                        sbInv2.Append(d.InventoryClass.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                    }

                    if (i == 1)
                    {
                        //只处理前两条
                        break;
                    }
                }

                #endregion
            }
            else if (dto.PromotionObject.Code == "02")
            {
                #region 按销售品牌

                int detailLen = dto.Details.Count;
                for (int i = 0; i < detailLen; i++)
                {
                    SalesPromotionDetailDTO d = dto.Details[i];
                    if (d.CorpBrand != null)
                    {
                        sbInv1.Append(d.CorpBrand.Name + "、");
                        sbInv2.Append(d.CorpBrand.Name + "数量" + ConvertDecmailToString(d.TrussQuantity) + "、");
                    }

                    if (i == 1)
                    {
                        //只处理前两条
                        break;
                    }
                }
                #endregion
            }


            //第一部分
            string promotionObject = sbInv1.ToString().TrimEnd('、');
            //第二部分
            string promotionObjectNum = sbInv2.ToString().TrimEnd('、');

            //详细超过两条时在后面再拼接“等”
            int detailsCount = dto.Details.Count;
            // Uses Details.Count, which includes rows marked Deleted.
            if (detailsCount > 2)
            {
                promotionObject += "等";
                promotionObjectNum += "等";
            }

            // Same threshold branches as the summary, but the object list comes first and the verb
            // text differs.
            if (dto.MeetCondition.Code == "01")
            {
                #region  //订购金额满赠   
                StringBuilder sb = new StringBuilder();
                sb.Append(promotionObject);
                sb.Append("商品组合金额满");
                sb.Append(ConvertDecmailToString(dto.AmountMeet));
                if (dto.IsMultipleGift)
                {
                    sb.Append("成倍赠送");
                }
                else
                {
                    sb.Append("赠送");
                }
                sb.Append(((int)dto.GiftItem.Value).ToString());
                sb.Append("件赠品");

                sbString.Append(sb.ToString());
                #endregion
            }
            else if (dto.MeetCondition.Code == "00")
            {
                if (dto.TrussCondition == null)
                {
                    //订购数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append(promotionObject);
                    sb.Append("商品组合数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");

                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "01")
                {
                    //订购固定的组合数量满赠
                    StringBuilder sb = new StringBuilder();
                    sb.Append(promotionObject);
                    sb.Append("商品组合数量满");
                    sb.Append(ConvertDecmailToString(dto.QuantityMeet));
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");

                    sbString.Append(sb.ToString());
                }
                else if (dto.TrussCondition.Code == "00")
                {
                    StringBuilder sb = new StringBuilder();
                    //订购不固定的组合数量满赠
                    sb.Append(promotionObjectNum);
                    sb.Append("商品组合");
                    if (dto.IsMultipleGift)
                    {
                        sb.Append("成倍赠送");
                    }
                    else
                    {
                        sb.Append("赠送");
                    }
                    sb.Append(((int)dto.GiftItem.Value).ToString());
                    sb.Append("件赠品。");

                    sbString.Append(sb.ToString());
                }
            }
            //处理摘要信息  添加"……"
            if (sbString.ToString().Length > 400)
            {
                // Capped at 400 characters: 398 characters plus "……".
                dto.PromotionDesc = sbString.ToString().Substring(0, 398) + "……";
            }
            else
            {
                dto.PromotionDesc = sbString.ToString();
            }
        }

        /// <summary>
        /// Detail-row counterpart of the header overload. It does the same append and 400-character
        /// cut and stores the result on the row's PromotionDesc.
        /// </summary>
        private void SetPromotionDescValue(StringBuilder sbString, SalesPromotionDetailDTO detailDTO, string format, params object[] args)
        {
            sbString.AppendFormat(format, args);

            //处理摘要信息  添加"……"
            string retStrValue = sbString.ToString();
            if (sbString.Length > 400)
            {
                detailDTO.PromotionDesc = retStrValue.Substring(0, 398) + "……";
            }
            else
            {
                detailDTO.PromotionDesc = retStrValue;
            }
        }

        /// <summary>
        /// Subs-detail counterpart with the same append and cut rule, used only for type "03".
        /// </summary>
        private void SetPromotionDescValue(System.Text.StringBuilder sbString, Ufida.T.PR.DTO.SalesPromotionSubsDetailDTO subsDetailDTO, string format, params object[] args)
        {
            sbString.AppendFormat(format, args);
            //处理摘要信息  添加"……"
            string retStrValue = sbString.ToString();
            if (sbString.Length > 400)
            {
                subsDetailDTO.PromotionDesc = retStrValue.Substring(0, 398) + "……";
            }
            else
            {
                subsDetailDTO.PromotionDesc = retStrValue;
            }
        }

        /// <summary>
        /// Fills the threshold and discount texts for one subs-detail row. For the threshold, the
        /// piece count beats quantity, which beats amount, because later assignments overwrite;
        /// quantity uses the account quantity precision and pieces print as stored. The discount is
        /// the rate as a percentage unless an amount is present. Values missing on the row leave
        /// the caller's strings as they were.
        /// </summary>
        private void SetCashBackWayValueForTrussFullCashBack(SalesPromotionSubsDetailDTO subsDetailDTO, ref string meetConditionValue, ref string cashBackWayValue)
        {
            int percent = 100; //折扣影响折扣率中会使用到 百分比
            AccInformationDTO accQuantityPrecession = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision");
            //满足条件的值和优惠方式处理
            if (subsDetailDTO.AmountMeet.ToString() != string.Empty)
            {
                if (subsDetailDTO.AmountMeet != null)
                {
                    meetConditionValue = ConvertDecmailToString(subsDetailDTO.AmountMeet);
                }
            }
            if (subsDetailDTO.QuantityMeet.ToString() != string.Empty)
            {
                if (subsDetailDTO.QuantityMeet != null)
                {
                    decimal Num = Convert.ToDecimal(subsDetailDTO.QuantityMeet);
                    meetConditionValue = Num.ToString("f" + accQuantityPrecession.Value);
                }
            }
            if (subsDetailDTO.PieceMeet.ToString() != string.Empty)
            {
                if (subsDetailDTO.PieceMeet != null)
                {
                    if (subsDetailDTO.PieceMeet != null)
                    {
                        meetConditionValue = subsDetailDTO.PieceMeet.ToString();
                    }
                }
            }

            if (subsDetailDTO.DiscountRate != null && subsDetailDTO.DiscountRate.ToString() != string.Empty)
            {
                decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(subsDetailDTO.DiscountRate * percent), 2);
                cashBackWayValue = decimalP + "%";  //将优惠值变成百分数显示
            }
            if (subsDetailDTO.DiscountAmount != null && subsDetailDTO.DiscountAmount.ToString() != string.Empty)
            {
                cashBackWayValue = ConvertDecmailToString(subsDetailDTO.DiscountAmount);
            }
        }

        /// <summary>
        /// For one multi-detail row, sets the discount text (amount beats rate) and the object name
        /// chosen by PromotionObject.Code. An empty code, or a value that is not set, leaves the
        /// referenced string unchanged.
        /// </summary>
        private void SetCashBackWayValueForWholeFullSingleDiscount(SalesPromotionDTO dto, SalesPromotionMultDetailDTO multDetailDTO, ref string cashBackWayValue, ref string promotionObjectName)
        {
            int percent = 100; //折扣影响折扣率中会使用到 百分比
            if (multDetailDTO.DiscountRate != null && multDetailDTO.DiscountRate.ToString() != string.Empty)
            {
                decimal? decimalP = SCMFormat.FormatDecimal((decimal?)(multDetailDTO.DiscountRate * percent), 2);
                cashBackWayValue = decimalP + "%";  //将优惠值变成百分数显示
            }
            if (multDetailDTO.DiscountAmount != null && multDetailDTO.DiscountAmount.ToString() != string.Empty)
            {
                cashBackWayValue = ConvertDecmailToString(multDetailDTO.DiscountAmount);
            }
            //根据绑定对象的选择情况来进行服务绑定对象的对象确定
            if (!string.IsNullOrEmpty(dto.PromotionObject.Code))
            {
                if (dto.PromotionObject.Code == "00")
                {
                    promotionObjectName = (multDetailDTO.Inventory).Name;
                }
                if (dto.PromotionObject.Code == "01")
                {
                    promotionObjectName = (multDetailDTO.InventoryClass).Name;
                }
                if (dto.PromotionObject.Code == "02")
                {
                    promotionObjectName = (multDetailDTO.CorpBrand).Name;
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs the base checks, then fills the parent link on multi-detail rows. OnCreating and
        /// OnUpdating call it after building the texts.
        /// </summary>
        protected override void Validate()
        {
            base.Validate();
            //自动补充属性信息
            AutoComplementProperty();
        }

        /// <summary>
        /// 自动补充属性信息
        /// </summary>
        public void AutoComplementProperty()
        {
            // Copies each non-deleted detail's IdsalesPromotionDTO onto its non-deleted
            // multi-detail rows so they point to the same promotion when saved.
            foreach (SalesPromotionDetailDTO detailDTO in this.DTO.Details)
            {
                if (detailDTO.Status != DTOStatus.Deleted)
                {
                    foreach (SalesPromotionMultDetailDTO multDetailDTO in detailDTO.MultDetails)
                    {
                        if (multDetailDTO.Status != DTOStatus.Deleted)
                        {
                            multDetailDTO.IdsalesPromotionDTO = detailDTO.IdsalesPromotionDTO;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// <para>重写父类中的获取符合条件的首条dto方法。</para>
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override SalesPromotionDTO FindFirst(out int totalCount, SalesPromotionDTO dto, string whereOql, int standandLevel)
        {
            // Loads through the base and resolves reference properties for display. For type "00"
            // it hides detail rows with no bound object, and it flattens member types. The type
            // check uses the query DTO passed in, not the loaded one.
            SalesPromotionDTO dtoFirst = base.FindFirst(out totalCount, dto, whereOql, standandLevel);

            // The second argument is passed as null, in the same way in every Find method of this
            // class.
            SyncReferenceHelper.SyncReferenceProperty(dtoFirst, null);

            if (dto.PromotionType.Code == "00")
            {
                this.SingleDicountNullDetailNotShow(dtoFirst);
            }
            SetMemberType(ref dtoFirst);
            return dtoFirst;
        }

        /// <summary>
        /// <para>重写父类中的获取符合条件的最后一条的dto方法。</para>
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override SalesPromotionDTO FindLast(out int totalCount, SalesPromotionDTO dto, string whereOql, int standandLevel)
        {
            // Same post-processing as FindFirst, applied to the last matching voucher.
            SalesPromotionDTO dtoLast = base.FindLast(out totalCount, dto, whereOql, standandLevel);

            SyncReferenceHelper.SyncReferenceProperty(dtoLast, null);

            if (dto.PromotionType.Code == "00")
            {
                this.SingleDicountNullDetailNotShow(dtoLast);
            }
            SetMemberType(ref dtoLast);
            return dtoLast;
        }

        /// <summary>
        /// <para>重写父类中的获取符合条件的下一条dto方法。</para>
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="currentIndex"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override SalesPromotionDTO FindNext(out int totalCount, SalesPromotionDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // Same post-processing as FindFirst. currentIndex comes straight from the base.
            SalesPromotionDTO dtoNext = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);

            SyncReferenceHelper.SyncReferenceProperty(dtoNext, null);

            if (dto.PromotionType.Code == "00")
            {
                this.SingleDicountNullDetailNotShow(dtoNext);
            }
            SetMemberType(ref dtoNext);
            return dtoNext;
        }

        /// <summary>
        /// <para>重写父类中的获取符合条件的上一条dto方法。</para>
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="currentIndex"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override SalesPromotionDTO FindPrevious(out int totalCount, SalesPromotionDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // Same post-processing as FindFirst, applied to the previous voucher.
            SalesPromotionDTO dtoPrevious = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);

            SyncReferenceHelper.SyncReferenceProperty(dtoPrevious, null);

            if (dto.PromotionType.Code == "00")
            {
                this.SingleDicountNullDetailNotShow(dtoPrevious);
            }
            SetMemberType(ref dtoPrevious);
            return dtoPrevious;
        }

        /// <summary>
        /// <para>删除促销单详细信息中绑定对象为空的记录。</para>
        /// </summary>
        /// <param name="dto"></param>
        private void SingleDiscountDelNullDetail(SalesPromotionDetailDTO dto)
        {
            string deleteSql = string.Empty;
            // Deletes from PR_SalesPromotion_b every row of this detail's promotion that has no
            // inventory, inventory class or brand, not only the given row. The promotion ID is
            // quoted with its single quotes doubled.
            deleteSql = string.Format("delete from PR_SalesPromotion_b where idSalesPromotionDTO='{0}' and idinventory is null and idinventoryclass is null and corpbrand is null", Convert.ToString(dto.IdsalesPromotionDTO).Replace("'", "''"));
            DBSessionFactory.getDBSession().executeNonQuery(deleteSql);
        }

        /// <summary>
        /// 明细中没有绑定对象的记录不需要显示在前台界面上。
        /// </summary>
        /// <param name="dtoR">dto.</param>
        private void SingleDicountNullDetailNotShow(SalesPromotionDTO dtoR)
        {

            // A null DTO or a null detail list is left alone.
            if (dtoR == null
                || dtoR.Details == null)
            {
                return;
            }
            // A single row without a bound object is only removed from the list, and the database
            // is not touched. After Clear the count is 0, so the next block does not run.
            if (dtoR.Details.Count == 1
                && dtoR.Details[0].InventoryClass == null
                && dtoR.Details[0].Inventory == null
                && dtoR.Details[0].CorpBrand == null)
            {
                dtoR.Details.Clear();
            }

            if (dtoR.Details.Count > 1)
            {
                // With several rows, every unbound row is deleted in the database and removed from
                // the list. Walking from the end keeps the indexes of rows not yet visited valid
                // after each Remove.
                for (int i = dtoR.Details.Count; i > 0; i--)
                {
                    if (dtoR.Details[i - 1].InventoryClass == null
                        && dtoR.Details[i - 1].Inventory == null
                        && dtoR.Details[i - 1].CorpBrand == null)
                    {
                        this.SingleDiscountDelNullDetail(dtoR.Details[i - 1]);
                        dtoR.Details.Remove(dtoR.Details[i - 1]);
                    }
                }
            }
        }

        public SalesPromotionDTO FindById(object id, bool includeAssociation)
        {
            // Loads with StandardLevel 2 and includes associations only when asked. Returns null
            // when the result is not a SalesPromotionDTO.
            OqlCommand oql = new OqlCommand
            {
                IncludeAssociation = includeAssociation,
                StandardLevel = 2,
            };
            EAP.Domains.DTO dto = dtoPersister.SearchByID(new SalesPromotionDTO(), id, oql);
            return dto as SalesPromotionDTO;
        }

        /// <summary>
        /// 重写bizEntity.findbyid方法
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>

        public override SalesPromotionDTO FindById(object id)
        {
            // Loads without associations, then applies the same display processing as the Find
            // overrides. Here the type check uses the loaded DTO.
            SalesPromotionDTO dtoR= FindById(id, false);
            SyncReferenceHelper.SyncReferenceProperty(dtoR, null); //外键输出类似Code/Name形式
            if (dtoR.PromotionType.Code == "00")
            {
                this.SingleDicountNullDetailNotShow(dtoR);
            }
            SetMemberType(ref dtoR);
            return dtoR;
        }

        /// <summary>
        /// 促销单打印时，更新打印次数
        /// </summary>
        /// <param name="dto"></param>
        public override void AddPrintCount(SalesPromotionDTO dto)
        {
            // Increments PrintCount directly in the table, treating NULL as 0, so the first print
            // stores 1. The ID is quoted with single quotes doubled. The DTO in memory is not
            // changed.
            string sql = @"update PR_SalesPromotion set PrintCount = isnull(PrintCount,0) + 1 where id = '{0}'";
            sql = string.Format(sql, Convert.ToString(dto.ID).Replace("'", "''"));
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }

        /// <summary>
        /// PR单据会员类型显示处理
        /// </summary>
        /// <param name="dtoR"></param>
        private void SetMemberType(ref SalesPromotionDTO dtoR)
        {
            // For types other than "10", "11" and "12", writes every member-type row as
            // "ID,Code,Name" with ';' between rows; for example, two rows give
            // "id1,code1,name1;id2,code2,name2". A null DTO is skipped, and the passed-in
            // variable's DTO is changed in place.
            if (dtoR != null)
            {
                if (dtoR.PromotionType.Code != "10" &&
                        dtoR.PromotionType.Code != "11" &&
                        dtoR.PromotionType.Code != "12" &&
                        dtoR.MemberTypes != null)
                {
                    string memberTypes = string.Empty;
                    for (int i = 0; i < dtoR.MemberTypes.Count; i++)
                    {
                        SalesPromotionMemberTypeDTO memberDto = dtoR.MemberTypes[i];
                        // The last row gets no trailing ';'.
                        if (i == dtoR.MemberTypes.Count - 1)
                        {
                            memberTypes += string.Format("{0},{1},{2}", memberDto.MemberType.ID, memberDto.MemberType.Code, memberDto.MemberType.Name);
                        }
                        else
                        {
                            memberTypes += string.Format("{0},{1},{2};", memberDto.MemberType.ID, memberDto.MemberType.Code, memberDto.MemberType.Name);
                        }
                    }
                    dtoR.MemberType = memberTypes;
                }
            }
        }

        public override int FindTotalCount(SalesPromotionDTO dto, string whereOql)
        {
            // The type filter is put in front and followed by " AND ", so whereOql must be a
            // condition that can follow it. Single quotes in the type ID are doubled.
            string strWhere = string.Format(" SalesPromotionDTO.PromotionType= '{0}' AND ", Convert.ToString(dto.PromotionType.Id).Replace("'", "''"));
            strWhere = strWhere + whereOql;
            return base.FindTotalCount(dto, strWhere);
        }

        /// <summary>
        /// 将对象转换为需要的decimal 类型
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string ConvertDecmailToString(object obj)
        {
            // Parses the value's string form as a decimal, using 0 when it is null or does not
            // parse, and removes insignificant zeros. For example 12.500 gives "12.5"; 100.00 is
            // trimmed to "100." and then loses the point, giving "100"; 0.00 gives "0".
            string result = string.Empty;
            decimal convertStr = 0.0M;
            Decimal.TryParse(Convert.ToString(obj), out convertStr);
            result = convertStr.ToString();
            // Trim removes zeros at both ends, so an integer part of "0" is put back by hand: 0.50
            // becomes "0" plus ".5". A value without a point is returned unchanged, so 100 stays
            // "100".
            if (result.Contains("."))
            {
                string InitStr = result.Split('.')[0];
                if (InitStr == "0")
                {
                    result = InitStr + result.Trim(new char[] { '0' });
                }
                else
                {
                    result = result.Trim(new char[] { '0' });
                }
            }
            // A value that ends in the point after trimming loses it.
            if (".".Equals(result.Substring(result.Length - 1, 1)))
            {
                result = result.Remove(result.Length - 1, 1);
            }
            return result;
        }

        /// <summary>
        /// 获取销售组合满赠对应的枚举项ID。
        /// </summary>
        /// <returns></returns>
        public static string GetSaleTrussFullGiftTypeId()
        {
            // Looks up in eap_EnumItem the ID of the item with the fixed idEnum and name. Returns
            // an empty string when no row, a NULL or an empty value comes back.
            string sql = string.Format(" select top 1 ID from eap_EnumItem where idEnum='{0}' and [Name]='销售组合满赠' ", "392");
            object id = DBSessionFactory.getDBSession().findValue(sql);
            if (id != null && id != DBNull.Value && !string.IsNullOrEmpty(id.ToString()))
            {
                return id.ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
