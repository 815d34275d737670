/*
 * Computes loyalty points for members on sales invoices and sales delivery notes, and answers
 * several member-related checks. CalculateMemberIntergral collects the document's lines and loads
 * the member type. It hands each eligible line to CalculatePerDetailIntegral, which picks a points
 * rate from item, class or brand rules, from new-product rules, or from the general rule. The
 * summed points are scaled by the largest applicable multiplier from
 * CalculateMemberIntegralMultiples and cut to the configured number of decimals, with account
 * options read through optionService deciding decimal keeping and which rate wins. Other methods
 * check member states for a search plan or for selected ids, test whether ids belong to aggregated
 * members, and forward relation and paging queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.ME.BE;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.AA.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.AA.DR;
using Ufida.T.DR.Base;
using Ufida.T.PR.DTO;
using Ufida.T.PR.Interface;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// Business process for the MemberIntegral entity with MemberDTO as its transfer type; the two
    /// service fields below are resolved once per instance and shared by the point calculation
    /// helpers.
    /// </summary>
    public class MemberIntegralBP : BusinessVoucherBpBase<MemberIntegral, MemberDTO>
    {
        /// <summary>
        /// Used by FindInvClassParentId, which calls FindById once per level while climbing the
        /// class tree.
        /// </summary>
        private IInventoryClassService invClassService = ServiceFactory.getService<IInventoryClassService>();
        /// <summary>
        /// Read in CalculateMemberIntergral for the decimal settings, and in
        /// CalculatePerDetailIntegral once per counted line for the rate priority option.
        /// </summary>
        private IAccountOptionService optionService = ServiceFactory.getService<IAccountOptionService>();

        /// <summary>
        /// 由关联关系取得的积分数据
        /// </summary>
        /// <param name="sourceVoucherID"></param>
        /// <param name="sourceVoucherCode"></param>
        /// <param name="selectFields"></param>
        /// <param name="orderField"></param>
        /// <param name="relationPosition"></param>
        /// <param name="beginValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        public EAP.Data.UFTable FindByRelation(string sourceVoucherID, string sourceVoucherCode, string selectFields, string orderField, int relationPosition, string beginValue, string endValue)
        {
            // Passes every argument straight to the facade and returns its table unchanged.
            return new UA.ME.FindMemberIntegralFacade().FindByRelation(sourceVoucherID, sourceVoucherCode, selectFields, orderField, relationPosition, beginValue, endValue);
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="totalPage"></param>
        /// <param name="whereOql"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="selectedFields"></param>
        /// <param name="aggregateFields"></param>
        /// <returns></returns>
        public override EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Forwards to the base paging query unchanged; totalCount and totalPage are filled by
            // the base implementation.
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
        /// <summary>
        /// 会员状态：全部数据【现只检查了列表中的数据】，其实检查表的全部数据时间维度太长；检查列表中的数据在用户操作一段时间后可能列表中的数据被修改了；
        /// 加上本方法基本上用不到，故先这样；如果以后要改为表数据，引用当前开放平台上的 DS DataSource->MemberStateAllDataCheck
        /// </summary>
        /// <param name="searchStyle"></param>
        /// <returns></returns>
        public bool MemberStateAllDataCheck(SearchStyle searchStyle)
        {
            // The where clause comes from the user's current search plan for the member integral
            // list, so the check covers only the rows that plan selects at call time.
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            IMember member = ServiceFactory.getService<IMember>();
            string whereOql = searchService.GetCurrentSearchPlanSQLWhere("AADR_MemberIntegralList", searchStyle);
            var members = member.FindList("ID,Code,MemberState,ts", whereOql);
            // Returns true at the first member whose state id differs from "1636", compared
            // ignoring case; an empty result, or all members in that state, gives false.
            foreach (MemberDTO i in members)
            {
                if (string.Compare(i.MemberState.Id, "1636", true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 会员状态：选中项
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="searchStyle"></param>
        /// <returns>1636，正常</returns>
        public bool MemberStateSelectDataCheck(string[] ids, SearchStyle searchStyle)
        {
            IMember member = ServiceFactory.getService<IMember>();
            // Loads each id one at a time and stops at the first member whose state id is not
            // "1636"; an empty ids array returns false without any lookup.
            foreach (string id in ids)
            {
                if (string.Compare(member.FindById("ID,Code,MemberState,ts", id).MemberState.Id, "1636", true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        #region 【积分计算】
        /// <summary>
        /// 【积分计算】，计算销售发票或销货单的会员积分
        /// </summary>
        /// <param name="dto">销售单据</param>
        /// <returns></returns>
        public decimal CalculateMemberIntergral(SADTO dto)
        {
            // Lines are gathered into the shared SaDetailDTO base type so one summation works for
            // both invoice and delivery lines; any other SADTO subtype earns no points.
            List<SaDetailDTO> details = new List<SaDetailDTO>();
            if (dto is SaleInvoiceDTO)
            {
                foreach (SaleInvoiceDetailDTO p in ((SaleInvoiceDTO)dto).SaleInvoiceDetails)
                {
                    details.Add(p as SaDetailDTO);
                }
            }
            else if (dto is SaleDeliveryDTO)
            {
                foreach (SaleDeliveryDetailDTO p in ((SaleDeliveryDTO)dto).SaleDeliveryDetails)
                {
                    details.Add(p as SaDetailDTO);
                }
            }
            else
                return 0;

            // A document without a member earns zero points; lines of an unsupported document type
            // have already returned zero above.
            if (dto.IdMember == null || string.IsNullOrEmpty(dto.IdMember.ToString()))
                return 0;
            // Null thresholds and points on the member type are replaced with 0 so that later
            // comparisons and the zero guard in CalculatePerDetailIntegral work on plain numbers.
            MemberTypeDTO memberType = ServiceFactory.getService<IMemberType>().FindById(dto.Member.IdmemberType);
            memberType.GeneraIIntegral = memberType.GeneraIIntegral.HasValue ? memberType.GeneraIIntegral : 0;
            memberType.GeneralAmount = memberType.GeneralAmount.HasValue ? memberType.GeneralAmount : 0;
            memberType.NewproIntegral = memberType.NewproIntegral.HasValue ? memberType.NewproIntegral : 0;
            memberType.NewproAmount = memberType.NewproAmount.HasValue ? memberType.NewproAmount : 0;
            // The member type must be attached here because CalculateMemberIntegralMultiples reads
            // member.MemberType rather than loading it itself.
            dto.Member.MemberType = memberType;
            LogContext.MemberLog.Info(String.Format("计算积分的会员类型信息：{0},单据日期：{1}", JsonConvert.SerializeObject(memberType), dto.VoucherDate));
            // Member types with IsIntegral off earn nothing, and no multiplier or line work is
            // done.
            if (!memberType.IsIntegral)
                return 0;
            // The multiplier is found once for the whole document and applied only to the total,
            // at the truncation step below.
            decimal multiples = this.CalculateMemberIntegralMultiples(dto.VoucherDate, dto.Member);
            LogContext.MemberLog.Info(String.Format("计算积分的倍数：{0}", multiples));
            // This sum holds unrounded per-line points, so fractions from different lines add up
            // before any truncation.
            decimal result = CalculateAllDetailMemberIntegral(details, memberType, dto.Code);
            LogContext.MemberLog.Info(String.Format("计算积分的数值：{0}", result));
            // Precision stays 0 unless both options exist, the precision value is not empty, and
            // the keep-decimals flag trimmed equals "1"; otherwise points end up as whole numbers.
            int precision = 0;
            AccInformationDTO isKeepDecimals = optionService.GetAccountInfo("ME", "MEIntegralKeepDecimal");
            AccInformationDTO keepDecimalsPrecision = optionService.GetAccountInfo("ME", "MEIntegralKeepDecimalPrecision");
            if (isKeepDecimals != null && keepDecimalsPrecision != null && !string.IsNullOrEmpty(keepDecimalsPrecision.Value))
            {
                precision = isKeepDecimals.Value.Trim() == "1" ? Convert.ToInt32(keepDecimalsPrecision.Value) : 0;
            }

            // The scale factor is 10 to the power of precision, for example 100 for precision 2
            // and 1 for precision 0.
            int calculatePred = Convert.ToInt32(Math.Pow(10, precision));
            // Truncates rather than rounds: the product is scaled up, its string form is cut at
            // the decimal point, and the integer part is scaled back. Example: sum 5.1218,
            // multiplier 2, precision 2 gives 10.2436 × 100 = 1024.36, cut to 1024, then 10.24;
            // with precision 0 it would be 10.
            result = Math.Round(Convert.ToDecimal((result * multiples * calculatePred).ToString().Split('.')[0]) / calculatePred, precision, MidpointRounding.AwayFromZero);
            LogContext.MemberLog.Info(String.Format("计算积分的总积分：{0}", result));

            return result;
        }

        /// <summary>
        /// 销售订单、发票等所有商品原价明细求和，获得可计算积分的总额，重载
        /// </summary>
        /// <param name="details">所有商品原价的明细数据</param>
        /// <param name="memberType">会员类型对应的计算积分数据</param>
        /// <returns></returns>
        private decimal CalculateAllDetailMemberIntegral(List<SaDetailDTO> details, MemberTypeDTO memberType, string code)
        {
            // A line counts as full price only when its DiscountRate equals exactly 1; with
            // OnlyInitPriceIntegral on, any other rate skips the line.
            int fullPrice = 1;
            decimal intergral = 0;
            // Each line is logged before filtering, so the log shows skipped lines as well as
            // those that earned points.
            foreach (var detail in details)
            {
                //记录积分明细
                LogContext.MemberLog.Warn("积分计算的具体明细参数：表头Code:" + code + "," +
                                        string.Format("DiscountRate:{0},", detail.DiscountRate) +
                                        string.Format("IsPresent:{0},", detail.IsPresent) +
                                        string.Format("Status:{0},", detail.Status) +
                                        string.Format("PromotionVoucherIds:{0},", detail.GetFieldValue("PromotionVoucherIds")) +
                                        string.Format("IsMemberIntegral:{0},", detail.GetFieldValue("IsMemberIntegral")) +
                                        string.Format("TaxAmount:{0};", detail.TaxAmount)
                                        + "商品参数：" +
                                        string.Format("{0}|{1}|{2}|{3}", detail.Inventory.ID, detail.Inventory.IdinventoryClass, JsonConvert.SerializeObject(detail.Inventory.ProductInfo), detail.Inventory.IsNew));

                //“积分只按初始单价计算”开关打开，过滤非初始单价商品
                if (memberType.OnlyInitPriceIntegral && detail.DiscountRate != fullPrice)
                    continue;

                //销售赠送的商品不参与计算
                //促销的赠送品不参与积分计算
                if (!detail.IsPresent && detail.Status != DTOStatus.Delete)
                {
                    // A non-present, non-deleted line is counted when it has no promotion ids
                    // (null or empty), or when its IsMemberIntegral field does not read "False"; a
                    // line tied to a promotion that turns member points off is skipped.
                    if (detail.GetFieldValue("PromotionVoucherIds") == null ||
                        detail.GetFieldValue("PromotionVoucherIds").Equals(string.Empty) ||
                        !(detail.GetFieldValue("PromotionVoucherIds").ToString() != string.Empty) || //已无促销单，但字段残存单据ID
                        !(detail.GetFieldValue("IsMemberIntegral").ToString() == "False")
                                                                                                    /*此字段修改为保存BOOL值（原保存促销单ID）*/
                        )
                    {
                        // A missing original tax-inclusive amount counts as 0, so that line adds
                        // nothing.
                        decimal origTaxAmount = !detail.OrigTaxAmount.HasValue ? 0 : Convert.ToDecimal(detail.OrigTaxAmount);
                        intergral += CalculatePerDetailIntegral(memberType, detail.Inventory, origTaxAmount);
                    }
                }
            }
            return intergral;
        }

        /// <summary>
        /// 计算积分。
        /// </summary>
        /// <param name="memberType">会员类型对应的计算积分数据</param>
        /// <param name="inventory">当前商品</param>
        /// <param name="origTaxAmount">原价含税金额</param>
        public decimal CalculatePerDetailIntegral(MemberTypeDTO memberType, InventoryDTO inventory, decimal origTaxAmount)
        {
            decimal amount = 0, integral = 0;

            decimal detailInventoryAmount = 0, detailInventoryIntegral = 0;
            // All three candidate rates are computed for every line before one is chosen.
            MathDetailInventoryEachIntegral(memberType, inventory, out detailInventoryAmount, out detailInventoryIntegral);

            decimal newInventoryAmount = 0, newInventoryIntegral = 0;
            MathNewInventoryEachIntegrals(memberType, inventory, out newInventoryAmount, out newInventoryIntegral);

            decimal commInventoryAmount = 0, commInventoryIntegral = 0;
            MathCommonInventoryEachIntegral(memberType, out commInventoryAmount, out commInventoryIntegral);
            //二选一
            if (optionService.GetAccountInfo("ME", "isNewPriorToDetail").Value == "1")
            {
                // When the isNewPriorToDetail option is "1", the new-product rate wins over item,
                // class or brand rules, and the general rate comes last. Amount and points each
                // fall through separately to the next source whenever their value is not above 0.
                amount = newInventoryAmount > 0 ? newInventoryAmount : detailInventoryAmount > 0 ? detailInventoryAmount : commInventoryAmount;
                integral = newInventoryIntegral > 0 ? newInventoryIntegral : detailInventoryIntegral > 0 ? detailInventoryIntegral : commInventoryIntegral;
            }
            else
            {
                // Otherwise the item, class or brand rate wins first, then the new-product rate,
                // then the general rate.
                amount = detailInventoryAmount > 0 ? detailInventoryAmount : newInventoryAmount > 0 ? newInventoryAmount : commInventoryAmount;
                integral = detailInventoryIntegral > 0 ? detailInventoryIntegral : newInventoryIntegral > 0 ? newInventoryIntegral : commInventoryIntegral;
            }
            // Guards the division below; a chosen rate with a zero threshold or zero points gives
            // this line no points.
            if (amount == 0 || integral == 0)
            {
                return decimal.Zero;
            }
            //新建会员类型，保存后初始数据【1616,1615|1000,100】,计算【5121.80|1.00】 结果由【5.122】应为【5.121 8】
            return (origTaxAmount / amount) * integral;
        }

        /// <summary>
        /// 取得其他商品明细金额积分
        /// </summary>
        /// <param name="memberType"></param>
        /// <param name="amountJF"></param>
        /// <param name="integralJF"></param>
        private void MathCommonInventoryEachIntegral(MemberTypeDTO memberType, out decimal amountJF, out decimal integralJF)
        {
            // Null values give 0, which the zero guard in CalculatePerDetailIntegral turns into no
            // points when this source is chosen.
            amountJF = memberType.GeneralAmount != null ? memberType.GeneralAmount.Value : 0;
            integralJF = memberType.GeneraIIntegral != null ? memberType.GeneraIIntegral.Value : 0;
        }

        /// <summary>
        /// 取得新款商品明细金额积分
        /// </summary>
        /// <param name="memberType"></param>
        /// <param name="inventory"></param>
        /// <param name="amountJF"></param>
        /// <param name="integralJF"></param>
        private void MathNewInventoryEachIntegrals(MemberTypeDTO memberType, InventoryDTO inventory, out decimal amountJF, out decimal integralJF)
        {
            amountJF = 0;
            integralJF = 0;
            // Applies only to items marked new, and only when both the new-product threshold and
            // the new-product points are set and positive; otherwise both outputs stay 0 and this
            // source is passed over.
            if (inventory.IsNew && memberType.NewproAmount != null && memberType.NewproIntegral != null && memberType.NewproAmount > 0 && memberType.NewproIntegral > 0)
            {
                amountJF = memberType.NewproAmount != null ? memberType.NewproAmount.Value : 0;
                integralJF = memberType.NewproIntegral != null ? memberType.NewproIntegral.Value : 0;
            }
        }

        /// <summary>
        /// 取得商品明细商品金额积分，依次判断：明细>商品>商品类别（含商品分类级次）>商品品牌，特殊处理；
        /// </summary>
        /// <param name="memberType"></param>
        /// <param name="inventory"></param>
        /// <param name="amountJF"></param>
        /// <param name="integralJF"></param>
        private void MathDetailInventoryEachIntegral(MemberTypeDTO memberType, InventoryDTO inventory, out decimal amountJF, out decimal integralJF)
        {
            amountJF = 0;
            integralJF = 0;
            // Rules are tried in order: an exact item match first, then either class rules or
            // brand rules depending on the member type's IntegralType; only the first level that
            // matches sets the outputs.
            List<IntegralDTO> integrals = memberType.IntegralDetails.ToList();
            // Item ids are compared as strings; the first matching rule is used and the search
            // ends there.
            List<IntegralDTO> integralInventories = integrals.FindAll(IntegDTO => IntegDTO.Idinventory != null && inventory != null && inventory.ID.ToString().Equals(IntegDTO.Idinventory.ToString()));
            if (integralInventories.Count > 0)
            {
                amountJF = integralInventories[0].Amount;
                integralJF = integralInventories[0].Integral;
                return;
            }
            // With IntegralType "1608" only class rules are checked; with any other type only
            // brand rules are checked, so a member type never uses both.
            if (memberType.IntegralType.Id.ToLower() == "1608".ToLower())
            {
                List<IntegralDTO> integralClasses = integrals.FindAll(IntegDTO =>
                {
                    // A class rule matches when it names the item's own class. When it does not,
                    // and the item's class has a parent, the rule still matches if
                    // FindInvClassParentId finds the rule's class among the item's ancestors.
                    if (IntegDTO.InventoryClass != null && inventory.InventoryClass != null && IntegDTO.InventoryClass.ID.ToString().Equals(inventory.InventoryClass.ID.ToString()))
                    {
                        return IntegDTO.InventoryClass.ID.ToString().Equals(inventory.InventoryClass.ID.ToString());
                    }
                    else
                    {
                        if (IntegDTO.InventoryClass != null && inventory.InventoryClass != null && inventory.InventoryClass.Idparent != null)
                        {
                            object parentId = this.FindInvClassParentId(inventory.InventoryClass.ID, IntegDTO.InventoryClass.ID);
                            if (parentId != null && IntegDTO.InventoryClass != null && IntegDTO.InventoryClass.ID.ToString().Equals(parentId.ToString()))
                            {
                                return true;
                            }
                        }
                    }
                    return false;

                });
                IntegralDTO inventoryClassIntegral = null;
                if (integralClasses.Count != 0)
                {
                    inventoryClassIntegral = integralClasses[0];
                }
                // When several class rules match, the one with the greatest Depth is kept, so the
                // most specific class wins and ties keep the earlier rule. Example: rules for a
                // depth 1 class and its depth 2 child both match, and the depth 2 rule is used.
                if (integralClasses.Count > 1)
                {
                    foreach (IntegralDTO item in integralClasses)
                    {
                        if (item.InventoryClass.Depth > inventoryClassIntegral.InventoryClass.Depth)
                            inventoryClassIntegral = item;
                    }
                }
                if (inventoryClassIntegral != null)
                {
                    amountJF = inventoryClassIntegral.Amount;
                    integralJF = inventoryClassIntegral.Integral;
                    return;
                }
            }
            else
            {
                IntegralDTO integralBrands = integrals.Find(IntegDTO =>
                {
                    if (IntegDTO.Brand != null && inventory.ProductInfo != null)
                    {
                        // A brand rule matches when its Brand id equals the item's ProductInfo id;
                        // the first match is used.
                        return IntegDTO.Brand.Id.ToString().Equals(inventory.ProductInfo.Id.ToString());
                    }
                    return false;
                });
                if (integralBrands != null)
                {
                    amountJF = integralBrands.Amount;
                    integralJF = integralBrands.Integral;
                }
            }
        }

        /// <summary>
        /// 计算会员积分倍数。
        /// </summary>
        /// <param name="voucherDate">单据日期。</param>
        /// <param name="member">会员信息。</param>
        /// <returns>如果当前日期是会员又是该有会员能赠送积分的日期，就按照相应的积分倍数返回，否则，返回1倍。</returns>
        public decimal CalculateMemberIntegralMultiples(DateTime voucherDate, MemberDTO member)
        {
            // Starts at 1 and keeps only the largest applicable multiplier, so weekday, birthday
            // and period bonuses never add together, and a value below 1 cannot lower the result.
            MemberTypeDTO memberType = member.MemberType;
            decimal multiples = 1;
            if (memberType.WeekDayInteMulti != null)
            {
                if (memberType.WeekDayInteMulti.Value > 0)//|#692178|="会员积分倍数小于等于0
                {
                    // DayOfWeek numbers Sunday as 0 and Saturday as 6, which is what the flag
                    // checks below rely on.
                    int weekNumbe = Convert.ToInt32(voucherDate.DayOfWeek);
                    // Example: WeekDayInteMulti 2 with IsMonday set and a Monday voucher date
                    // raises the multiplier to 2.
                    if (
                        (weekNumbe == 1 && memberType.IsMonday)
                        || (weekNumbe == 2 && memberType.IsTuesday)
                        || (weekNumbe == 3 && memberType.IsWednesday)
                        || (weekNumbe == 4 && memberType.IsThursday)
                        || (weekNumbe == 5 && memberType.IsFriday)
                        || (weekNumbe == 6 && memberType.IsSaturday)
                        || (weekNumbe == 0 && memberType.IsSunday)
                        )
                    {
                        //取大者
                        multiples = multiples > memberType.WeekDayInteMulti.Value ? multiples : memberType.WeekDayInteMulti.Value;
                    }
                }
            }

            if (memberType.MemberBirthdayInteMulti != null)
            {
                if (memberType.MemberBirthdayInteMulti.Value > 0)//|#692178|="会员积分倍数小于等于0
                {
                    // A missing birth date, or one equal to DateTime.MinValue, gives no birthday
                    // bonus.
                    if (member.BirthDate != null && member.BirthDate != DateTime.MinValue)
                    {
                        // With birthday type "1610" the month and day of the voucher date must
                        // equal those of the birth date; the year is ignored.
                        if (memberType.MemberBirthdayType.Id.Equals("1610", StringComparison.OrdinalIgnoreCase))
                        {
                            if (voucherDate.ToString("MMdd").Equals(Convert.ToDateTime(member.BirthDate).ToString("MMdd")))
                            {
                                //取大者
                                multiples = multiples > memberType.MemberBirthdayInteMulti.Value ? multiples : memberType.MemberBirthdayInteMulti.Value;
                            }

                        }
                        // With birthday type "1611" only the month must match, so the bonus
                        // applies on every day of the birth month.
                        if (memberType.MemberBirthdayType.Id.Equals("1611", StringComparison.OrdinalIgnoreCase))
                        {
                            if (voucherDate.ToString("MM").Equals(Convert.ToDateTime(member.BirthDate).ToString("MM")))
                            {
                                //取大者
                                multiples = multiples > memberType.MemberBirthdayInteMulti.Value ? multiples : memberType.MemberBirthdayInteMulti.Value;
                            }
                        }
                    }
                }
            }

            //时间段积分倍数
            foreach (var detail in memberType.IntegralDoubleDetails)
            {
                // A period bonus applies when the voucher date lies inside the range with both
                // ends included. These values are not checked for being above 0, but taking the
                // maximum with 1 means non-positive values change nothing.
                if (voucherDate >= detail.StartTime && voucherDate <= detail.EndTime)
                {
                    //取大者
                    multiples = multiples > detail.IntegralMulti ? multiples : detail.IntegralMulti;
                }
            }
            return multiples;
        }
        #endregion

        #region 是否使用以优惠验证积分【增加对促销的校验】

        /// <summary>
        /// 是否使用以优惠验证积分【增加对促销的校验】.
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <returns>
        ///   <c>true</c> if the specified dto is use integral; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCalculateIntegralUsedPromotion(SaDetailDTO dto)
        {
            // A line without promotion ids passes; otherwise the ids are read as a comma-separated
            // list and blank entries are skipped.
            if (dto.GetFieldValue("PromotionVoucherIds") != null && !string.IsNullOrEmpty(Convert.ToString(dto.GetFieldValue("PromotionVoucherIds"))))
            {
                ISalesPromotion salesPromotion = ServiceFactory.getService<ISalesPromotion>();
                foreach (string id in (dto.GetFieldValue("PromotionVoucherIds")).ToString().Split(','))
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        // Each promotion is loaded through FindByIdNoAuth, and the first one with
                        // IsMemberIntegral off makes the result false.
                        SalesPromotionDTO salesPromotionDTO = salesPromotion.FindByIdNoAuth(id) as SalesPromotionDTO;
                        if (!(salesPromotionDTO).IsMemberIntegral)
                            return false;
                    }
                }
            }
            // True when no ids are present or when every referenced promotion allows member
            // points.
            return true;
        }
        #endregion

        #region 查找商品分类的父类id;

        /// <summary>
        /// 查找商品分类的父类id.
        /// </summary>
        /// <param name="idInventoryClass">分类id</param>
        /// <param name="IdInteginvClass">父类id</param>
        /// <returns>
        /// 返回父类id
        /// </returns>
        private object FindInvClassParentId(object idInventoryClass, object IdInteginvClass)
        {
            // Climbs from idInventoryClass through Idparent links and returns IdInteginvClass as
            // soon as a class on the way has that id, the starting class included. Returns null
            // when a class cannot be loaded or the top of the tree is reached without a match;
            // each level costs one FindById call.
            InventoryClassDTO invClass = invClassService.FindById(idInventoryClass);
            if (invClass != null)
            {
                if (invClass.ID.Equals(IdInteginvClass))
                {
                    return IdInteginvClass;
                }
                else if (invClass.Idparent != null)
                {
                    return this.FindInvClassParentId(invClass.Idparent, IdInteginvClass);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// 会员档案先控人员，再控会员
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool IsUMember(string[] ids)
        {
            // Returns false at once when IsEnableUMember reports false, before any id is examined.
            var um = ServiceFactory.getService<IMember>();
            if (!um.IsEnableUMember())
                return false;

            // Only ids that parse as long are kept and joined with commas into the IN list; if
            // none parse, the method returns false without querying. Example: ids "12", "x", "30"
            // give "12,30".
            string idstr = string.Join(",", ids.Where(id => { long value; return long.TryParse(id, out value); }).ToArray());
            if (string.IsNullOrEmpty(idstr))
                return false;
            //#771542 | 【CRM+】聚合控制,聚合会员状态为[不正常],在[会员状态变更时],未正确校验单据数据权限
            // uid 聚合店会员ID，0 ，1 单店会员控制
            object idsvomemver = EAP.Dal.DBSessionFactory.getDBSession().executeScalar(" select Count(1) from AA_DR_Member where ID in (" + idstr + ") And Uid > 0 ", false);
            // A null scalar or an unparsable count both lead to false, since idCount then stays 0.
            if (idsvomemver != null)
            {
                int idCount = 0;
                int.TryParse(idsvomemver.ToString(), out idCount);
                if (idCount <= 0)
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }

    }
}
