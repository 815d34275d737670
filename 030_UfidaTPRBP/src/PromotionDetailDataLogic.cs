/*
 * Validates a sales promotion DTO and raises a BusinessException carrying a resource code as soon
 * as one rule fails. Each of the three public entry points switches on dto.PromotionType.Code.
 * CheckDetailRowCount checks that the needed customer, store, detail and sub-detail collections
 * have rows, CheckVoucherValueEmpty lists the live rows that lack a required value, and
 * CheckVoucherValue range-checks the values that are present. The emptiness checks build a
 * comma-separated list of 1-based row numbers through the GetStrInfo helpers and hand it to a
 * GetErrMsg helper, which formats a resource message and always throws. Type codes without a
 * matching case pass untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.PR.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Utils;


namespace Ufida.T.PR.BP
{
    /// <summary>
    /// 促销单明细数据检查逻辑
    /// </summary>
    public static class PromotionDetailDataLogic
    {
        #region CheckVoucherValueEmpty
        /// <summary>
        /// 检查促销单明细数据是否全部为空
        /// </summary>
        public static void CheckVoucherValueEmpty(SalesPromotionDTO dto)
        {
            // The promotion type decides which fields count as required; only types 00 and 01 get
            // an emptiness check here, and every other code returns without checking.
            string promotionTypeCode = dto.PromotionType.Code;

            switch (promotionTypeCode)
            {
                case PromotionTypeCodeConsts.PromotionType00://整单折扣
                    #region MyRegion

                    // Variables declared in one switch section are in scope for the whole switch
                    // block, so case 01 below reuses StrInfo and has to reset it before use.
                    string StrInfo = string.Empty;
                    //整单折扣率不为空，且只有一行未指定商品的明细时，不用检查
                    SalesPromotionDetailDTO liveRow = dto.Details.FirstOrDefault(d => d.Status != DTOStatus.Deleted);
                    // Checking is skipped only when all three hold: an overall discount rate is
                    // set, GetDetaiRowCount reports exactly one row, and the first non-deleted row
                    // names no inventory, inventory class or brand. Short-circuiting means liveRow
                    // is only dereferenced once the rate is set and the count equals one.
                    if (!dto.OverallDiscountRate.HasValue || (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) != 1 || (liveRow.Idinventory != null || liveRow.IdinventoryClass != null || liveRow.CorpBrand != null)))
                    {
                        //循环单据明细，检查至少应该填写一行值

                        foreach (SalesPromotionDetailDTO detail in dto.Details)
                        {


                            if (detail.Status != DTOStatus.Deleted)
                            {

                                // Each call returns the list extended with this row's number when
                                // its value for the chosen discount way is missing, so the string
                                // accumulates across rows; for example, rows with Code "0" and "2"
                                // both empty give "1,3,".
                                StrInfo = GetStrInfoByDiscountWayCode(dto.DiscountWay.Code, StrInfo, detail);

                            }
                        }
                        // A nonempty list means at least one live row lacks its value;
                        // GetErrMsgByDisCountWay always throws, so control never comes back here.
                        if (StrInfo.Length > 0)
                        {

                            GetErrMsgByDisCountWay(dto, StrInfo);
                        }

                    }
                    break;//整单折扣
                #endregion
                case PromotionTypeCodeConsts.PromotionType01://满折满减
                    #region MyRegion

                    // Reset because StrInfo still holds the value set by case 00's declaration
                    // scope; each pass must start from an empty list.
                    StrInfo = string.Empty;
                    //循环单据明细，检查至少应该填写一行值


                    for (int i = 0; i < dto.Details.Count; i++)
                    {
                        SalesPromotionDetailDTO detail = dto.Details[i];
                        //判断每一行每一组明细是否为空
                        if (detail.Status != DTOStatus.Deleted)
                        {
                            #region MyRegion

                            ///满量条件和允许累积的金额都为空，并且满件数和允许累积的数量为空，此读数据为空
                            StrInfo = GetStrInfoByMeetConditionAndCashBackWay(dto.MeetCondition.Code, dto.CashBackWay.Code, StrInfo, detail);
                            #endregion
                        }

                    }

                    // Thresholds are checked first. Because GetErrMsgByMeetCodition always throws,
                    // the discount-value pass below only runs when every live row already has its
                    // threshold.
                    if (StrInfo.Length > 0)
                    {
                        //判断是按件数还是按金额判断满量
                        GetErrMsgByMeetCodition(dto, StrInfo);
                    }
                    // Cleared again so the second pass reports only the rows missing their rate or
                    // amount, not rows from the threshold pass.
                    StrInfo = string.Empty;
                    for (int i = 0; i < dto.Details.Count; i++)
                    {
                        SalesPromotionDetailDTO detail = dto.Details[i];
                        //判断每一行每一组明细是否为空
                        if (detail.Status != DTOStatus.Deleted)
                        {
                            // Whether DiscountRate or DiscountAmount is required is decided by
                            // dto.CashBackWay inside the helper.
                            StrInfo = GetStrInfoFromDiscountRateAndDiscountAmount(dto, StrInfo, detail);
                        }
                    }
                    if (StrInfo.Length > 0)
                    {
                        GetErrMsgByCashBackWay(dto, StrInfo);
                    }
                    break;//满折满减
                #endregion

            }//end switch 

        }

        #endregion



        #region 检查促销单明细数据
        /// <summary>
        /// 检查促销单明细数据
        /// </summary>
        public static void CheckVoucherValue(SalesPromotionDTO dto)
        {
            // Types 01 and 02 share the same per-row range check on Details, and 03 applies it to
            // SubsDetails. Type 07 runs the sub-detail check and then the gift count check, while
            // 12 runs only the gift count check. Codes with no case here, such as 10 and 11, get
            // no value checks.
            switch (dto.PromotionType.Code)
            {
                case PromotionTypeCodeConsts.PromotionType00://整单折扣
                    CheckedDetailData4SingleDiscount(dto);
                    break;//整单折扣
                case PromotionTypeCodeConsts.PromotionType01://满折满减
                    CheckedDetailDataValue(dto.Details);
                    break;//满折满减
                case PromotionTypeCodeConsts.PromotionType02://满量折扣
                    CheckedDetailDataValue(dto.Details);
                    break;//满量折扣
                case PromotionTypeCodeConsts.PromotionType03://搭配折扣
                    CheckedDetailDataValue(dto.SubsDetails);
                    break;//搭配折扣
                case PromotionTypeCodeConsts.PromotionType04://全品单一折扣
                    CheckedDetailData4WholeFullSingleDiscount(dto);
                    break;//全品单一折扣
                case PromotionTypeCodeConsts.PromotionType05://单品满赠
                    CheckedDetailData4SingleFullGift(dto);
                    break;//单品满赠
                case PromotionTypeCodeConsts.PromotionType06://全场满赠
                    CheckedDetailData4WholeFullGift(dto);
                    break;//全场满赠
                case PromotionTypeCodeConsts.PromotionType07://搭配满赠
                    CheckedDetailData4TrussFullGift(dto);
                    // Runs after the sub-detail check, so an add-on price error on a sub-detail is
                    // reported before a zero gift count.
                    CheckGiftItem(dto);
                    break;//搭配满赠
                case PromotionTypeCodeConsts.PromotionType12://搭配折扣(默认指定赠品)
                    CheckGiftItem(dto);
                    break;//搭配折扣(默认指定赠品)
            }
        }
        #endregion

        /// <summary>
        /// 检查赠品数量
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckGiftItem(SalesPromotionDTO dto)
        {
            // A null GiftItem passes; only a value equal to zero raises 00074.
            if (dto.GiftItem != null && dto.GiftItem == 0)
            {
                throw new BusinessException("PR_SalesPromotion_00074");
            }
        }


        #region 检查明细行数
        /// <summary>
        /// 检查明细行数
        /// </summary>
        public static void CheckDetailRowCount(SalesPromotionDTO dto)
        {
            //在价表促销也检查至少需要选择一个客户
            if (dto.PromotionType.Code == PromotionTypeCodeConsts.PromotionType10 || dto.PromotionType.Code == PromotionTypeCodeConsts.PromotionType11 || dto.PromotionType.Code == PromotionTypeCodeConsts.PromotionType12)
            {
                // Types 10, 11 and 12 must have at least one customer row; the store requirement
                // below does not apply to them.
                if (VoucherDetailHelper<SalesPromotionCustomerDTO>.GetDetaiRowCount(dto.Customers) == 0)
                {
                    throw new BusinessException("PR_SalesPromotion_00056");
                }
            }
            else
            {
                // All other types need at least one store row unless the store scope code equals
                // PromotionStore04, which lifts the store requirement.
                if (dto.PromotionStore.Code != PromotionStoreConsts.PromotionStore04 && VoucherDetailHelper<SalesPromotionStoreDTO>.GetDetaiRowCount(dto.Stores) == 0)
                {  //界面对应 门店、客户、会员信息 页签
                    throw new BusinessException("PR_SalesPromotion_00027");
                }
            }

            // Runs only after the customer or store check has passed, so those errors take
            // precedence over missing detail rows.
            switch (dto.PromotionType.Code)
            {
                case PromotionTypeCodeConsts.PromotionType00://整单折扣
                    #region MyRegion

                    // For 00, an overall discount rate alone is enough; 00025 is raised only when
                    // there is neither a rate nor any detail row.
                    if (!dto.OverallDiscountRate.HasValue && VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    break;//整单折扣
                #endregion
                case PromotionTypeCodeConsts.PromotionType01://满折满减
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    break;//满折满减
                #endregion
                case PromotionTypeCodeConsts.PromotionType02://满量折扣
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    break;//满量折扣
                #endregion
                case PromotionTypeCodeConsts.PromotionType03://搭配折扣
                    #region MyRegion

                    // Type 03 needs both sub-details and details, and the sub-details are checked
                    // first; both failures use the same code.
                    if (VoucherDetailHelper<SalesPromotionSubsDetailDTO>.GetDetaiRowCount(dto.SubsDetails) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    break;//搭配折扣
                #endregion
                case PromotionTypeCodeConsts.PromotionType04://全品单一折扣
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    // Besides having rows, each live detail must own at least one MultDetails row.
                    // Type 04 reuses 00025 for that failure, while 05, 06 and 11 use 00026.
                    CheckedDetailRowCount(dto.Details, "PR_SalesPromotion_00025");
                    break;//全品单一折扣
                #endregion
                case PromotionTypeCodeConsts.PromotionType05://单品满赠
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    CheckedDetailRowCount(dto.Details, "PR_SalesPromotion_00026");
                    break;//单品满赠
                #endregion
                case PromotionTypeCodeConsts.PromotionType06://全场满赠
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    CheckedDetailRowCount(dto.Details, "PR_SalesPromotion_00026");
                    break;//全场满赠
                #endregion
                case PromotionTypeCodeConsts.PromotionType07://搭配满赠
                // Types 07 and 12 share this case: missing details raise 00072, and missing
                // sub-details raise 00026.
                case PromotionTypeCodeConsts.PromotionType12://搭配折扣(默认指定赠品)
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00072");
                    }
                    if (VoucherDetailHelper<SalesPromotionSubsDetailDTO>.GetDetaiRowCount(dto.SubsDetails) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00026");
                    }
                    break;//搭配满赠
                #endregion
                case PromotionTypeCodeConsts.PromotionType11://会员特价
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    CheckedDetailRowCount(dto.Details, "PR_SalesPromotion_00026");
                    break;//会员特价
                #endregion
                case PromotionTypeCodeConsts.PromotionType10://整单优惠
                    #region MyRegion

                    if (VoucherDetailHelper<SalesPromotionDetailDTO>.GetDetaiRowCount(dto.Details) == 0)
                    {
                        throw new BusinessException("PR_SalesPromotion_00025");
                    }
                    // Type 10 only needs detail rows; its MultDetails are not counted.
                    break;//整单优惠
                #endregion
            }
        }

        /// <summary>
        /// Throws errCode on the first live detail whose MultDetails count from GetDetaiRowCount is
        /// zero. An empty list passes trivially, which is why each caller checks the detail count
        /// before calling.
        /// </summary>
        private static void CheckedDetailRowCount(IList<SalesPromotionDetailDTO> list, string errCode)
        {
            foreach (SalesPromotionDetailDTO detail in list)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    if (VoucherDetailHelper<SalesPromotionMultDetailDTO>.GetDetaiRowCount(detail.MultDetails) == 0)
                    {
                        throw new BusinessException(errCode);
                    }
                }
            }
        }
        #endregion

        #region 根据折扣方式代码，检查具体情况

        /// <summary>
        /// 根据折扣方式代码，检查具体情况
        /// </summary>
        /// <param name="discontWayCode"></param>
        /// <param name="strInfo"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private static string GetStrInfoByDiscountWayCode(string discontWayCode, string strInfo
           , SalesPromotionDetailDTO detail)
        {
            // An unrecognised discount way code adds nothing, so the row is treated as filled.
            switch (discontWayCode)
            {
                case DiscountWayCodeConsts.DiscountWay00://打折，折扣为空或0
                    // Both null and zero count as empty. The reported number is Code parsed as an
                    // integer plus one, so Code "4" is listed as row 5; a non-numeric Code makes
                    // int.Parse throw FormatException instead of a BusinessException.
                    if (detail.DiscountRate == null || detail.DiscountRate == 0)
                    {
                        strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                    }
                    break;
                case DiscountWayCodeConsts.DiscountWay01://优惠金额，优惠金额为空或0
                    if (detail.DiscountAmount == null || detail.DiscountAmount == 0)
                    {
                        strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                    }
                    break;
                case DiscountWayCodeConsts.DiscountWay02://优惠价格，优惠价为空或0
                    if (detail.DiscountPrice == null || detail.DiscountPrice == 0)
                    {
                        strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                    }
                    break;
                default:
                    break;
            }
            return strInfo;
        }
        /// <summary>
        /// 根据折扣方式类型，抛出异常
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="strInfo"></param>
        private static void GetErrMsgByDisCountWay(SalesPromotionDTO dto, string strInfo)
        {
            string strWay = string.Empty;
            string msg = string.Empty;
            // The accumulated list goes through StringHelper.SortString before it is placed in the
            // message; strWay stays empty for a discount way code not matched below.
            strInfo = StringHelper.SortString(strInfo);
            if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay00)//打折
            {
                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00002");
            }
            else if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay01)//优惠金额
            {

                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00003");
            }
            else if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay02)//优惠价格
            {

                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00004");
            }

            msg = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00001");
            // The template receives the row list as its first argument and the field label as its
            // second; the text is thrown under the fixed code 00045.
            msg = string.Format(msg, strInfo, strWay);
            throw new BusinessException("PR_SalesPromotion_00045", msg);
        }
        #endregion

        #region 根据满量检查方式检查具体情况

        /// <summary>
        /// 根据满量检查方式检查具体情况
        /// </summary>
        /// <param name="meetConditionCode"></param>
        /// <param name="cashBackWayCode"></param>
        /// <param name="strInfo"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private static string GetStrInfoByMeetConditionAndCashBackWay(string meetConditionCode, string cashBackWayCode, string strInfo, SalesPromotionDetailDTO detail)
        {
            // Only null counts as missing here, whereas GetStrInfoByDiscountWayCode also flags
            // zero. A meet condition code other than 00 or 01 adds nothing.
            if (meetConditionCode == MeetConditionCodeConsts.MeetCondition00)
            {
                // Under MeetCondition00, cashBackWay02 switches the required field from
                // QuantityMeet to PieceMeet.
                if (cashBackWayCode == CashBackWayCodeConsts.cashBackWay02)
                {
                    if (detail.PieceMeet == null)
                    {
                        strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                    }
                }
                else
                {
                    if (detail.QuantityMeet == null)
                    {
                        strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                    }
                }
            }
            else if (meetConditionCode == MeetConditionCodeConsts.MeetCondition01)
            {
                if (detail.AmountMeet == null)
                {
                    strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                }
            }
            return strInfo;
        }

        /// <summary>
        /// 根据满量类型，抛出异常
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="strInfo"></param>
        private static void GetErrMsgByMeetCodition(SalesPromotionDTO dto, string strInfo)
        {
            string strWay = string.Empty;
            string msg = string.Empty;
            strInfo = StringHelper.SortString(strInfo);
            if (dto.MeetCondition.Code == MeetConditionCodeConsts.MeetCondition00)//件数
            {
                // Uses the same cashBackWay02 test as GetStrInfoByMeetConditionAndCashBackWay, so
                // the label matches the field that was checked: 00009 pairs with PieceMeet, 00006
                // with QuantityMeet.
                strWay = ResourceHelper.GetResourceValue(
                    "PR", dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay02 ?
                    "PR_SalesPromotionValueEmpty_00009" : "PR_SalesPromotionValueEmpty_00006");
                

            }
            else if (dto.MeetCondition.Code == MeetConditionCodeConsts.MeetCondition01)//金额
            {
                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00005");

            }

            msg = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00001");
            msg = string.Format(msg, strInfo, strWay);
            throw new BusinessException("PR_SalesPromotion_00045", msg);
        }
        #endregion

        #region   根据返现方式检查具体情况

        /// <summary>
        /// 根据返现方式检查具体情况
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="strInfo"></param>
        /// <param name="detail"></param>
        private static string GetStrInfoFromDiscountRateAndDiscountAmount(SalesPromotionDTO dto, string strInfo, SalesPromotionDetailDTO detail)
        {
            // Cash back ways 00 and 02 require DiscountRate, and 01 and 03 require DiscountAmount;
            // only null is flagged, and any other code flags nothing.
            if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay00
                || dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay02)
            {//满足条件返现或满足条件返券

                if (detail.DiscountRate == null)
                {
                    strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                }
            }
            else if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay01
                || dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay03)
            {//满足金额返现或满足金额返券

                if (detail.DiscountAmount == null)
                {
                    strInfo += Convert.ToString(int.Parse(detail.Code) + 1) + ",";
                }
            }
            return strInfo;
        }

        /// <summary>
        /// 根据返现方式，抛出异常
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="strInfo"></param>
        private static void GetErrMsgByCashBackWay(SalesPromotionDTO dto, string strInfo)
        {
            string strWay = string.Empty;
            string msg = string.Empty;
            strInfo = StringHelper.SortString(strInfo);
            // Mirrors the branches of GetStrInfoFromDiscountRateAndDiscountAmount so the label
            // names the same field; any other code leaves the label empty.
            if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay00
                || dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay02)
            {//满足条件返现或满足条件返券

                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00007");

            }
            else if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay01
                || dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay03)
            {//满足金额返现或满足金额返券

                strWay = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00008");

            }

            msg = ResourceHelper.GetResourceValue("PR", "PR_SalesPromotionValueEmpty_00001");
            msg = string.Format(msg, strInfo, strWay);
            throw new BusinessException("PR_SalesPromotion_00045", msg);
        }
        #endregion



        #region 检查单据数据正确性

        /// <summary>
        /// 整单折扣，检查
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckedDetailData4SingleDiscount(SalesPromotionDTO dto)
        {
            //折扣
            if (dto.OverallDiscountRate != null)
            {//整单折扣
                // A set overall rate must be positive; both 0 and negatives raise 00042.
                if (dto.OverallDiscountRate <= 0)
                {
                    throw new BusinessException("PR_SalesPromotion_00042");
                }
            }
            #region 促销对象检查

            // Price and discount-way checks run only when the promotion object code is "00"; other
            // objects go straight to the rate and limit loop below.
            if (dto.PromotionObject.Code == "00")
            {
                foreach (var item in dto.Details)
                {
                    if (item.Status != DTOStatus.Deleted)
                    {
                        #region 零售价、会员价检查，存在非法时报错

                        // Zero prices pass; only negative retail or member prices are rejected.
                        if (item.RetailPrice != null && item.RetailPrice < 0)
                        {
                            // 零售价合法性检查
                            throw new BusinessException("PR_SalesPromotion_00031");
                        }
                        if (item.MemberPrice != null && item.MemberPrice < 0)
                        {
                            //会员价
                            throw new BusinessException("PR_SalesPromotion_00032");
                        }
                        #endregion

                        #region 按优惠金额检查优惠金额，按优惠价检查折扣价
                        if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay01)//优惠金额
                        {
                            if (item.DiscountAmount == null)//指定的优惠金额 折扣方式为空
                            {
                                // A missing per-row amount is tolerated when an overall discount
                                // rate is set, and an amount that is present is not range-checked
                                // in this method.
                                if (dto.OverallDiscountRate == null)
                                {
                                    throw new BusinessException("PR_SalesPromotion_00035");
                                }

                            }


                        }
                        else if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay02)//优惠价格
                        {
                            if (item.DiscountPrice == null)//指定的折扣价 优惠方式为空
                            {
                                // As with the amount, a missing price is tolerated only when an
                                // overall rate is set.
                                if (dto.OverallDiscountRate == null)
                                {
                                    throw new BusinessException("PR_SalesPromotion_00034");
                                }

                            }

                            //优惠价格不为空  又小于等于0，抛出异常
                            if (item.DiscountPrice != null && item.DiscountPrice <= 0)
                            {
                                // A price that is present must be above zero even when an overall
                                // rate exists; for example, 0 raises 00034.
                                throw new BusinessException("PR_SalesPromotion_00034");
                            }

                        }
                        #endregion
                    }

                }
            }

            #endregion

            #region 检查折扣率、限购数量
            // This loop covers every promotion object, not only "00".
            foreach (var item in dto.Details)
            {
                if (item.Status != DTOStatus.Deleted)
                {
                    #region 按折扣检查折扣率
                    if (dto.DiscountWay.Code == DiscountWayCodeConsts.DiscountWay00)//打折
                    {
                        if (item.DiscountRate == null)//指定的折扣率折扣方式为空
                        {
                            if (dto.OverallDiscountRate == null)
                            {
                                throw new BusinessException("PR_SalesPromotion_00043");
                            }

                        }
                        // A zero row rate passes here, while the overall rate must be positive. A
                        // negative rate raises the same 00043 as a missing one.
                        if (item.DiscountRate != null && item.DiscountRate < 0)//指定的折扣率折扣方式 存在非法
                        {
                            throw new BusinessException("PR_SalesPromotion_00043");

                        }
                    }

                    #endregion
                    //检查限购数量
                    if (item.RestrictionQuantity != null && item.RestrictionQuantity <= 0)
                    {
                        // A null RestrictionQuantity is not checked; once set, 0 or any negative
                        // value is rejected.
                        throw new BusinessException("PR_SalesPromotion_00033");
                    }
                }

            }
            #endregion

        }


        /// <summary>
        ///  检查促销单明细数据（单行检查）
        /// </summary>
        private static void CheckedDetailDataValue(IList<SalesPromotionDetailDTO> Details)
        {
            foreach (var item in Details)
            {
                if (item.Status != DTOStatus.Deleted)
                {
                    // Detail-row overload: it forwards the four values to the shared checker.
                    ThrowExceptionByDetailData(item.AmountMeet, item.QuantityMeet, item.DiscountRate, item.DiscountAmount);
                }
            }
        }

        /// <summary>
        /// 检查促销单明细数据（单行检查）
        /// </summary>
        /// <param name="subsDetails"></param>
        private static void CheckedDetailDataValue(IList<SalesPromotionSubsDetailDTO> subsDetails)
        {
            foreach (var item in subsDetails)
            {
                if (item.Status != DTOStatus.Deleted)
                {
                    // Sub-detail overload with the same forwarding, so both row kinds obey one set
                    // of ranges.
                    ThrowExceptionByDetailData(item.AmountMeet, item.QuantityMeet, item.DiscountRate, item.DiscountAmount);
                }
            }
        }

        /// <summary>
        /// 金额条件，数量条件，折扣率，优惠金额
        /// </summary>
        /// <param name="amountMeet"></param>
        /// <param name="quantityMeet"></param>
        /// <param name="discountRate"></param>
        /// <param name="discountAmount"></param>
        private static void ThrowExceptionByDetailData(decimal? amountMeet, decimal? quantityMeet, decimal? discountRate, decimal? discountAmount)
        {
            // The checks run in a fixed order, so the first failure decides the code; for example,
            // amountMeet 0 together with discountRate -1 gives 00029. Thresholds must be above
            // zero, while the rate and amount may be zero.
            if (amountMeet != null && amountMeet <= 0)
            {
                throw new BusinessException("PR_SalesPromotion_00029");//金额条件不大于0
            }
            if (quantityMeet != null && quantityMeet <= 0)
            {
                throw new BusinessException("PR_SalesPromotion_00039");//数量条件不大于0
            }
            if (discountRate != null && discountRate < 0)
            {
                throw new BusinessException("PR_SalesPromotion_00071");//折扣率错误！
            }
            if (discountAmount != null && discountAmount < 0)
            {
                throw new BusinessException("PR_SalesPromotion_00040");//优惠金额为负数
            }
        }

        /// <summary>
        /// 全品单一折扣检查数据
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckedDetailData4WholeFullSingleDiscount(SalesPromotionDTO dto)
        {
            // i counts only live rows, so it is the 1-based position among non-deleted rows; with
            // rows [live, deleted, live], the third row is reported as 2.
            int i = 0;
            foreach (SalesPromotionDetailDTO detail in dto.Details)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    i++;
                    #region 检查金额条件
                    // A comparison with a null nullable is false, so a null AmountMeet passes; 0
                    // or a negative value raises 00029.
                    if (detail.AmountMeet <= 0)
                    {
                        //金额条件不大于0
                        throw new BusinessException("PR_SalesPromotion_00029");
                    }
                    #endregion

                    foreach (var item in detail.MultDetails)
                    {
                        if (item.Status != DTOStatus.Deleted)
                        {
                            #region 促销对象检查

                            // With a null PromotionObject the object check is skipped. Codes "00",
                            // "01" and "02" require Idinventory, IdinventoryClass and CorpBrand
                            // respectively on each live MultDetails row; any other code requires
                            // none of them.
                            if (dto.PromotionObject != null)
                            {
                                if (dto.PromotionObject.Code == "00")
                                {//适用产品为具体的某一商品
                                    if (item.Idinventory == null)
                                    {
                                        // The message names the outer row position i and the
                                        // promotion object's Name; the nested row's own position
                                        // is not reported.
                                        string err = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00046"), i, dto.PromotionObject.Name);
                                        throw new BusinessException("PR_SalesPromotion_00045", err);
                                    }
                                }
                                else if (dto.PromotionObject.Code == "01")
                                {//适用产品为商品分类
                                    if (item.IdinventoryClass == null)
                                    {
                                        string err = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00046"), i, dto.PromotionObject.Name);
                                        throw new BusinessException("PR_SalesPromotion_00045", err);
                                    }
                                }
                                else if (dto.PromotionObject.Code == "02")
                                {
                                    if (item.CorpBrand == null)
                                    {
                                        string err = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00046"), i, dto.PromotionObject.Name);
                                        throw new BusinessException("PR_SalesPromotion_00045", err);

                                    }
                                }
                            }
                            #endregion

                            #region  检查折扣

                            // Only cash back ways 00 and 01 get per-line discount checks. Way 00
                            // requires a rate above zero, and way 01 requires an amount that is
                            // not negative, so an amount of zero passes.
                            if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay00)
                            {//返现方式为满足条件返现
                                if (item.DiscountRate == null)
                                {
                                    // The object name slot is filled with an empty string, so the
                                    // message carries only the row position.
                                    string err = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00046"), i, string.Empty);
                                    throw new BusinessException("PR_SalesPromotion_00045", err);
                                }
                                if (item.DiscountRate != null && item.DiscountRate <= 0)
                                {
                                    //返现方式为满足条件返现  折扣率不大于0
                                    throw new BusinessException("PR_SalesPromotion_00041");
                                }
                            }
                            else if (dto.CashBackWay.Code == CashBackWayCodeConsts.cashBackWay01)
                            {//返现方式为满足金额返现
                                if (item.DiscountAmount == null)
                                {
                                    string err = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00046"), i, string.Empty);
                                    throw new BusinessException("PR_SalesPromotion_00045", err);
                                }
                                if (item.DiscountAmount != null && item.DiscountAmount < 0)
                                {
                                    //返现方式为满足金额返现  优惠金额为负数
                                    throw new BusinessException("PR_SalesPromotion_00040");
                                }
                            }
                            #endregion
                        }

                    }
                }

            }

        }

        /// <summary>
        /// 单品满赠，检查数据
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckedDetailData4SingleFullGift(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionDetailDTO detail in dto.Details)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    #region 满赠的数据检查
                    // Only a negative QuantityMeet is rejected here; zero and null pass, unlike
                    // ThrowExceptionByDetailData, which also rejects zero.
                    if (detail.QuantityMeet < 0)
                    {
                        //满赠数量条件不可小于0
                        throw new BusinessException("PR_SalesPromotion_00039");
                    }
                    #endregion
                    foreach (var item in detail.MultDetails)
                    {
                        if (item.Status != DTOStatus.Deleted)
                        {
                            #region 其它检查
                            // AdditionalPrice is optional, but once set it must be above zero.
                            if (item.AdditionalPrice != null && item.AdditionalPrice <= 0)
                            {
                                //商品补价不大于0
                                throw new BusinessException("PR_SalesPromotion_00028");
                            }

                            #endregion
                        }

                    }
                }

            }
        }

        /// <summary>
        /// 全场满赠，检查数据
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckedDetailData4WholeFullGift(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionDetailDTO detail in dto.Details)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    #region 满赠数据
                    // AmountMeet and GiftItem each pass when null through the lifted comparison; 0
                    // or a negative value raises 00029 or 00030 respectively.
                    if (detail.AmountMeet <= 0)
                    {
                        //金额条件不大于0
                        throw new BusinessException("PR_SalesPromotion_00029");
                    }
                    if (detail.GiftItem <= 0)
                    {
                        //赠品数量不大于0
                        throw new BusinessException("PR_SalesPromotion_00030");
                    }
                    #endregion
                    foreach (var item in detail.MultDetails)
                    {
                        if (item.Status != DTOStatus.Deleted)
                        {
                            #region 其它检查
                            if (item.AdditionalPrice != null && item.AdditionalPrice <= 0)
                            {
                                //商品补价不大于0
                                throw new BusinessException("PR_SalesPromotion_00028");
                            }

                            #endregion
                        }

                    }
                }

            }
        }

        /// <summary>
        /// 搭配满赠，检查数据
        /// </summary>
        /// <param name="dto"></param>
        private static void CheckedDetailData4TrussFullGift(SalesPromotionDTO dto)
        {
            // Only SubsDetails are range-checked for type 07; whether details exist at all is
            // checked separately by CheckDetailRowCount.
            foreach (SalesPromotionSubsDetailDTO detail in dto.SubsDetails)
            {
                if (detail.Status != DTOStatus.Deleted)
                {
                    #region 其它检查
                    if (detail.AdditionalPrice != null && detail.AdditionalPrice <= 0)
                    {
                        //商品补价不大于0
                        throw new BusinessException("PR_SalesPromotion_00028");
                    }

                    #endregion
                }

            }
        }


        #endregion




    }
}
