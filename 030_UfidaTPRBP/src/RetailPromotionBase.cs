/*
 * Turns sales promotions into per-sale promotion results for a retail store. It narrows a loaded
 * promotion list to the promotions that a sale's lines and the store qualify for. It then converts
 * a chosen promotion into a RetailPromotionReturnDTO holding header fields, the tiers the sale
 * reaches, the covered sale lines, a readable description and, for gift or discount plans, the
 * offered items plus grid column layouts. Every converter starts from ToReturnHeadDTO, trims
 * Details or SubsDetails against totals from a RetailPromotionBp helper, and calls
 * GetPromotionDesc after trimming. The store and promotion-list fields are only read here, so they
 * must be filled before MatchBaseFilter or ToGiftsDTO run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Enum;
using Ufida.T.RE.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.RE.DTO;
using Ufida.T.EAP.Core;
using System.Threading.Tasks;
using Ufida.T.DR.Base;
using Ufida.T.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.AA.DR.DTO;
using Ufida.T.SCM.Base;

namespace Ufida.T.PR.BP
{
    /// <summary>
    /// Voucher business class for SalesPromotion entities. It keeps the current store and its
    /// candidate promotions as state, and hands store filtering, line filtering, totals,
    /// authorised-inventory lookups, gift limits and free-item lookups to the commonBp helper.
    /// </summary>
    public class RetailPromotionBase : BusinessVoucherBpBase<SalesPromotion, SalesPromotionDTO>
    {
        /// <summary>
        /// One helper instance per object, shared by every method below. Any per-call state the
        /// helper might hold is therefore shared across the parallel tasks started in
        /// ToPromotionReturnList.
        /// </summary>
        private readonly RetailPromotionBp commonBp = new RetailPromotionBp();
        /// <summary>
        /// Store the promotions are evaluated for. MatchBaseFilter passes it to the store filter,
        /// and ToGiftsDTO reads StoreInfo.ID when a gift has a total or daily limit, so it must be
        /// set before either runs.
        /// </summary>
        protected StoreDTO _storeInfo;
        /// <summary>
        /// Read-only view of _storeInfo; this class never assigns it.
        /// </summary>
        public StoreDTO StoreInfo//门店信息
        { get { return _storeInfo; } }
        /// <summary>
        /// Candidate promotions for the store. MatchBaseFilter is the only reader, and it treats
        /// null and an empty list the same way.
        /// </summary>
        protected List<SalesPromotionDTO> _allPromotionList;
        /// <summary>
        /// Read-only view of _allPromotionList; this class never assigns it.
        /// </summary>
        public List<SalesPromotionDTO> AllPromotionList//促销方案列表
        { get { return _allPromotionList; } }
        /// <summary>
        /// Resolved once when the object is built and used only by ToReturnHeadDTO to turn the
        /// promotion type id into a display name.
        /// </summary>
        private readonly IEnumService enumService = ServiceFactory.getService<IEnumService>();
        /// <summary>
        /// 过滤门店匹配促销活动
        /// </summary>
        /// <param name="detailList"></param>
        /// <param name="promotionType"></param> 
        /// <returns></returns>
        public List<SalesPromotionDTO> MatchBaseFilter(IList<RetailDetailDTO> detailList, string promotionType)
        {
            // With nothing loaded, an empty list is returned rather than null, so callers can
            // enumerate the result without a null check.
            if (AllPromotionList == null || AllPromotionList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            // The type filter compares PromotionType.Id with the requested code, so only
            // promotions of exactly that type go on to the discount and store checks.
            List<SalesPromotionDTO> promotionDTOs = AllPromotionList.Where(c => c.PromotionType.Id == promotionType).ToList();

            //过滤赠品
            detailList = detailList.Where(c => c.IsPresent == false).ToList();
            // Once lines marked IsPresent are removed, an order made up only of gift lines cannot
            // qualify for anything, so the method returns an empty list before the discount filter
            // runs.
            if (!detailList.Any())
            {
                // An empty list, not null, keeps the return shape the same as the success path.
                return new List<SalesPromotionDTO>();
            }

            //过滤满足折扣条件
            promotionDTOs = PromotionDiscountFilter(promotionDTOs, detailList);

            //门店过滤
            return commonBp.PromotionStoreFilter(promotionDTOs, StoreInfo, false);
        }

        /// <summary>
        /// 促销折扣过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="detailDTOs"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionDiscountFilter(List<SalesPromotionDTO> promotionDTOs, IList<RetailDetailDTO> detailDTOs)
        {
            // Keeps a promotion if at least one line's combined rate, DiscountRate multiplied by
            // MemberDiscountRate, is at least the promotion's AboveDiscountEffect. Each of the
            // three values is read with 100 as the SafeDecimal fallback. Worked case: a line with
            // neither rate set gives 100 × 100 = 10000, which passes a promotion whose threshold
            // is also unset (100). A promotion is dropped only when no line reaches its threshold.
            return promotionDTOs.Where(c => detailDTOs.Any(xx => SafeConvert.SafeDecimal(xx.DiscountRate, 100) * SafeConvert.SafeDecimal(xx.MemberDiscountRate, 100) >= SafeConvert.SafeDecimal(c.AboveDiscountEffect, 100))).ToList();
        }

        /// <summary>
        /// 促销活动头对象转换
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <returns></returns>
        public RetailPromotionReturnDTO ToReturnHeadDTO(SalesPromotionDTO promotionDTO)
        {
            // Flattens the promotion header into the result. ID is a fresh GUID in "N" format (32
            // hex digits, no hyphens), so two results built from the same promotion still get
            // distinct IDs. PromotionId is the promotion ID converted with SafeInt and a 0
            // fallback. Each enum reference (CashBackWay, DiscountWay, MeetCondition,
            // PromotionObject, PromotionType, PromotionStore) becomes its Id string, or "" when
            // the reference is null. Later code compares these strings against codes such as
            // "1625" or "1633".
            RetailPromotionReturnDTO returnDTO = new RetailPromotionReturnDTO
            {
                ID = System.Guid.NewGuid().ToString("N"),
                PromotionId = SafeConvert.SafeInt(promotionDTO.ID, 0),
                PromotionCode = promotionDTO.Code,
                AboveDiscountEffect = promotionDTO.AboveDiscountEffect,
                AmountMeet = promotionDTO.AmountMeet,
                CashBackWay = promotionDTO.CashBackWay == null ? "" : promotionDTO.CashBackWay.Id,
                DiscountWay = promotionDTO.DiscountWay == null ? "" : promotionDTO.DiscountWay.Id,
                GiftItem = promotionDTO.GiftItem,
                IsMeetCondition = promotionDTO.IsMeetCondition,
                IsMemberDiscount = promotionDTO.IsMemberDiscount,
                IsMemberIntegral = promotionDTO.IsMemberIntegral,
                IsMultipleGift = promotionDTO.IsMultipleGift,
                IsOriginalPrice = promotionDTO.IsOriginalPrice,
                IsUseIntegralAndCash = promotionDTO.IsUseIntegralAndCash,
                IsUseStorage = promotionDTO.IsUseStorage,
                MeetCondition = promotionDTO.MeetCondition == null ? "" : promotionDTO.MeetCondition.Id,
                OverallDiscountRate = promotionDTO.OverallDiscountRate,
                PromotionObject = promotionDTO.PromotionObject == null ? "" : promotionDTO.PromotionObject.Id,
                PromotionType = promotionDTO.PromotionType == null ? "" : promotionDTO.PromotionType.Id,
                PromotionStore = promotionDTO.PromotionStore == null ? "" : promotionDTO.PromotionStore.Id,
            };

            // The display name is looked up by the flattened type id; when the enum service finds
            // no item, PromotionTypeName becomes "" instead of null.
            EnumItem enumItem = enumService.getEnumItem(returnDTO.PromotionType.ToString());
            returnDTO.PromotionTypeName = enumItem == null ? "" : enumItem.Name;

            // These three header values are copied after the initializer; TrussCondition is
            // flattened to its Id, or "" when null, and the description builders test it against
            // "2110".
            returnDTO.QuantityMeet = promotionDTO.QuantityMeet;
            returnDTO.TrussCondition = promotionDTO.TrussCondition == null ? "" : promotionDTO.TrussCondition.Id;
            returnDTO.IsWholeDiscount = promotionDTO.IsWholeDiscount;

            return returnDTO;
        }

        /// <summary>
        /// 获取系统价格小数位数
        /// </summary>
        /// <returns></returns>
        private int GetPricePrecision()
        {
            // Number of decimal places for prices, read from the account option
            // "UA"/"PricePrecision" and converted with SafeInt with a fallback of 0. Both grid
            // builders use it as the precision of their price columns.
            return SafeConvert.SafeInt(SCMOption.GetAccValue("UA", "PricePrecision"), 0);
        }

        /// <summary>
        /// 获取系统数量小数位数
        /// </summary>
        /// <returns></returns>
        private int GetQuantityPrecision()
        {
            // Number of decimal places for quantities, read the same way from
            // "UA"/"QuantityPrecision". The description builders use it to make an "F<n>" format;
            // for example, a precision of 2 gives "F2", which renders 3 as "3.00".
            return SafeConvert.SafeInt(SCMOption.GetAccValue("UA", "QuantityPrecision"), 0);
        }

        /// <summary>
        /// 获取优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        public string GetPromotionDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Picks a description builder by promotion type code. Any type not listed, including
            // the "1616" code that ToSinglePromotionReturnDTO checks, leaves the result as an
            // empty string.
            string promotionDesc = string.Empty;
            switch (returnDTO.PromotionType.ToString())
            {
                // This builder and the others below read Details, SubsDetails or RetailDetails as
                // they stand, so each caller must trim tiers before calling here.
                case "1620": //单品满赠
                    promotionDesc = GetSingleFullGiftDesc(returnDTO);
                    break;
                case "1618": //单品返现/折扣
                    promotionDesc = GetPartCashBackDesc(returnDTO);
                    break;
                case "1622": //单品组合满赠
                    promotionDesc = GetPartFullGiftDesc(returnDTO);
                    break;
                case "1617": //整单返现/折扣
                    promotionDesc = GetWholeCashBackDesc(returnDTO);
                    break;
                case "1621": //整单满赠
                    promotionDesc = GetWholeFullGiftDesc(returnDTO);
                    break;
                case "1619": //整单满减优惠
                    promotionDesc = GetWholeFullSingleDesc(returnDTO);
                    break;
            }
            return promotionDesc;
        }

        /// <summary>
        /// 获取单品满赠优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetSingleFullGiftDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Describes a single-item gift promotion from the first detail row only, so Details
            // must hold at least one row. When IsMultipleGift is set, "成倍" is placed right before
            // "赠送". Worked case: goods named A, QuantityMeet 5, quantity precision 0, GiftItem 1,
            // multiple gift → "购买 商品A 数量满 5 成倍赠送 1 件商品".
            string promotionDesc = "";
            string multipleGift = returnDTO.IsMultipleGift ? "成倍" : "";
            string formatStr = "购买 {0} 数量满 {1} {2}赠送 {3} 件商品";
            int quantityPrecision = GetQuantityPrecision();
            string quantityPrecisionStr = "F" + quantityPrecision;
            // The promotion object decides which name the first detail supplies: inventory,
            // inventory class or brand. An object code not listed gives "".
            switch (returnDTO.PromotionObject.ToString())
            {
                case "1625"://商品
                    // The gift count is converted with SafeInt and the threshold is shown with the
                    // quantity precision; the same pattern repeats for the class and brand cases.
                    promotionDesc = string.Format(formatStr, "商品" + returnDTO.Details[0].Inventory.Name, SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0).ToString(quantityPrecisionStr), multipleGift, SafeConvert.SafeInt(returnDTO.Details[0].GiftItem, 0));
                    break;
                case "1626"://商品分类
                    promotionDesc = string.Format(formatStr, "商品分类" + returnDTO.Details[0].InventoryClass.Name, SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0).ToString(quantityPrecisionStr), multipleGift, SafeConvert.SafeInt(returnDTO.Details[0].GiftItem, 0));
                    break;
                case "1627"://品牌
                    promotionDesc = string.Format(formatStr, "品牌" + returnDTO.Details[0].CorpBrand.Name, SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0).ToString(quantityPrecisionStr), multipleGift, SafeConvert.SafeInt(returnDTO.Details[0].GiftItem, 0));
                    break;
            }
            return promotionDesc;
        }

        /// <summary>
        /// 获取单品返现/折扣优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetPartCashBackDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Describes a single-item cash-back or discount promotion from the SubsDetails tiers.
            // Callers are expected to have trimmed that list to the reached tiers with
            // GetPromotionSubsDetails.
            string promotionDesc = "";
            // No tier reached: nothing to describe.
            if (!returnDTO.SubsDetails.Any())
            {
                return promotionDesc;
            }
            // formatStr ends up holding the finished object-and-condition prefix, not a format
            // pattern, and it is then placed inside the cash-back wording.
            string formatStr = "";
            int quantityPrecision = GetQuantityPrecision();
            string quantityPrecisionStr = "F" + quantityPrecision;
            // In combined mode each detail row carries its own TrussQuantity. Names and quantities
            // are joined with "、" in the same row order, so the nth name pairs with the nth
            // quantity. Worked case: goods A and B with 2 and 3 at precision 0 → "商品A、B组合数量分别满
            // 2、3".
            if (returnDTO.TrussCondition == "2110")//组合满足
            {
                string trussFormatStr = "{0}组合数量分别满 {1}";
                switch (returnDTO.PromotionObject.ToString())
                {
                    case "1625"://商品
                        string inventorys = string.Join("、", returnDTO.Details.Select(c => c.Inventory.Name));
                        string trussQty = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        formatStr = string.Format(trussFormatStr, "商品" + inventorys, trussQty);
                        break;
                    case "1626"://商品分类
                        string inventoryClass = string.Join("、", returnDTO.Details.Select(c => c.InventoryClass.Name));
                        string trussQty2 = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        formatStr = string.Format(trussFormatStr, "商品分类" + inventoryClass, trussQty2);
                        break;
                    case "1627"://品牌
                        string brandNames = string.Join("、", returnDTO.Details.Select(c => c.CorpBrand.Name));
                        string trussQty3 = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        formatStr = string.Format(trussFormatStr, "品牌" + brandNames, trussQty3);
                        break;
                }
                // Combined mode takes SubsDetails[0], the first tier left after trimming. It has
                // no ladder-discount ("2112") case, so that cash-back way leaves the description
                // empty here.
                switch (returnDTO.CashBackWay.ToString())
                {
                    case "1633"://折扣
                        // The rate is scaled by 100 and formatted with "F", which uses the current
                        // culture's default number of decimals; for example, 0.85 becomes "85.00%"
                        // under a culture with two default decimals.
                        promotionDesc = string.Format("{0} 折扣 {1} ", formatStr, ((SafeConvert.SafeDecimal(returnDTO.SubsDetails[0].DiscountRate, 0) * 100)).ToString("F") + "%");
                        break;
                    case "1634"://返现
                        promotionDesc = string.Format("{0}返现 {1} ", formatStr, SafeConvert.SafeDecimal(returnDTO.SubsDetails[0].DiscountAmount, 0).ToString("F"));
                        break;
                    case "2113"://成倍返现
                        promotionDesc = string.Format(" {0}成倍返现 {1} ", formatStr, SafeConvert.SafeDecimal(returnDTO.SubsDetails[0].DiscountAmount, 0).ToString("F"));
                        break;
                }
            }
            else
            {
                // Outside combined mode the description states a single threshold. "1628"
                // describes a quantity threshold; any other value describes an amount threshold.
                // Amounts always use "F", and quantities use the configured quantity precision.
                string formatStr2 = "{0}组合{1}";
                string meetCondition = "";
                SalesPromotionSubsDetailDTO detailDTO = null;
                if (returnDTO.MeetCondition == "1628")
                {
                    // Sorting descending and taking First picks the highest threshold still in the
                    // list. Worked case: tiers of 3, 5 and 10 units, trimmed for a purchase of 6
                    // to 5 and 3, give "数量满5". The earlier empty check keeps First from throwing.
                    detailDTO = returnDTO.SubsDetails.OrderByDescending(c => c.QuantityMeet).First();
                    meetCondition = "数量满" + SafeConvert.SafeDecimal(detailDTO.QuantityMeet, 0).ToString(quantityPrecisionStr);
                }
                else
                {
                    detailDTO = returnDTO.SubsDetails.OrderByDescending(c => c.AmountMeet).First();
                    meetCondition = "金额满" + SafeConvert.SafeDecimal(detailDTO.AmountMeet, 0).ToString("F");
                }
                // The goods case lists names from RetailDetails (the matched sale lines), while
                // the class and brand cases list them from Details.
                switch (returnDTO.PromotionObject.ToString())
                {
                    case "1625"://商品
                        string inventorys = string.Join("、", returnDTO.RetailDetails.Select(c => c.Inventory.Name));
                        formatStr = string.Format(formatStr2, "商品" + inventorys, meetCondition);
                        break;
                    case "1626"://商品分类
                        string inventoryClass = string.Join("、", returnDTO.Details.Select(c => c.InventoryClass.Name));
                        formatStr = string.Format(formatStr2, "商品分类" + inventoryClass, meetCondition);
                        break;
                    case "1627"://品牌
                        string brandNames = string.Join("、", returnDTO.Details.Select(c => c.CorpBrand.Name));
                        formatStr = string.Format(formatStr2, "品牌" + brandNames, meetCondition);
                        break;
                }
                // Rate and amount come from the tier chosen above. The ladder case reports that
                // single tier's rate as the largest ladder discount, and a cash-back way not
                // listed here yields "".
                switch (returnDTO.CashBackWay.ToString())
                {
                    case "1633"://折扣
                        promotionDesc = string.Format("{0} 折扣: {1} ", formatStr, (SafeConvert.SafeDecimal(detailDTO.DiscountRate, 0) * 100).ToString("F") + "%");
                        break;
                    case "1634"://返现
                        promotionDesc = string.Format("{0}返现: {1} ", formatStr, SafeConvert.SafeDecimal(detailDTO.DiscountAmount, 0).ToString("F"));
                        break;
                    case "2112"://阶梯折扣
                        promotionDesc = string.Format(" {0} 阶梯最大折扣：{1} ", formatStr, (SafeConvert.SafeDecimal(detailDTO.DiscountRate, 0) * 100).ToString("F") + "%");
                        break;
                    case "2113"://成倍返现
                        promotionDesc = string.Format(" {0}成倍返现: {1} ", formatStr, SafeConvert.SafeDecimal(detailDTO.DiscountAmount, 0).ToString("F"));
                        break;
                }
            }
            return promotionDesc;
        }

        /// <summary>
        /// 获取单品组合满赠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetPartFullGiftDesc(RetailPromotionReturnDTO returnDTO)
        {

            // Describes a single-item combined gift promotion. Unlike GetSingleFullGiftDesc, the
            // gift count always comes from the header's GiftItem, not from a detail row.
            string promotionDesc = "";
            string multipleGift = returnDTO.IsMultipleGift ? "成倍" : "";
            int quantityPrecision = GetQuantityPrecision();
            string quantityPrecisionStr = "F" + quantityPrecision;
            // Same row-ordered pairing of names and TrussQuantity values as in
            // GetPartCashBackDesc, followed by the optional "成倍" marker and the gift count.
            if (returnDTO.TrussCondition == "2110")//组合满足
            {
                string formatStr = "{0} 组合数量分别满 {1} {2}赠送 {3}件商品";
                switch (returnDTO.PromotionObject.ToString())
                {
                    case "1625"://商品
                        string inventorys = string.Join("、", returnDTO.Details.Select(c => c.Inventory.Name));
                        string trussQty = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        promotionDesc = string.Format(formatStr, "商品" + inventorys, trussQty, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                    case "1626"://商品分类
                        string inventoryClass = string.Join("、", returnDTO.Details.Select(c => c.InventoryClass.Name));
                        string trussQty2 = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        promotionDesc = string.Format(formatStr, "商品分类" + inventoryClass, trussQty2, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                    case "1627"://品牌
                        string brandNames = string.Join("、", returnDTO.Details.Select(c => c.CorpBrand.Name));
                        string trussQty3 = string.Join("、", returnDTO.Details.Select(c => SafeConvert.SafeDecimal(c.TrussQuantity, 0).ToString(quantityPrecisionStr)));
                        promotionDesc = string.Format(formatStr, "品牌" + brandNames, trussQty3, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                }
            }
            else
            {
                // Outside combined mode the threshold comes from the header's QuantityMeet or
                // AmountMeet, copied in ToReturnHeadDTO, rather than from a tier row.
                string formatStr = "{0}组合{1} {2}赠送 {3} 件商品";
                string meetCondition = "";
                if (returnDTO.MeetCondition == "1628")
                {
                    meetCondition = "数量满" + SafeConvert.SafeDecimal(returnDTO.QuantityMeet, 0).ToString(quantityPrecisionStr);
                }
                else
                {
                    meetCondition = "金额满" + SafeConvert.SafeDecimal(returnDTO.AmountMeet, 0).ToString("F");
                }
                switch (returnDTO.PromotionObject.ToString())
                {
                    case "1625"://商品
                        // As in GetPartCashBackDesc, the goods case names the matched sale lines
                        // in RetailDetails, while the class and brand cases name the rows in
                        // Details.
                        string inventorys = string.Join("、", returnDTO.RetailDetails.Select(c => c.Inventory.Name));
                        promotionDesc = string.Format(formatStr, "商品" + inventorys, meetCondition, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                    case "1626"://商品分类
                        string inventoryClass = string.Join("、", returnDTO.Details.Select(c => c.InventoryClass.Name));
                        promotionDesc = string.Format(formatStr, "商品分类" + inventoryClass, meetCondition, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                    case "1627"://品牌
                        string brandNames = string.Join("、", returnDTO.Details.Select(c => c.CorpBrand.Name));
                        promotionDesc = string.Format(formatStr, "品牌" + brandNames, meetCondition, multipleGift, SafeConvert.SafeInt(returnDTO.GiftItem, 0));
                        break;
                }
            }
            return promotionDesc;
        }

        /// <summary>
        /// 获取整单返现优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetWholeCashBackDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Describes a whole-order cash-back or discount promotion from Details. Each case
            // reports the detail row with the largest threshold. Callers trim Details to the
            // reached tiers first, so that row is the best tier reached.
            string promotionDesc = "";
            // No tier reached: nothing to describe.
            if (!returnDTO.Details.Any())
            {
                return promotionDesc;
            }
            int quantityPrecision = GetQuantityPrecision();
            string quantityPrecisionStr = "F" + quantityPrecision;
            switch (returnDTO.CashBackWay.ToString())
            {
                case "1633": //折扣
                    string formatStr = "整单金额满 {0} 折扣 {1} ";
                    // Worked case: rows at 100 with rate 0.9 and at 200 with rate 0.8 both remain
                    // → the 200 row is chosen, giving "整单金额满 200.00 折扣 80.00% " under a
                    // two-decimal culture.
                    SalesPromotionDetailDTO singleDTO = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).First();
                    promotionDesc = string.Format(formatStr, SafeConvert.SafeDecimal(singleDTO.AmountMeet, 0).ToString("F"), (SafeConvert.SafeDecimal(singleDTO.DiscountRate, 0) * 100).ToString("F") + "%");
                    break;
                case "1634": //返现
                    string formatAmountStr = "整单金额满 {0} 返现 {1} ";
                    SalesPromotionDetailDTO amountSingleDTO = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).First();
                    promotionDesc = string.Format(formatAmountStr, SafeConvert.SafeDecimal(amountSingleDTO.AmountMeet, 0).ToString("F"), SafeConvert.SafeDecimal(amountSingleDTO.DiscountAmount, 0).ToString("F"));
                    break;
                case "2112"://阶梯折扣
                    string formatDdStr = "整单数量满 {0} 阶梯最大折扣：{1} ";
                    // The ladder discount is measured in pieces, so this case orders by PieceMeet
                    // and shows it with the quantity precision, unlike the amount-based cases.
                    SalesPromotionDetailDTO singleDdDTO = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.PieceMeet, 0)).First();
                    promotionDesc = string.Format(formatDdStr, SafeConvert.SafeDecimal(singleDdDTO.PieceMeet, 0).ToString(quantityPrecisionStr), (SafeConvert.SafeDecimal(singleDdDTO.DiscountRate, 0) * 100).ToString("F") + "%");
                    break;
                case "2113": //成倍返现
                    string formatAmountStrX = " 整单金额满 {0} 成倍返现 {1} ";
                    // The multiple cash-back case reports only the largest reached tier, although
                    // ToPromotionReturnDTO keeps every reached tier for this cash-back way.
                    SalesPromotionDetailDTO amountSingleDTOX = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).First();
                    promotionDesc = string.Format(formatAmountStrX, SafeConvert.SafeDecimal(amountSingleDTOX.AmountMeet, 0).ToString("F"), SafeConvert.SafeDecimal(amountSingleDTOX.DiscountAmount, 0).ToString("F"));
                    break;
            }
            return promotionDesc;
        }

        /// <summary>
        /// 获取整单满赠优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetWholeFullGiftDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Reads only Details[0], so Details must not be empty. getRetailPromotionReturnInfo
            // narrows Details to a single tier before calling here. Worked case: AmountMeet 300,
            // GiftItem 2, multiple gift → "整单金额满 300.00 成倍赠送 2 件商品".
            string multipleGift = returnDTO.IsMultipleGift ? "成倍" : "";
            return string.Format("整单金额满 {0} {1}赠送 {2} 件商品", SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0).ToString("F"), multipleGift, SafeConvert.SafeInt(returnDTO.Details[0].GiftItem, 0));
        }

        /// <summary>
        /// 获取整单满减优惠说明
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private string GetWholeFullSingleDesc(RetailPromotionReturnDTO returnDTO)
        {
            // Describes a whole-order threshold whose reward is a price offer on listed items. The
            // names come from the first tier's MultDetails and are joined with "、"; an object code
            // not listed gives "".
            string promotionDesc = "";
            string formatStr = "整单金额满 {0} 单品优惠：{1}";
            switch (returnDTO.PromotionObject.ToString())
            {
                case "1625": //商品
                    string inventors = string.Join("、", returnDTO.Details[0].MultDetails.Select(c => c.Inventory.Name));
                    promotionDesc = string.Format(formatStr, SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0).ToString("F"), "商品为" + inventors);
                    break;
                case "1626": //商品分类
                    string inventoryClass = string.Join("、", returnDTO.Details[0].MultDetails.Select(c => c.InventoryClass.Name));
                    promotionDesc = string.Format(formatStr, SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0).ToString("F"), "商品分类为" + inventoryClass);
                    break;
                case "1627": //品牌
                    string brandNames = string.Join("、", returnDTO.Details[0].MultDetails.Select(c => c.CorpBrand.Name));
                    promotionDesc = string.Format(formatStr, SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0).ToString("F"), "商品品牌为" + brandNames); break;
            }
            return promotionDesc;
        }

        /// <summary>
        /// 促销活动DTO转换
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="inventoryDto"></param> 
        /// <param name="isSelf"></param> 
        /// <returns></returns>        
        public RetailPromotionReturnDTO ToPromotionReturnDTO(SalesPromotionDTO promotionDTO, InventoryDTO inventoryDto, bool isSelf = false)
        {
            // A null promotion gives null here, while ToPromotionReturnList gives an empty list
            // for the same input, so callers must handle both shapes.
            if (promotionDTO == null)
            {
                return null;
            }

            RetailPromotionReturnDTO returnDTO = ToReturnHeadDTO(promotionDTO);

            // Keeps only the detail rows that apply to this inventory. ToPromotionDetailDTO also
            // stamps the inventory and unit ids onto those rows.
            List<SalesPromotionDetailDTO> salesPromotionDetailDTOs = ToPromotionDetailDTO(promotionDTO, inventoryDto);
            if (salesPromotionDetailDTOs != null)
            {
                returnDTO.Details.AddRange(salesPromotionDetailDTOs);
            }
            if (promotionDTO.SubsDetails != null)
            {
                returnDTO.SubsDetails.AddRange(promotionDTO.SubsDetails);
            }

            // The two checks exclude each other. Without isSelf the helper's ClearPromotionData
            // runs on the result; with isSelf the promotion's store list is attached instead.
            if (!isSelf)
            {
                commonBp.ClearPromotionData(returnDTO);
            }
            if (isSelf)
            {
                returnDTO.Stores.AddRange(promotionDTO.Stores);
            }
            return returnDTO;
        }

        /// <summary>
        /// 单个促销方案转换
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="detailList"></param> 
        /// <returns></returns>        
        public RetailPromotionReturnDTO ToSinglePromotionReturnDTO(SalesPromotionDTO promotionDTO, List<RetailDetailDTO> detailList)
        {
            // detailList[0].Inventory drives the detail match, so the list must not be empty, and
            // all of its lines are treated as the same inventory item.
            if (promotionDTO == null)
            {
                return null;
            }
            RetailPromotionReturnDTO returnDTO = ToReturnHeadDTO(promotionDTO);

            List<SalesPromotionDetailDTO> salesPromotionDetailDTOs = ToPromotionDetailDTO(promotionDTO, detailList[0].Inventory);
            if (salesPromotionDetailDTOs != null)
            {
                returnDTO.Details.AddRange(salesPromotionDetailDTOs);
            }

            //返现 折扣 阶梯折扣
            if (returnDTO.PromotionType == "1616")
            {
                // Total quantity across the given lines; quantities that cannot be converted count
                // as 0.
                decimal totalQuantity = detailList.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                switch (returnDTO.CashBackWay)
                {
                    case "1633": //折扣
                    case "1634": //返现
                        // Discount and cash-back keep only the highest QuantityMeet not above the
                        // total. Worked case: tiers 2, 5 and 10 with 6 bought → tier 5. If no tier
                        // is reached, Details stays as it was, unlike the whole-order branch in
                        // the other ToPromotionReturnDTO, which clears it.
                        Ufida.T.PR.DTO.SalesPromotionDetailDTO salesPromotionDetailDTO = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= totalQuantity).FirstOrDefault();
                        if (salesPromotionDetailDTO != null)
                        {
                            returnDTO.Details = new List<SalesPromotionDetailDTO>();
                            returnDTO.Details.Add(salesPromotionDetailDTO);
                        }
                        break;
                    case "2112": //阶梯折扣(阶梯最大折扣)
                    case "2113": //返现(成倍返现)
                    case "2114"://阶梯折扣(阶梯叠加折扣)
                        // Ladder and multiple cash-back keep every reached tier. They stay in the
                        // descending QuantityMeet order that ToPromotionDetailDTO produced.
                        returnDTO.Details = returnDTO.Details.Where(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= totalQuantity).ToList();
                        break;
                }
            }

            // Tier rows are copied here without any threshold trimming.
            if (promotionDTO.SubsDetails != null && promotionDTO.SubsDetails.Any())
            {
                returnDTO.SubsDetails.AddRange(promotionDTO.SubsDetails);
            }

            returnDTO.PromotionDesc = GetPromotionDesc(returnDTO);

            // Runs after the description is built, so the description reads RetailDetails as they
            // stood before this call added the matched lines.
            CalcPromotionRetailDetails(detailList, returnDTO);
            return returnDTO;
        }

        /// <summary>
        /// Selects the sale lines this promotion covers and appends them to RetailDetails. The
        /// helper first filters by promotion type, then lines below the AboveDiscountEffect
        /// threshold are dropped, then the promotion object narrows further. Details[0] must exist
        /// for any of the goods, class or brand checks.
        /// </summary>
        public void CalcPromotionRetailDetails(List<RetailDetailDTO> detailList, RetailPromotionReturnDTO returnDTO)
        {
            //过滤促销类型存档/不存档
            detailList = commonBp.GetRetailDetailsFilter(detailList, returnDTO.PromotionType);

            // Same combined-rate test as PromotionDiscountFilter, applied line by line against
            // this one promotion's threshold, with 100 as each fallback.
            List<RetailDetailDTO> retailDetailDTOs = detailList.Where(c => SafeConvert.SafeDecimal(c.DiscountRate, 100) * SafeConvert.SafeDecimal(c.MemberDiscountRate, 100) >= SafeConvert.SafeDecimal(returnDTO.AboveDiscountEffect, 100)).ToList();
            //过滤商品
            if (returnDTO.PromotionObject == "1625")
            {
                // Goods match on both inventory id and unit id, compared as strings against the
                // first detail row. ToPromotionDetailDTO stamped that row with the sale's
                // inventory and unit.
                retailDetailDTOs = retailDetailDTOs.Where(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(returnDTO.Details[0].Idinventory, "") && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(returnDTO.Details[0].Idunit, "")).ToList();
            }
            //过滤商品分类
            if (returnDTO.PromotionObject == "1626")
            {
                // Class matching goes through IsMatchInid, using the line inventory's class InId
                // and the detail row's Inid.
                retailDetailDTOs = retailDetailDTOs.Where(c => commonBp.IsMatchInid(SafeConvert.SafeString(c.Inventory.InventoryClass.InId, ""), returnDTO.Details[0].Inid)).ToList();
            }
            //过滤品牌
            if (returnDTO.PromotionObject == "1627")
            {
                // Lines whose inventory has no ProductInfo are dropped; the rest match when
                // ProductInfo.Id equals the detail row's brand Id.
                retailDetailDTOs = retailDetailDTOs.Where(c => (c.Inventory.ProductInfo != null) && c.Inventory.ProductInfo.Id == returnDTO.Details[0].CorpBrand.Id).ToList();
            }

            if (retailDetailDTOs != null)
            {
                returnDTO.RetailDetails.AddRange(retailDetailDTOs);
            }
        }

        /// <summary>
        /// 促销活动DTO转换
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="detailList"></param> 
        /// <returns></returns>        
        public RetailPromotionReturnDTO ToPromotionReturnDTO(SalesPromotionDTO promotionDTO, List<RetailDetailDTO> detailList)
        {
            // Builds the result for a whole sale. Tier rows are trimmed first, then the covered
            // lines are chosen, then whole-order detail rows are cut to the tiers reached, and the
            // description is built last so it sees the trimmed lists.
            if (promotionDTO == null)
            {
                return null;
            }
            RetailPromotionReturnDTO returnDTO = ToReturnHeadDTO(promotionDTO);
            if (promotionDTO.SubsDetails != null && promotionDTO.SubsDetails.Any())
            {
                // Only called when tier rows exist; that method both appends them and replaces the
                // list with the reached tiers.
                GetPromotionSubsDetails(promotionDTO, returnDTO, detailList);
            }
            // Covered lines are attached before the details are handled, because the whole-order
            // totals below are computed from RetailDetails.
            returnDTO.RetailDetails.AddRange(ToRetailDetailList(promotionDTO, detailList));
            if (promotionDTO.Details != null && promotionDTO.Details.Any())
            {
                returnDTO.Details.AddRange(promotionDTO.Details);
                if (promotionDTO.PromotionType.Id == "1617")//整单返现
                {
                    // Amount total of the covered lines as computed by the helper; it is the
                    // ceiling for AmountMeet in every case except the ladder one.
                    decimal maxAmount = commonBp.GetTotalAmount(returnDTO.RetailDetails, promotionDTO);
                    switch (returnDTO.CashBackWay.ToString())
                    {
                        case "1633":
                        case "1634": //满足最大金额
                            // Discount and cash-back keep only the best reached tier. Worked case:
                            // AmountMeet 100, 200 and 500 with a total of 350 → 200. If nothing is
                            // reached, Details is left empty, and GetWholeCashBackDesc then
                            // returns "".
                            Ufida.T.PR.DTO.SalesPromotionDetailDTO salesPromotionDetailDTO = returnDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.AmountMeet, 0) <= maxAmount).FirstOrDefault();
                            returnDTO.Details = new List<SalesPromotionDetailDTO>();
                            if (salesPromotionDetailDTO != null)
                                returnDTO.Details.Add(salesPromotionDetailDTO);
                            break;
                        case "2113": //满足的全部金额
                            // Multiple cash-back keeps every reached tier, largest first, so the
                            // description reports the top one.
                            returnDTO.Details = returnDTO.Details.Where(c => SafeConvert.SafeDecimal(c.AmountMeet, 0) <= maxAmount).OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).ToList();
                            break;
                        case "2112": //满足最大件数
                            // The ladder discount is measured in pieces: the helper's quantity
                            // total is compared with PieceMeet, and the tier order is left
                            // unchanged.
                            decimal maxQuantity = commonBp.GetTotalQuantity(returnDTO.RetailDetails, promotionDTO);
                            returnDTO.Details = returnDTO.Details.Where(c => SafeConvert.SafeDecimal(c.PieceMeet, 0) <= maxQuantity).ToList();
                            break;
                    }
                }

            }
            returnDTO.PromotionDesc = GetPromotionDesc(returnDTO);
            return returnDTO;
        }

        /// <summary>
        /// Replaces returnDTO.SubsDetails with the tiers the sale reaches. maxQuantity and
        /// maxAmount stay 0 unless the single-item branch computes them. With 0, the second switch
        /// keeps only tiers whose threshold converts to 0 or less. Ladder discount ("2112") is
        /// trimmed only in the first switch.
        /// </summary>
        private void GetPromotionSubsDetails(SalesPromotionDTO promotionDTO, RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> detailList)
        {
            decimal maxQuantity = 0;
            decimal maxAmount = 0;
            // All tiers are copied first; the branches below then overwrite the list rather than
            // filter it in place.
            returnDTO.SubsDetails.AddRange(promotionDTO.SubsDetails);
            if (promotionDTO.PromotionType.Id == "1618") //单品返现
            {
                // The first trim runs for single-item promotions measured by amount ("1629"), or
                // by quantity ("1628") when the truss condition is "2111".
                if (promotionDTO.MeetCondition.Id == "1629" || (promotionDTO.MeetCondition.Id == "1628" && promotionDTO.TrussCondition.Id == "2111"))
                {
                    switch (returnDTO.MeetCondition.ToString())
                    {
                        case "1628":
                            // Quantity bought of the promotion's items, as counted by the helper
                            // from the sale lines.
                            maxQuantity = commonBp.GetPartQuantity(detailList, promotionDTO);
                            if (returnDTO.CashBackWay == "2112") //阶梯折扣
                            {
                                // The ladder keeps every tier whose PieceMeet is not above the
                                // quantity, in its stored order; the break leaves the inner switch
                                // early.
                                returnDTO.SubsDetails = promotionDTO.SubsDetails.Where(c => SafeConvert.SafeDecimal(c.PieceMeet, 0) <= maxQuantity).ToList();
                                break;
                            }
                            // Quantity tiers reached, largest first. Worked case: tiers 2, 4 and 8
                            // with 5 bought → [4, 2].
                            returnDTO.SubsDetails = promotionDTO.SubsDetails.Where(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= maxQuantity).OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).ToList();
                            break;
                        case "1629":
                            maxAmount = commonBp.GetPartAmount(detailList, promotionDTO);
                            returnDTO.SubsDetails = promotionDTO.SubsDetails.Where(c => SafeConvert.SafeDecimal(c.AmountMeet, 0) <= maxAmount).OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).ToList();
                            break;
                    }
                }
            }

            // The second pass depends on the cash-back way. Discount and cash-back reduce the list
            // to the single best tier or to nothing, and multiple cash-back keeps all reached
            // tiers, largest first.
            switch (returnDTO.CashBackWay.ToString())
            {
                case "1633":
                case "1634":
                    if (returnDTO.MeetCondition == "1629")
                    {
                        // Amount condition: the highest AmountMeet not above maxAmount. The list
                        // is rebuilt so it holds that one tier, or is empty when none qualifies.
                        Ufida.T.PR.DTO.SalesPromotionSubsDetailDTO salesPromotionSubsDetailDTO1 = returnDTO.SubsDetails.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.AmountMeet, 0) <= maxAmount).FirstOrDefault();
                        returnDTO.SubsDetails = new List<SalesPromotionSubsDetailDTO>();
                        if (salesPromotionSubsDetailDTO1 != null)
                            returnDTO.SubsDetails.Add(salesPromotionSubsDetailDTO1);
                    }
                    else
                    {
                        // Quantity condition: the same single-tier reduction, using QuantityMeet
                        // against maxQuantity.
                        Ufida.T.PR.DTO.SalesPromotionSubsDetailDTO salesPromotionSubsDetailDTO = returnDTO.SubsDetails.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= maxQuantity).FirstOrDefault();
                        returnDTO.SubsDetails = new List<SalesPromotionSubsDetailDTO>();
                        if (salesPromotionSubsDetailDTO != null)
                            returnDTO.SubsDetails.Add(salesPromotionSubsDetailDTO);
                    }
                    break;
                case "2113"://成倍返现
                    if (returnDTO.MeetCondition == "1629")//金额
                    {
                        // Multiple cash-back keeps every reached tier, ordered by threshold
                        // descending, for amount and quantity alike.
                        returnDTO.SubsDetails = returnDTO.SubsDetails.OrderByDescending(c => SafeConvert.SafeDecimal(c.AmountMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.AmountMeet, 0) <= maxAmount).ToList();
                    }
                    else//数量
                    {
                        returnDTO.SubsDetails = returnDTO.SubsDetails.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= maxQuantity).ToList();
                    }
                    break;
            }
        }

        /// <summary>
        /// 促销方案生成对象列表
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="retailDTO"></param>
        /// <param name="allFreeItems"></param>
        /// <param name="IsGift"></param>
        /// <returns></returns>
        public List<RetailPromotionReturnDTO> ToPromotionReturnList(SalesPromotionDTO promotionDTO, RetailDTO retailDTO, List<FreeItem> allFreeItems, bool IsGift = false)
        {
            // Builds one result per whole-order tier the sale's amount reaches; each tier gets its
            // own description and its gift or discount rows. The tiers are processed in parallel,
            // so the returned list is in completion order, not tier order. Tiers with no gift or
            // discount rows are left out.
            if (promotionDTO == null)
            {
                return new List<RetailPromotionReturnDTO>();
            }

            List<RetailPromotionReturnDTO> returnList = new List<RetailPromotionReturnDTO>();
            // tmpDTO is the shared template: header, all tier rows and the covered lines. Each
            // task starts from tmpDTO.Clone() instead of editing the template itself.
            RetailPromotionReturnDTO tmpDTO = ToReturnHeadDTO(promotionDTO);

            if (promotionDTO.SubsDetails != null && promotionDTO.SubsDetails.Any())
            {
                tmpDTO.SubsDetails.AddRange(promotionDTO.SubsDetails);
            }
            tmpDTO.RetailDetails.AddRange(ToRetailDetailList(promotionDTO, retailDTO.RetailDetails.ToList()));

            // The empty check comes after the covered lines are computed, and it returns an empty
            // list when the promotion has no tiers.
            if (!promotionDTO.Details.Any())
            {
                return new List<RetailPromotionReturnDTO>();
            }

            // One amount ceiling is computed up front and shared read-only by every task.
            decimal maxAmount = commonBp.GetTotalAmount(tmpDTO.RetailDetails, promotionDTO);

            // The array is sized for every tier, but skipped tiers leave null slots; index counts
            // only the tasks actually started.
            var tasks = new Task[promotionDTO.Details.Count];
            int index = 0;
            foreach (var item in promotionDTO.Details)
            {
                // Tiers whose AmountMeet is above the sale's amount are never scheduled.
                if (SafeConvert.SafeDecimal(item.AmountMeet, 0) > maxAmount)
                {
                    continue;
                }
                // Each scheduled task builds one tier's result; the loop variable is captured
                // fresh on each pass of foreach, so every task sees its own item.
                tasks[index] = ServiceFactory.Async(() =>
                {
                    RetailPromotionReturnDTO returnDTO = getRetailPromotionReturnInfo(tmpDTO, item, allFreeItems, IsGift);
                    if (returnDTO != null)
                    {
                        // List<T> is not safe for concurrent Add calls, so every insertion is
                        // serialised on the list itself.
                        lock (returnList)
                        {
                            returnList.Add(returnDTO);
                        }
                    }
                });
                index++;
            }
            // Null slots are filtered out before waiting. Task.WaitAll blocks until all tasks
            // finish and rethrows any task failure as an AggregateException.
            Task.WaitAll(tasks.Where(t => t != null).ToArray());
            return returnList;
        }

        /// <summary>
        /// 获取单个促销数据
        /// </summary>
        /// <param name="tmpDTO"></param>
        /// <param name="item"></param>
        /// <param name="allFreeItems"></param>
        /// <param name="IsGift"></param>
        /// <returns></returns>
        private RetailPromotionReturnDTO getRetailPromotionReturnInfo(RetailPromotionReturnDTO tmpDTO, SalesPromotionDetailDTO item, List<FreeItem> allFreeItems, bool IsGift = false)
        {
            // Works on a clone of the template and narrows Details to the one tier this call
            // handles, so the description and rows below describe that tier only. Returning null
            // tells ToPromotionReturnList to drop the tier.
            RetailPromotionReturnDTO returnDTO = (RetailPromotionReturnDTO)tmpDTO.Clone();
            returnDTO.Details = new List<SalesPromotionDetailDTO> { item };

            // The description is built while Details holds just this tier, before any gift or
            // discount rows are loaded.
            returnDTO.PromotionDesc = GetPromotionDesc(returnDTO);
            if (IsGift)
            {
                returnDTO.PromotionGifts = new List<RetailDetailDTO>();
                // When the tier offers no gift the sale may take, the whole tier is dropped by
                // returning null.
                List<RetailDetailDTO> gifts = ToGiftsDTO(returnDTO.Details[0]);
                if (gifts == null || gifts.Count == 0)
                {
                    return null;
                }
                returnDTO.PromotionGifts.AddRange(gifts);
                returnDTO.GiftItem = SafeConvert.SafeDecimal(returnDTO.Details[0].GiftItem, 0);
                returnDTO.ViewInfos = new List<ViewInfoDTO>();
                // Comma-separated inventory ids of the tier's items; MultDetails was filled by
                // ToGiftsDTO above. It selects which free-item columns the gift grid shows.
                string idStr = string.Join(",", returnDTO.Details[0].MultDetails.Select(c => SafeConvert.SafeInt(c.Idinventory, 0)));

                returnDTO.ViewInfos = GetGiftsViewInfo(SafeConvert.SafeDecimal(returnDTO.Details[0].GiftItem, 0), allFreeItems, idStr);
            }
            else
            {
                returnDTO.PromotionDiscounts = new List<PromotionDiscountsDTO>();
                // Discount rows for the tier's items; an empty result drops the tier the same way
                // as for gifts.
                List<PromotionDiscountsDTO> discounts = ToDiscountsDTO(returnDTO.Details[0], returnDTO.PromotionObject);

                if (discounts == null || discounts.Count == 0)
                {
                    return null;
                }
                returnDTO.PromotionDiscounts.AddRange(discounts);

                // The tier's item rows now live in PromotionDiscounts, so the returned tier no
                // longer carries MultDetails.
                returnDTO.Details[0].MultDetails = null;
                returnDTO.ViewInfos = new List<ViewInfoDTO>();
                returnDTO.ViewInfos = GetDiscountViewInfo(returnDTO);
            }
            return returnDTO;
        }

        /// <summary>
        /// 转换促销折扣信息
        /// </summary>
        /// <param name="salesPromotionDetailDTO"></param>
        /// <param name="promotionObject"></param>
        /// <returns></returns>
        public List<PromotionDiscountsDTO> ToDiscountsDTO(SalesPromotionDetailDTO salesPromotionDetailDTO, string promotionObject)
        {
            // Turns a tier's item rows into discount rows. A null tier, or a tier with no item
            // rows even after loading, gives an empty list.
            List<PromotionDiscountsDTO> promotionInfos = new List<PromotionDiscountsDTO>();
            if (salesPromotionDetailDTO == null)
            {
                return promotionInfos;
            }
            //过滤可用档案
            SyncSalesPromotionMult(salesPromotionDetailDTO);
            if (!salesPromotionDetailDTO.MultDetails.Any())
            {
                return promotionInfos;
            }
            List<string> inventoryAuthData = new List<string>();
            // Only for goods promotions does the helper supply the inventory ids available for
            // use; class and brand rows are never checked against it.
            if (promotionObject == "1625")
            {
                string idStr = string.Join(",", salesPromotionDetailDTO.MultDetails.Select(c => c.Idinventory));
                inventoryAuthData = commonBp.GetInventoryAuthData(idStr);
            }

            PromotionDiscountsDTO promotionInfo = null;
            foreach (var item in salesPromotionDetailDTO.MultDetails)
            {
                // Goods rows whose inventory is not in that id list are skipped.
                if (promotionObject == "1625" && !inventoryAuthData.Contains(SafeConvert.SafeString(item.Idinventory, "")))
                {
                    continue;
                }
                // Ids are converted with SafeInt and 0 as fallback. DiscountRateStr is the rate
                // times 100 in "F" format with a "%" suffix; for example, 0.85 becomes "85.00%"
                // under a two-decimal culture. IsBatch and UseFreeItem are false when the row has
                // no inventory.
                promotionInfo = new PromotionDiscountsDTO
                {
                    Idinventory = SafeConvert.SafeInt(item.Idinventory, 0),
                    Idunit = SafeConvert.SafeInt(item.Idunit, 0),
                    Inventory = item.Inventory,
                    RetailPrice = SafeConvert.SafeDecimal(item.RetailPrice, 0),
                    Unit = item.Unit,
                    CorpBrand = item.CorpBrand,
                    DiscountAmount = SafeConvert.SafeDecimal(item.DiscountAmount, 0),
                    DiscountRate = SafeConvert.SafeDecimal(item.DiscountRate, 0),
                    DiscountRateStr = ((SafeConvert.SafeDecimal(item.DiscountRate, 0)) * 100).ToString("F") + "%",
                    IdInventoryClass = SafeConvert.SafeInt(item.IdinventoryClass, 0),
                    InventoryClass = item.InventoryClass,
                    IsBatch = item.Inventory == null ? false : item.Inventory.IsBatch,
                    UseFreeItem = item.Inventory == null ? false : item.Inventory.UseFreeItem,
                    Inid = SafeConvert.SafeString(item.Inid, "")
                };
                promotionInfos.Add(promotionInfo);
            }
            return promotionInfos;
        }

        /// <summary>
        /// 转换零售单DTO信息
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="retailDetails"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> ToRetailDetailList(SalesPromotionDTO promotionDTO, List<RetailDetailDTO> retailDetails)
        {
            // Single-item types narrow the sale lines by promotion object; whole-order types
            // narrow them by the discount threshold. Any other type returns the list unchanged.
            switch (promotionDTO.PromotionType.Id)
            {
                case "1618": //单品返现/折扣
                case "1622": //单品组合满赠
                    retailDetails = commonBp.GetPartObjFilter(retailDetails, promotionDTO);
                    break;
                case "1617": //整单返现/折扣
                case "1621": //整单满赠
                case "1619": //整单满减优惠
                    retailDetails = commonBp.GetDiscountEffectFilter(retailDetails, promotionDTO);
                    break;
            }
            return retailDetails;
        }

        /// <summary>
        /// 促销明细转换
        /// </summary>
        /// <param name="promotionDTO"></param>
        /// <param name="inventoryDto"></param>
        /// <returns></returns>
        public List<SalesPromotionDetailDTO> ToPromotionDetailDTO(SalesPromotionDTO promotionDTO, InventoryDTO inventoryDto)
        {
            // Selects the detail rows that apply to one inventory, ordered by QuantityMeet
            // descending. The matched objects are the promotion's own instances, so the id
            // stamping below changes promotionDTO.Details as well.
            if (!promotionDTO.Details.Any())
            {
                return new List<SalesPromotionDetailDTO>();
            }
            List<SalesPromotionDetailDTO> salesPromotionDetailDTOs = null;
            switch (promotionDTO.PromotionObject.Id)
            {
                case "1625":
                    // Goods rows must match the inventory id, compared as strings, and the unit
                    // id, compared as integers.
                    salesPromotionDetailDTOs = promotionDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => c.Idinventory != null && c.Idinventory.ToString() == inventoryDto.ID.ToString() && SafeConvert.SafeInt(c.Idunit, 0) == SafeConvert.SafeInt(inventoryDto.Idunit, 0)).ToList();
                    break;
                case "1626":
                    // Class rows match when IsMatchInid accepts the inventory's class InId against
                    // the row's Inid.
                    salesPromotionDetailDTOs = promotionDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => c.Inid != null && commonBp.IsMatchInid(SafeConvert.SafeString(inventoryDto.InventoryClass.InId, ""), c.Inid)).ToList();
                    break;
                case "1627":
                    // Brand rows match only when both sides have a brand and the ids are equal.
                    salesPromotionDetailDTOs = promotionDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => c.CorpBrand != null && inventoryDto.ProductInfo != null && c.CorpBrand.Id == inventoryDto.ProductInfo.Id).ToList();
                    break;
                default:
                    // Any other object matches on inventory id alone and ignores the unit.
                    salesPromotionDetailDTOs = promotionDTO.Details.OrderByDescending(c => SafeConvert.SafeDecimal(c.QuantityMeet, 0)).Where(c => c.Idinventory != null && c.Idinventory.ToString() == inventoryDto.ID.ToString()).ToList();
                    break;
            }

            foreach (var detail in salesPromotionDetailDTOs)
            {
                // Class and brand rows also get the sale's inventory and unit ids here, which is
                // what CalcPromotionRetailDetails later compares for goods promotions.
                detail.Idinventory = inventoryDto.ID;
                detail.Idunit = inventoryDto.Idunit;
            }
            return salesPromotionDetailDTOs;
        }

        /// <summary>
        /// 获取满赠档案转换
        /// </summary>
        /// <param name="salesPromotionDetailDTO"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> ToGiftsDTO(SalesPromotionDetailDTO salesPromotionDetailDTO)
        {
            // Gift lines are created with both discount rates at 1.
            int initDiscount = 1;
            List<RetailDetailDTO> promotionInfos = new List<RetailDetailDTO>();
            if (salesPromotionDetailDTO == null)
            {
                return promotionInfos;
            }
            SyncSalesPromotionMult(salesPromotionDetailDTO);
            if (!salesPromotionDetailDTO.MultDetails.Any())
            {
                return promotionInfos;
            }
            // Comma-separated inventory ids of the tier's items, sent to the helper to get the ids
            // that may be offered.
            string idStr = string.Join(",", salesPromotionDetailDTO.MultDetails.Select(c => c.Idinventory));
            //筛选满赠的档案
            List<string> inventoryAuthData = commonBp.GetInventoryAuthData(idStr);
            foreach (var item in salesPromotionDetailDTO.MultDetails)
            {
                // Items whose inventory is not in the returned list are never offered.
                if (inventoryAuthData.Contains(SafeConvert.SafeString(item.Idinventory, "")))
                {
                    // When a total or daily cap exists, LimitedGiftQuantity is overwritten with
                    // the remaining amount that the helper works out for this item, promotion and
                    // store. Items with nothing left are skipped; without either cap no lookup is
                    // made and the value stays null.
                    if (item.LimitedGiftQuantity != null || item.DayLimitedGiftQuantity != null)
                    {
                        item.LimitedGiftQuantity = commonBp.GetLimitedGiftQuantity(item.LimitedGiftQuantity, item.DayLimitedGiftQuantity
                            , SafeConvert.SafeString(item.Idinventory, "")
                            , SafeConvert.SafeString(item.IdsalesPromotionDTO, "")
                            , SafeConvert.SafeString(StoreInfo.ID, ""));
                        if (item.LimitedGiftQuantity <= 0)
                        {
                            continue;
                        }
                    }

                    // Quantity starts at 0 for the cashier to fill in, and TaxPrice carries the
                    // item's additional price as the promotion price.
                    RetailDetailDTO promotionRDTO = new RetailDetailDTO
                    {
                        MemberDiscountRate = initDiscount,
                        DiscountRate = initDiscount,
                        Idinventory = SafeConvert.SafeInt(item.Idinventory, 0),
                        Inventory = item.Inventory,
                        Idunit = SafeConvert.SafeInt(item.Idunit, 0),
                        Unit = item.Unit,
                        RetailPrice = SafeConvert.SafeDecimal(item.RetailPrice, 0),
                        Quantity = 0,
                        TaxPrice = SafeConvert.SafeDecimal(item.AdditionalPrice, 0), //促销价=附加价格
                    };
                    // The remaining gift limit travels with the line as a dynamic field, because
                    // RetailDetailDTO is given it by name rather than through a typed member.
                    promotionRDTO.SetDynamicFieldValue("LimitedGiftQuantity", item.LimitedGiftQuantity);
                    promotionInfos.Add(promotionRDTO);
                }
            }
            return promotionInfos;
        }

        //加载促销多选明细
        private void SyncSalesPromotionMult(SalesPromotionDetailDTO salesPromotionDetailDTO)
        {
            // Loads a tier's item rows only when the list is empty, so rows that are already
            // present are reused. When the query finds nothing, the list is left as it was, and a
            // later call queries again.
            if (salesPromotionDetailDTO.MultDetails.Any())
            {
                return;
            }
            string oqlWhere = "IdsalesPromotionDetailDTO  = ({0}) ";
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand condition = new OqlCommand();
            // The tier ID is converted to an integer and inserted unquoted into the OQL condition.
            condition.WhereOql = string.Format(oqlWhere, SafeConvert.SafeInt(salesPromotionDetailDTO.ID, 0));
            // Each "{0}" is replaced by the entity name, so every selected column, including
            // nested Inventory and Unit fields, is qualified with it.
            condition.SelectOql = string.Format("{0}.Idinventory,{0}.LimitedGiftQuantity,{0}.DayLimitedGiftQuantity,{0}.RetailPrice,{0}.AdditionalPrice,{0}.DiscountRate,{0}.DiscountAmount,{0}.CorpBrand,{0}.Inid,{0}.Idunit,{0}.IdsalesPromotionDTO,{0}.IdsalesPromotionDetailDTO,{0}.IdinventoryClass,{0}.LimitedGiftQuantity,{0}.InventoryBarCode,{0}.DayLimitedGiftQuantity,{0}.Batch,{0}.DueDate,{0}.DueDays,{0}.DueDaysRate,{0}.Inventory.ID,{0}.Inventory.Name,{0}.Inventory.Code,{0}.Inventory.IsBatch,{0}.Inventory.UseFreeItem,{0}.Unit.ID,{0}.Unit.Name", "SalesPromotionMultDetailDTO");
            List<SalesPromotionMultDetailDTO> detailMult = persister.Search(new SalesPromotionMultDetailDTO(), condition).Cast<SalesPromotionMultDetailDTO>().ToList();
            if (!detailMult.Any())
            {
                return;
            }
            // Assigned only when rows were found.
            salesPromotionDetailDTO.MultDetails = detailMult;
        }

        /// <summary>
        /// 获取满赠绑定控件
        /// </summary>
        /// <param name="maxQuantity"></param>
        /// <param name="allFreeItems"></param>
        /// <param name="idStr"></param>
        /// <returns></returns>
        public List<ViewInfoDTO> GetGiftsViewInfo(decimal maxQuantity, List<FreeItem> allFreeItems, string idStr)
        {
            // Column layout for the gift picker grid: code, name and unit, an editable
            // whole-number quantity (at most 6 characters, minimum 0), then read-only retail and
            // promotion prices at the configured price precision. One column follows for each free
            // item tied to the listed inventories.
            List<ViewInfoDTO> viewInfos = new List<ViewInfoDTO>();
            int pricePrecision = GetPricePrecision();
            ViewInfoDTO viewInfoDTO = null;
            viewInfoDTO = new ViewInfoDTO { key = "Inventory.Code", dataIndex = "Inventory.Code", title = "商品编码", textAlign = "left", width = 200 };
            viewInfos.Add(viewInfoDTO);
            viewInfoDTO = new ViewInfoDTO { key = "Inventory.Name", dataIndex = "Inventory.Name", title = "商品名称", textAlign = "left", width = 240 };
            viewInfos.Add(viewInfoDTO);
            viewInfoDTO = new ViewInfoDTO { key = "Unit.Name", dataIndex = "Unit.Name", title = "计量单位", textAlign = "center", width = 80 };
            viewInfos.Add(viewInfoDTO);
            viewInfoDTO = new ViewInfoDTO { key = "Quantity", dataIndex = "Quantity", title = "数量", textAlign = "center", width = 110, readOnly = false, quick = true, precision = 0, maxLength = 6, controlType = "NumTextBox", minValue = 0 };
            viewInfos.Add(viewInfoDTO);
            viewInfoDTO = new ViewInfoDTO { key = "RetailPrice", dataIndex = "RetailPrice", title = "零售价", textAlign = "right", controlType = "NumTextBox", readOnly = true, precision = pricePrecision, width = 80 };
            viewInfos.Add(viewInfoDTO);
            viewInfoDTO = new ViewInfoDTO { key = "TaxPrice", dataIndex = "TaxPrice", title = "促销价", controlType = "NumTextBox", textAlign = "right", readOnly = true, precision = pricePrecision, width = 80 };
            viewInfos.Add(viewInfoDTO);
            // The helper selects, from the caller's full free-item list, those that apply to the
            // comma-separated inventory ids.
            List<FreeItem> tempFreeItems = commonBp.GetFreeItems(idStr, allFreeItems);

            if (tempFreeItems != null && tempFreeItems.Count > 0)
            {
                foreach (var item in tempFreeItems)
                {
                    viewInfoDTO = new ViewInfoDTO();
                    // Production and expiry dates get a date picker; other free items keep the
                    // default control type.
                    if (item.Name == "ProductionDate" || item.Name == "ExpiryDate")
                    {
                        viewInfoDTO.controlType = "DatePicker";
                    }
                    viewInfoDTO.key = item.Name;
                    viewInfoDTO.dataIndex = item.Name;
                    viewInfoDTO.title = item.Title;
                    viewInfoDTO.textAlign = "center";
                    viewInfoDTO.width = 100;
                    viewInfos.Add(viewInfoDTO);
                }
            }
            return viewInfos;
        }

        /// <summary>
        /// 获取折扣绑定控件
        /// </summary>
        /// <param name="returnDTO"></param>
        /// <returns></returns>
        private List<ViewInfoDTO> GetDiscountViewInfo(RetailPromotionReturnDTO returnDTO)
        {
            // Column layout for the discount grid. The descriptive columns depend on the promotion
            // object, and an unknown object gets none. A single amount or rate column always comes
            // last.
            List<ViewInfoDTO> viewInfos = new List<ViewInfoDTO>();
            int pricePrecision = GetPricePrecision();
            ViewInfoDTO viewInfoDTO = null;
            switch (returnDTO.PromotionObject)
            {
                case "1625": //商品
                    viewInfoDTO = new ViewInfoDTO { key = "Inventory.Code", dataIndex = "Inventory.Code", title = "商品编码", textAlign = "left", width = 200 };
                    viewInfos.Add(viewInfoDTO);
                    viewInfoDTO = new ViewInfoDTO { key = "Inventory.Name", dataIndex = "Inventory.Name", title = "商品名称", textAlign = "left", width = 240 };
                    viewInfos.Add(viewInfoDTO);
                    viewInfoDTO = new ViewInfoDTO { key = "Unit.Name", dataIndex = "Unit.Name", title = "计量单位", textAlign = "center", width = 80 };
                    viewInfos.Add(viewInfoDTO);
                    viewInfoDTO = new ViewInfoDTO { key = "RetailPrice", dataIndex = "RetailPrice", title = "零售价", textAlign = "right", controlType = "NumTextBox", readOnly = true, precision = pricePrecision, width = 80 };
                    viewInfos.Add(viewInfoDTO);
                    break;
                case "1626": //商品分类
                    viewInfoDTO = new ViewInfoDTO { key = "InventoryClass.Code", dataIndex = "InventoryClass.Code", title = "商品分类编码", textAlign = "left", width = 200 };
                    viewInfos.Add(viewInfoDTO);
                    viewInfoDTO = new ViewInfoDTO { key = "InventoryClass.Name", dataIndex = "InventoryClass.Name", title = "商品分类", textAlign = "left", width = 240 };
                    viewInfos.Add(viewInfoDTO);
                    break;
                case "1627": //品牌
                    viewInfoDTO = new ViewInfoDTO { key = "CorpBrand.Name", dataIndex = "CorpBrand.Name", title = "品牌", textAlign = "left", width = 200 };
                    viewInfos.Add(viewInfoDTO);
                    break;
            }
            // Only cash-back ("1634") shows a money column, fixed at 2 decimals. Every other
            // cash-back way shows the preformatted DiscountRateStr built in ToDiscountsDTO.
            if (returnDTO.CashBackWay == "1634") //返现
            {
                viewInfoDTO = new ViewInfoDTO { key = "DiscountAmount", dataIndex = "DiscountAmount", title = "返现金额", textAlign = "center", precision = 2, controlType = "NumTextBox", readOnly = true, width = 100 };
                viewInfos.Add(viewInfoDTO);
            }
            else
            {
                viewInfoDTO = new ViewInfoDTO { key = "DiscountRateStr", dataIndex = "DiscountRateStr", title = "折扣%", textAlign = "center", controlType = "NumTextBox", readOnly = true, width = 100 };
                viewInfos.Add(viewInfoDTO);
            }
            return viewInfos;
        }
    }
}
