/*
 * Matches stored sales promotions against a sale's lines or a single inventory item, picks the one
 * that applies, and applies cash-back and gift promotions to the sale. The public entry points
 * group the lines of _retailDTO by Idinventory and Idunit. For each group they try the
 * promotion-object codes "1625", "1626" and "1627" in that order. Each candidate list passes a
 * base filter by promotion type, a quantity and quota check, and store filters. The candidates are
 * then sorted with the newest AuditedDate first and the higher numeric ID breaking ties. Matching
 * writes to the promotion objects it handles (RestrictionQuantity, IsWholeDiscount, MultDetails,
 * the inventory's unit and rate), and one overload also replaces the inherited _storeInfo. Gift
 * options are built on parallel tasks that add to one locked list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.PR.DTO;
using Ufida.T.Retail.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.Retail.BE.Helper;
using Ufida.T.DR.Base;

namespace Ufida.T.PR.BP
{
    public partial class SinglePromotionBp : RetailPromotionBase
    {
        /// <summary>
        /// The sale whose RetailDetails are grouped by GetAllSingleCashBack, GetAllSingleFullGift
        /// and RunSingleFullGift, and which the cash-back and gift runs change; it is null after
        /// the parameterless constructor, so those methods need the three-argument one.
        /// </summary>
        private readonly RetailDTO _retailDTO;
        /// <summary>
        /// Shared helper that supplies the basic, store and object filters, used-quantity lookups
        /// and line filters; each SinglePromotionBp creates its own instance.
        /// </summary>
        private readonly RetailPromotionBp commonBp = new RetailPromotionBp();

        /// <summary>
        /// Fills the inherited _allPromotionList and _storeInfo fields and keeps the sale for the
        /// grouping methods.
        /// </summary>
        public SinglePromotionBp(StoreDTO storeInfo, List<SalesPromotionDTO> allSalesPromotions, RetailDTO retailDTO)
        {
            _allPromotionList = allSalesPromotions;
            _storeInfo = storeInfo;
            _retailDTO = retailDTO;
        }


        /// <summary>
        /// Leaves _retailDTO null; MatchSingleDiscountList still works because it takes the store
        /// and items as arguments and does not read _retailDTO.
        /// </summary>
        public SinglePromotionBp() { }

        /// <summary>
        /// 零售查询活动时过滤匹配的单品折扣活动
        /// </summary>
        /// <param name="inventoryList"></param>
        /// <param name="idMemberType"></param>
        /// <param name="storeDTO"></param>
        /// <returns></returns>
        public Dictionary<string, SalesPromotionDTO> MatchSingleDiscountList(List<InventoryDTO> inventoryList, int idMemberType, StoreDTO storeDTO)
        {
            // Candidates of promotion type "1615" for this member type come from the common
            // helper; a null result gives an empty dictionary instead of a null one.
            List<SalesPromotionDTO> SinglePromotionList = commonBp.PromotionBasicFilter("1615", idMemberType);
            if (SinglePromotionList == null)
            {
                return new Dictionary<string, SalesPromotionDTO>();
            }

            Dictionary<string, SalesPromotionDTO> result = new Dictionary<string, SalesPromotionDTO>();
             SalesPromotionDTO matchPromotionDTO = null;
            foreach(var item in inventoryList)
            {
                // The key joins inventory ID and unit ID with "_", so one item sold in two units
                // is matched twice. A null part becomes empty, e.g. ID 12 with no unit gives
                // "12_".
                string key = item.ID?.ToString() + "_" + item.Idunit?.ToString();
                // Repeated items are matched once per key. A key whose match failed is never
                // added, so a later duplicate of it is matched again and gives the same null
                // result.
                if (!result.ContainsKey(key))
                {
                   matchPromotionDTO = SingleDiscountFilter(SinglePromotionList,item, storeDTO);
                    if (matchPromotionDTO != null)
                    {
                        result.Add(key, matchPromotionDTO);
                    }
                }
            }
            return result;        
        }

        /// <summary>
        /// 匹配返现
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private SalesPromotionDTO MatchSingleCashBack(List<RetailDetailDTO> detailList, string promotionObj)
        {
            // The inherited MatchBaseFilter picks type "1616" candidates for these lines before
            // the switch narrows them by object. An unrecognised promotionObj skips the switch and
            // the first base-filtered candidate is returned.
            List<SalesPromotionDTO> promotionList = MatchBaseFilter(detailList, "1616");

            if (promotionList == null || promotionList.Count == 0)
            {
                return null;
            }
            switch (promotionObj)
            {
                case "1625":
                    promotionList = MatchSinglePromotionsByInventory(promotionList, detailList, StoreInfo);
                    break;
                case "1626":
                    promotionList = MatchSinglePromotionsByClass(promotionList, detailList, StoreInfo);
                    break;
                case "1627":
                    promotionList = MatchSinglePromotionsByCorpBrand(promotionList, detailList, StoreInfo);
                    break;
            }
            if (promotionList == null || promotionList.Count == 0)
            {
                return null;
            }
            // The object matchers return their lists sorted, so index 0 is the preferred match:
            // the newest audited for "1625" and "1627", and the deepest class first for "1626".
            return promotionList[0];
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="detailList"></param>
        /// <param name="promotionObj"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchSingleFullGift(List<RetailDetailDTO> detailList, string promotionObj)
        {
            // Type "1620" candidates; an empty list, never null, is returned when nothing matches,
            // so callers can call Any() directly.
            List<SalesPromotionDTO> promotionList = MatchBaseFilter(detailList, "1620");

            if (promotionList == null || promotionList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            // Lines go through the helper's cash-back and full-gift line filters before object
            // matching, so a line either filter drops cannot count toward a threshold; no
            // remaining lines means no promotions.
            detailList = commonBp.SingleCashBackRetailFilter(detailList);
            detailList = commonBp.SingleFullGiftRetailFilter(detailList);
            if (detailList == null || detailList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            switch (promotionObj)
            {
                case "1625":
                    promotionList = MatchSinglePromotionsByInventory(promotionList, detailList, StoreInfo);
                    break;
                case "1626":
                    promotionList = MatchSinglePromotionsByClass(promotionList, detailList, StoreInfo);
                    break;
                case "1627":
                    promotionList = MatchSinglePromotionsByCorpBrand(promotionList, detailList, StoreInfo);
                    break;
            }
            // For an unrecognised promotionObj the base-filtered list is returned without the
            // object or quantity checks.
            return promotionList;
        }

        /// <summary>
        /// 单品活动完成查询类过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="detailDTOs"></param>
        /// <param name="idStore"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionSingleFilter(List<SalesPromotionDTO> promotionDTOs,
            IList<RetailDetailDTO> detailDTOs, int idStore = 0)
        {
            //合并数量
            commonBp.SyncSalesPromotionMult(promotionDTOs);

            // SyncSalesPromotionMult runs on the candidates first, then only promotions for which
            // IsSingleQuantityMatch finds a satisfied detail (and, for type "1620", a gift entry
            // with quota left) are kept.
            promotionDTOs = promotionDTOs.Where(c => IsSingleQuantityMatch(c, detailDTOs, idStore)).ToList();

            return promotionDTOs;
        }

        /// <summary>
        /// 单品活动完成查询类过滤
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <param name="detailDTOs"></param>
        /// <returns></returns>
        private bool IsSingleQuantityMatch(SalesPromotionDTO salesPromotion, IList<RetailDetailDTO> detailDTOs, int idStore)
        {
            // Only lines whose DiscountRate times MemberDiscountRate reaches the promotion's
            // AboveDiscountEffect count; each missing value reads as 100. For example, both rates
            // null and an effect of 80 gives 10000 >= 80, so the line counts.
            var retailDetailDTOs = detailDTOs.Where(c=> SafeConvert.SafeDecimal(c.DiscountRate, 100M) * SafeConvert.SafeDecimal(c.MemberDiscountRate, 100M) >=
                SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect, 100M)).ToList();
            decimal totalQuantity = default(decimal);
            // ToList never returns null, so totalQuantity is the sum of the qualifying quantities,
            // with a missing quantity counted as 0.
            if (retailDetailDTOs != null)
            {
                totalQuantity = retailDetailDTOs.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0M));
            }

            SalesPromotionDetailDTO matchDetail = null;
            switch (salesPromotion.PromotionObject.Id)
            {
                case "1625":
                     // For "1625" the detail must name the item and unit of the first line
                     // (callers pass one Idinventory_Idunit group), and its QuantityMeet must not
                     // exceed the qualifying total, e.g. QuantityMeet 3 against lines of 2 and 2
                     // gives 3 <= 4, so it matches.
                     matchDetail = salesPromotion.Details.FirstOrDefault(c =>
                        SafeConvert.SafeInt(c.Idinventory) == SafeConvert.SafeInt(detailDTOs[0].Inventory.ID)
                        && SafeConvert.SafeInt(c.Idunit) == SafeConvert.SafeInt(detailDTOs[0].Idunit)
                        && SafeConvert.SafeDecimal(c.QuantityMeet) <= totalQuantity);
                    break;
                case "1626":
                     // For class and brand objects the quantity threshold is checked inside the
                     // helper, against the discount-qualifying lines only.
                     matchDetail = salesPromotion.Details.FirstOrDefault(c => IsMatchForClass(c, retailDetailDTOs));
                    break;
                case "1627":
                    matchDetail = salesPromotion.Details.FirstOrDefault(c => IsMatchForCorpBrand(c, retailDetailDTOs));
                    break;
            }
            // Any other PromotionObject code leaves matchDetail null, which rejects the promotion.
            if (matchDetail == null)
            {
                return false;
            }

            // Only type "1620" has a further gift-quota check; every other type matches once a
            // detail is satisfied.
            if(salesPromotion.PromotionType.Id == "1620")
            {
                // A gift entry with neither a total nor a daily limit can never run out, so the
                // promotion matches at once.
                if(matchDetail.MultDetails.Any(c=>!c.LimitedGiftQuantity.HasValue && !c.DayLimitedGiftQuantity.HasValue))
                {
                    //如果没有限制赠送数量，直接匹配
                    return true;
                }

                bool IsEffective = false;
                // The promotion matches as soon as one gift entry has quota left. The total limit
                // is used when it is set, and otherwise the daily one is used, with the flag true
                // passed to GetUsedQuantity. For example, a limit of 10 with 10 used leaves 0,
                // which does not count, while 7 used leaves 3, which does.
                foreach(var multDetail in matchDetail.MultDetails)
                {
                    decimal maxQuantity = 0M;
                    if(multDetail.LimitedGiftQuantity.HasValue)
                    {
                        decimal useQuantity = commonBp.GetUsedQuantity(SafeConvert.SafeString(idStore), SafeConvert.SafeString(multDetail.Idinventory), SafeConvert.SafeString(salesPromotion.ID), false);
                        maxQuantity = SafeConvert.SafeDecimal(multDetail.LimitedGiftQuantity) - useQuantity;
                    }
                    else
                    {
                        decimal useQuantity = commonBp.GetUsedQuantity(SafeConvert.SafeString(idStore), SafeConvert.SafeString(multDetail.Idinventory), SafeConvert.SafeString(salesPromotion.ID), true);
                        maxQuantity = SafeConvert.SafeDecimal(multDetail.DayLimitedGiftQuantity) - useQuantity;
                    }
                    if (maxQuantity > 0)
                    {
                        IsEffective = true;
                        break;
                    }
                }
               
                return IsEffective;
            }

            return true;
        }

        /// <summary>
        /// 单品活动完成查询类过滤-单品活动匹配主对象是商品分类的情况
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="detailDTOs"></param>
        /// <returns></returns>
        private bool IsMatchForClass(SalesPromotionDetailDTO salesPromotionDetail, IList<RetailDetailDTO> detailDTOs)
        {
            //匹配本行数据
            var matches = detailDTOs.Where(c => commonBp.IsMatchInid(c.Inventory.InventoryClass.InId, salesPromotionDetail.Inid)).ToList();

            // Lines are chosen by comparing the inventory class InId with the detail's Inid
            // through IsMatchInid; no matching line rejects the detail.
            if (matches == null || matches.Count == 0)
            {
                return false;
            }
            // The matching quantities are summed against QuantityMeet, with a missing threshold
            // read as 0; e.g. QuantityMeet 5 with matching lines of 2 and 3 gives 5 >= 5, so the
            // detail is true.
            if (matches.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0M)) >= SafeConvert.SafeDecimal(salesPromotionDetail.QuantityMeet))
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// 单品活动完成查询类过滤-单品活动主对象是企业品牌的情况
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="detailDTOs"></param>
        /// <returns></returns>
        private bool IsMatchForCorpBrand(SalesPromotionDetailDTO salesPromotionDetail, IList<RetailDetailDTO> detailDTOs)
        {
            //匹配本行数据
            var matches = detailDTOs.Where(c => c.Inventory.ProductInfo != null && c.Inventory.ProductInfo.Id == salesPromotionDetail.CorpBrand.Id).ToList();
            // A line matches when its ProductInfo Id equals the detail's CorpBrand Id; lines
            // without ProductInfo never match.
            if (matches == null || matches.Count == 0)
            {
                return false;
            }
            // As in the class check, the quantity sum of the matching lines must reach
            // QuantityMeet.
            if (matches.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0M)) >= SafeConvert.SafeDecimal(salesPromotionDetail.QuantityMeet))
            {
                return true;
            }
            return false;
        }
        #region "筛选"

        /// <summary>
        /// 筛选指定门店下匹配本商品的活动
        /// 按审核日期倒序、活动ID倒序排序
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="inventoryDto"></param>
        /// <param name="idStore"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionFirstFilter(List<SalesPromotionDTO> promotionDTOs, InventoryDTO inventoryDto, int idStore)
        {
            // Keeps "1625" promotions that have a detail for this item and unit (a missing unit
            // reads as 0 on both sides), store scope "2162" and a store entry equal to idStore.
            // The result is ordered with the newest AuditedDate first and the higher numeric ID on
            // ties.
            var query = from promotion in promotionDTOs
                        where promotion.PromotionObject.Id == "1625" &&
                        promotion.Details.Any(c => SafeConvert.SafeInt(c.Idinventory) == SafeConvert.SafeInt(inventoryDto.ID) && SafeConvert.SafeInt(c.Idunit, 0) == SafeConvert.SafeInt(inventoryDto.Idunit, 0)) &&
                        promotion.PromotionStore.Id == "2162" && promotion.Stores.Any(c => SafeConvert.SafeInt(c.Idstore) == idStore)
                        orderby promotion.AuditedDate.Value descending,
                        SafeConvert.SafeInt(promotion.ID) descending
                        select
                        promotion;
            return query.ToList();
        }

        private List<SalesPromotionDTO> DiscountLimitQuantityFilter(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto, int idStore)
        {
            // IsDiscountQuantityLimit can lower RestrictionQuantity on the matching detail, so
            // this filter also changes the promotions it keeps.
            var query = from promotion in matchDTOs
                        where IsDiscountQuantityLimit(promotion, idStore, inventoryDto)
                        select promotion;
            return query.ToList();
        }
        /// <summary>
        /// 折扣类活动数量限制判断
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="idStore"></param>
        /// <param name="inventoryDto"></param>
        /// <returns></returns>
        private bool IsDiscountQuantityLimit(SalesPromotionDTO salesPromotionDetail, int idStore, InventoryDTO inventoryDto)
        {
            // Only "1625" promotions with a detail for this item and unit that carries a total or
            // daily sale limit are checked; all others pass unchanged.
            if (salesPromotionDetail.PromotionObject.Id == "1625")
            {
                var matchDetail = salesPromotionDetail.Details.FirstOrDefault(c =>
                    SafeConvert.SafeInt(c.Idinventory) == SafeConvert.SafeInt(inventoryDto.ID)
                    && SafeConvert.SafeInt(c.Idunit) == SafeConvert.SafeInt(inventoryDto.Idunit));
                decimal restrictionQuantity = 0M;
                if (matchDetail != null)
                {
                    if (matchDetail.DayLimitedSaleQuantity != null || matchDetail.LimitedSaleQuantity != null)
                    {
                        // The total limit takes precedence over the daily one; what remains is the
                        // limit minus the quantity GetUsedQuantity reports for this store, item
                        // and promotion (last argument true for the daily count).
                        if (matchDetail.LimitedSaleQuantity != null)
                        {
                            decimal useQuantity = commonBp.GetUsedQuantity(SafeConvert.SafeString(idStore), SafeConvert.SafeString(matchDetail.Idinventory), SafeConvert.SafeString(salesPromotionDetail.ID), false);
                            restrictionQuantity = SafeConvert.SafeDecimal(matchDetail.LimitedSaleQuantity) - useQuantity;
                        }
                        else
                        {
                            decimal useQuantity = commonBp.GetUsedQuantity(SafeConvert.SafeString(idStore), SafeConvert.SafeString(matchDetail.Idinventory), SafeConvert.SafeString(salesPromotionDetail.ID), true);
                            restrictionQuantity = SafeConvert.SafeDecimal(matchDetail.DayLimitedSaleQuantity) - useQuantity;
                        }
                        // RestrictionQuantity can only decrease here: it is set when empty or
                        // larger than the new remainder, e.g. a stored 5 with a remainder of 3
                        // becomes 3, while a remainder of 8 leaves 5.
                        if (matchDetail.RestrictionQuantity == null || matchDetail.RestrictionQuantity > restrictionQuantity)
                        {
                            matchDetail.RestrictionQuantity = restrictionQuantity;
                        }
                        // A remainder of zero or below rejects the promotion, although
                        // RestrictionQuantity has already been written.
                        return restrictionQuantity > 0;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Picks the fallback whole-bill discount: candidates have DiscountWay "1630" and a
        /// positive OverallDiscountRate, and any whose details name this item and unit, its class
        /// or its brand are removed.
        /// </summary>
        private SalesPromotionDTO LastWholeDiscountFilter(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto)
        {
            //最后匹配的整单折扣活动
            List<SalesPromotionDTO> spWholeDiscount = matchDTOs.Where(item =>
            item.DiscountWay.Id == "1630" &&
            SafeConvert.SafeDecimal(item.OverallDiscountRate) > 0M).ToList();
            if (spWholeDiscount != null && spWholeDiscount.Count > 0)
            {
                // The three removals cover the object codes "1625", "1626" and "1627"; promotions
                // whose Details is null are never removed.
                spWholeDiscount.RemoveAll(c => c.Details != null &&
                c.PromotionObject.Id == "1625" && c.Details.Any(detail => SafeConvert.SafeInt(detail.Idinventory) == SafeConvert.SafeInt(inventoryDto.ID) &&
                SafeConvert.SafeInt(detail.Idunit) == SafeConvert.SafeInt(inventoryDto.Idunit)));
                spWholeDiscount.RemoveAll(c => c.Details != null &&
                        c.PromotionObject.Id == "1626" && c.Details.Any(detail => commonBp.IsMatchInid(inventoryDto.InventoryClass.InId, detail.Inid)));
                spWholeDiscount.RemoveAll(c => c.Details != null &&
                        c.PromotionObject.Id == "1627" && c.Details.Any(detail => inventoryDto.ProductInfo != null && inventoryDto.ProductInfo.Id == detail.CorpBrand.Id));

                if (spWholeDiscount.Count == 0)
                {
                    return null;
                }
                // The most recently audited remaining candidate wins and is flagged
                // IsWholeDiscount true; SingleDiscountFilter clears that flag on any promotion it
                // returns as an item match.
                var lastWholeDiscount = spWholeDiscount.OrderByDescending(c => c.AuditedDate).ToList()[0];
                lastWholeDiscount.IsWholeDiscount = true;
                return lastWholeDiscount;              
            }
            return null;
        }

        /// <summary>
        /// 单品折扣过滤
        /// </summary>
        /// <returns></returns>
        private SalesPromotionDTO SingleDiscountFilter(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto, StoreDTO storeDTO)
        {
            //门店过滤
            matchDTOs = commonBp.PromotionStoreFilter(matchDTOs, storeDTO, false);
            // Nothing left after the store filter means no result at all, not even a whole-bill
            // discount, because that is computed afterwards from the same list.
            if (!matchDTOs.Any())
            {
                return null;
            }
            //最终匹配的整单折扣活动
            SalesPromotionDTO wholeDiscountDTO = LastWholeDiscountFilter(matchDTOs, inventoryDto);

            //对象过滤
            matchDTOs = commonBp.PromotionObjFilter(matchDTOs, inventoryDto, false);
            // The whole-bill candidate, which may be null, is the fallback whenever the object
            // filter or the quota filter leaves no promotion.
            if (!matchDTOs.Any())
            {
                return wholeDiscountDTO;
            }
            //匹配数量限制
            matchDTOs = DiscountLimitQuantityFilter(matchDTOs, inventoryDto, SafeConvert.SafeInt(storeDTO.ID));
            // DiscountLimitQuantityFilter drops promotions whose sale quota is used up, so an
            // exhausted item promotion falls back to the whole-bill one.
            if (!matchDTOs.Any())
            {
                return wholeDiscountDTO;
            }

            // 匹配对象优先级最高指定行,指定店铺
            List<SalesPromotionDTO> firstList = PromotionFirstFilter(matchDTOs, inventoryDto, SafeConvert.SafeInt(storeDTO.ID));

            // A store-specific item promotion wins unless there is a whole-bill candidate audited
            // later whose ID differs from the first of matchDTOs; a missing audit date counts as
            // now. E.g. item audited on day 1 and whole-bill on day 3 returns the whole-bill one.
            if (firstList.Any())
            {
                if (wholeDiscountDTO != null && DateTime.Compare(SafeConvert.SafeDateTime(firstList[0].AuditedDate, DateTime.Now), SafeConvert.SafeDateTime(wholeDiscountDTO.AuditedDate, DateTime.Now)) < 0
                    && wholeDiscountDTO.ID != matchDTOs[0].ID)
                {
                    return wholeDiscountDTO;
                }
                // Promotion objects are reused for every item in MatchSingleDiscountList, so a
                // flag set to true while matching another item must be cleared here.
                firstList[0].IsWholeDiscount = false;

                return firstList[0];
            }

            //如果匹配对象为商品，指定门店下没有匹配到符合指定店铺范围且生效的活动（最小匹配范围为最大适用范围）
            /* 
             * 例：
                （有序）匹配活动:
                多种商品A打(6折) 指定门店全部店铺  --9
                多种商品A打(8折) 全部门店 --8
                则匹配活动：多种商品A打(6折) 全部门店 --8小,全部门店活动为符合条件的最小匹配范围
                
                同样A商品:
                匹配活动：
                 多种商品A打(8折) 指定门店全部店铺  --9
                 指定门店1 --8
                 指定门店2 --7
                 则匹配结果为： 指定门店1 --8指定门店2 --7
                 */
            if (matchDTOs.Any())
            {
                // The second pass reruns the store and object filters with true, the wider scope
                // the example above describes, and then sorts newest audit first with the higher
                // ID on ties before comparing with the whole-bill candidate.
                matchDTOs = commonBp.PromotionStoreFilter(matchDTOs, storeDTO, true);
                matchDTOs = commonBp.PromotionObjFilter(matchDTOs, inventoryDto, true);
                matchDTOs = matchDTOs.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => SafeConvert.SafeInt(c.ID)).ToList();
                //当整单折扣存在的情况下，多主体折扣中的商品折扣，需要在整单折扣之后
                if (wholeDiscountDTO != null && DateTime.Compare(SafeConvert.SafeDateTime(matchDTOs[0].AuditedDate, DateTime.Now), SafeConvert.SafeDateTime(wholeDiscountDTO.AuditedDate, DateTime.Now)) < 0
                    && wholeDiscountDTO.ID != matchDTOs[0].ID)
                {
                    return wholeDiscountDTO;
                }
                matchDTOs[0].IsWholeDiscount = false;//防止混乱 只要有既存在整单折扣又有单品折扣的情况时，这里一定要置标识为false
                return matchDTOs[0];
            }

            return wholeDiscountDTO;
        }

        /// <summary>
        /// 匹配指定零售活动类型下的单品优惠
        /// </summary>
        /// <param name="SinglePromotionList"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchSinglePromotionsByInventory(List<SalesPromotionDTO> SinglePromotionList, List<RetailDetailDTO> detailList, StoreDTO storeDTO)
        {
            // Rate written to the inventory's unit when the line is sold in the inventory's own
            // unit.
            int changRate = 1;//单品换算率
            
            
            List<SalesPromotionDTO> invPromList = SinglePromotionList.Where(c => c.PromotionObject.Id == "1625").ToList();

            if (invPromList == null || invPromList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            // The quantity and gift-quota filter runs before any store filter, with the store ID
            // taken from storeDTO.
            invPromList = PromotionSingleFilter(invPromList, detailList, SafeConvert.SafeInt(storeDTO.ID));

            if (invPromList == null)
            {
                return new List<SalesPromotionDTO>();
            }

            //处理单商品换算率
            //如果用的不是基本单位，需要回写单位给参数，这样计算优惠的方法才能算对
            InventoryDTO inv = detailList[0].Inventory;
            // Writes the line's unit and UnitExchangeRate into the first line's InventoryDTO when
            // they differ, e.g. inventory unit 1 and line unit 2 at rate 12 gives Idunit 2 and
            // ChangeRate 12. PromotionFirstFilter below then matches on the line's unit.
            if (inv.Idunit != detailList[0].Idunit)
            {
                inv.Idunit = detailList[0].Idunit;
                inv.Unit.ChangeRate = detailList[0].UnitExchangeRate;
            }
            else {
                inv.Unit.ChangeRate = changRate;
            }

            //优先匹配指定门店的商品活动
            List<SalesPromotionDTO> firstPromList = PromotionFirstFilter(invPromList, inv, SafeConvert.SafeInt(storeDTO.ID));
            // Promotions bound to this store are returned as they are. Only when none exist is the
            // store filter run with true, and the survivors are sorted newest audit first.
            if (firstPromList != null && firstPromList.Count > 0)
            {
                return firstPromList;
            }
            //指定店铺的活动全部不满足，再查全部店铺的
            invPromList = commonBp.PromotionStoreFilter(invPromList, storeDTO, true);

            if (invPromList != null && invPromList.Count > 0)
            {
                invPromList = invPromList.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => SafeConvert.SafeInt(c.ID)).ToList();

                return invPromList;
            }
            return new List<SalesPromotionDTO>();
        }

        /// <summary>
        /// 匹配指定零售活动类型下的商品分类优惠
        /// </summary>
        /// <param name="SinglePromotionList"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchSinglePromotionsByClass(List<SalesPromotionDTO> SinglePromotionList, List<RetailDetailDTO> detailList, StoreDTO storeDTO)
        {
            // Same pipeline for the class object, except that the store filter runs with false.
            // The sort puts the largest Details[0].InventoryClass.Depth first and the newest audit
            // next.
            List<SalesPromotionDTO> invClassPromList = SinglePromotionList.Where(c => c.PromotionObject.Id == "1626").ToList();

            if (invClassPromList == null || invClassPromList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            invClassPromList = PromotionSingleFilter(invClassPromList, detailList,SafeConvert.SafeInt(storeDTO.ID));
            if (invClassPromList == null || invClassPromList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            //指定店铺的活动全部不满足，再查全部店铺的
            invClassPromList = commonBp.PromotionStoreFilter(invClassPromList, storeDTO, false);
            if (invClassPromList != null && invClassPromList.Count > 0)
            {
                //按照分类层级倒序，审核日期倒序排序
                invClassPromList = invClassPromList.OrderByDescending(c => c.Details[0].InventoryClass.Depth).ThenByDescending(c => c.AuditedDate.Value).ToList();
                return invClassPromList;
            }
            return new List<SalesPromotionDTO>();
        }

        /// <summary>
        /// 匹配指定零售活动类型下的企业品牌优惠
        /// </summary>
        /// <param name="SinglePromotionList"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchSinglePromotionsByCorpBrand(List<SalesPromotionDTO> SinglePromotionList, List<RetailDetailDTO> detailList, StoreDTO storeDTO)
        {
            // Same pipeline for the brand object: quantity filter, store filter with false, then
            // newest audit first with the higher ID on ties.
            List<SalesPromotionDTO> corpBrandPromList = SinglePromotionList.Where(c => c.PromotionObject.Id == "1627").ToList();

            if (corpBrandPromList == null || corpBrandPromList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            corpBrandPromList = PromotionSingleFilter(corpBrandPromList, detailList, SafeConvert.SafeInt(storeDTO.ID));
            if (corpBrandPromList == null || corpBrandPromList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }

            //指定店铺的活动全部不满足，再查全部店铺的
            corpBrandPromList = commonBp.PromotionStoreFilter(corpBrandPromList, storeDTO, false);
            if (corpBrandPromList != null && corpBrandPromList.Count > 0)
            {
                corpBrandPromList = corpBrandPromList.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => SafeConvert.SafeInt(c.ID)).ToList();
                return corpBrandPromList;
            }
            return new List<SalesPromotionDTO>();
        }

        #endregion

        #region "单品折扣、单品赠品、单品返现"

        /// <summary>
        /// 通过单品返现方式获取RetailPromotionReturnDTO
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private RetailPromotionReturnDTO GetSingleCashBack(List<RetailDetailDTO> detailList)
        {
            // The object codes are tried in the order "1625", "1626", "1627", and the first
            // non-null result ends the search, so one group gets at most one cash-back.
            RetailPromotionReturnDTO retailPromotionDTO = GetSingleCashBack(detailList, "1625");
            if(retailPromotionDTO == null)
            {
                retailPromotionDTO = GetSingleCashBack(detailList, "1626");
            }
            if (retailPromotionDTO == null)
            {
                retailPromotionDTO = GetSingleCashBack(detailList, "1627");
            }

            return retailPromotionDTO;
        }

        /// <summary>
        /// 通过单品返现方式获取RetailPromotionReturnDTO
        /// </summary>
        /// <param name="detailList"></param>
        /// <param name="promotionObj"></param>
        /// <returns></returns>
        private RetailPromotionReturnDTO GetSingleCashBack(List<RetailDetailDTO> detailList, string promotionObj)
        {
            // MatchSingleCashBack returns null when nothing matches, and that null is passed on to
            // ToSinglePromotionReturnDTO.
            var promotionDto = MatchSingleCashBack(detailList, promotionObj);
            var dto = this.ToSinglePromotionReturnDTO(promotionDto, detailList);
            return dto;
        }

        /// <summary>
        /// 获取最佳组合获取所有的单品返现
        /// </summary>
        /// <returns></returns>
        public bool GetAllSingleCashBack()
        {
            bool result = false;
            RetailPromotionReturnDTO dto = null;
            // Each Idinventory_Idunit group is matched separately, and every result is applied to
            // the whole sale through the INewRetail service; the method returns true once at least
            // one cash-back ran.
            var retail = EAP.Aop.ServiceFactory.getService<INewRetail>();
            var words = _retailDTO.RetailDetails.GroupBy(c => SafeConvert.SafeString(c.Idinventory) + "_" + SafeConvert.SafeString(c.Idunit)).ToList();
            foreach (var item in words)
            {
                var itemDetails = item.ToList();
                dto = GetSingleCashBack(itemDetails);

                if (dto != null)
                {
                    retail.RunCashBackPromotion(dto, _retailDTO);
                    result = true;
                }

            }
            return result;
        }



        /// <summary>
        /// 单品赠品
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private List<RetailPromotionReturnDTO> GetSingleFullGift(List<RetailDetailDTO> detailList,
            List<FreeItem> allFreeItems, string promotionObj)
        {
            // Unlike cash-back, every matching promotion for the given object yields gift options;
            // an empty match returns an empty list.
            List<SalesPromotionDTO> promotionList = MatchSingleFullGift(detailList, promotionObj);
            List<RetailPromotionReturnDTO> returnDTOs = new List<RetailPromotionReturnDTO>();
            if (!promotionList.Any()) return returnDTOs;

            // One task per promotion; i fills the slots in the same order as promotionList.
            Task[] tt = new Task[promotionList.Count];

            int i = 0;
            foreach (var promotion in promotionList)
            {
                RetailPromotionReturnDTO tmpDTO = ToSinglePromotionReturnDTO(promotion, detailList);
                // tmpDTO and maxQuantity are declared inside the loop, so each task captures its
                // own copies. Details whose QuantityMeet exceeds the lines' total are skipped,
                // e.g. QuantityMeet 5 against a total of 4.
                decimal maxQuantity = tmpDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity));
                tt[i] = ServiceFactory.Async(() =>
                {
                    foreach (var item in tmpDTO.Details)
                    {
                        if (SafeConvert.SafeDecimal(item.QuantityMeet) > maxQuantity) continue;
                        RetailPromotionReturnDTO returnDTO = getRetailPromotionReturnInfo(tmpDTO, item, allFreeItems, detailList);
                        if (returnDTO != null)
                        {
                            // All tasks add to the same list, so additions are locked on it, and
                            // the order of results follows task completion rather than promotion
                            // order.
                            lock (returnDTOs)
                            {
                                returnDTOs.Add(returnDTO);
                            }
                        }
                    }
                });
                i++;
            }

            // The list is returned only after every task has finished.
            Task.WaitAll(tt);
            return returnDTOs;
        }

        private RetailPromotionReturnDTO getRetailPromotionReturnInfo(RetailPromotionReturnDTO tmpDTO,
            SalesPromotionDetailDTO item, List<FreeItem> allFreeItems, List<RetailDetailDTO> detailList)
        {
            // The clone is narrowed to the single detail, and its RetailDetails list is replaced
            // before CalcSingleRetailDetails appends the qualifying lines to it. A detail with no
            // gifts gives null.
            RetailPromotionReturnDTO returnDTO = (RetailPromotionReturnDTO)tmpDTO.Clone();
            returnDTO.Details = new List<SalesPromotionDetailDTO>() { item };
            returnDTO.PromotionDesc = GetPromotionDesc(returnDTO);
            returnDTO.RetailDetails = new List<RetailDetailDTO>();
            CalcSingleRetailDetails(detailList, item, returnDTO);

            returnDTO.PromotionGifts = new List<RetailDetailDTO>();
            var goList = ToGiftsDTO(returnDTO.Details[0]);
            if (goList == null || goList.Count == 0) return null;
            returnDTO.PromotionGifts.AddRange(goList);
            // MultDetails is set to null once the gift inventory ids are read from it. The gift
            // list has to be built from Details[0] before this point, since ToGiftsDTO reads the
            // same detail.
            returnDTO.GiftItem = SafeConvert.SafeDecimal(returnDTO.Details[0].GiftItem);
            returnDTO.ViewInfos = new List<ViewInfoDTO>();
            // Gift inventory IDs are joined with commas, e.g. entries with Idinventory 5 and 9
            // give "5,9", with a missing ID read as 0; this string and GiftItem choose the gift
            // view entries from allFreeItems.
            var reIds = string.Join(",", returnDTO.Details[0].MultDetails.Select(c => SafeConvert.SafeInt(c.Idinventory)));
            returnDTO.Details[0].MultDetails = null;
            returnDTO.ViewInfos = GetGiftsViewInfo(SafeConvert.SafeDecimal(returnDTO.Details[0].GiftItem), allFreeItems
                , reIds);

            return returnDTO;
        }

        public List<RetailPromotionReturnDTO> GetAllSingleFullGift(List<FreeItem> allFreeItems)
        {
            List<RetailPromotionReturnDTO> retailPromotionList = new List<RetailPromotionReturnDTO>();
            List<RetailPromotionReturnDTO> tmpList = null;
            // For each Idinventory_Idunit group, the gift options for all three object codes are
            // collected, not just the first that matches.
            var words = _retailDTO.RetailDetails.GroupBy(c => SafeConvert.SafeString(c.Idinventory) + "_" + SafeConvert.SafeString(c.Idunit)).ToList();
            foreach (var item in words)
            {
                var itemDetails = item.ToList();

                tmpList = GetSingleFullGift(itemDetails, allFreeItems, "1625");
                if (tmpList != null)
                {
                    retailPromotionList.AddRange(tmpList);
                }
                tmpList = GetSingleFullGift(itemDetails, allFreeItems, "1626");
                if (tmpList != null)
                {
                    retailPromotionList.AddRange(tmpList);
                }
                tmpList = GetSingleFullGift(itemDetails, allFreeItems, "1627");
                if (tmpList != null)
                {
                    retailPromotionList.AddRange(tmpList);
                }
            }
            return retailPromotionList;
        }

        /// <summary>
        /// 自身递归赠送
        /// </summary>
        /// <param name="detailList"></param>
        /// <param name="promotionObj"></param>
        private void SelfSingleFullGift(List<RetailDetailDTO> detailList, string promotionObj)
        {
            // Applies the gifts directly to _retailDTO instead of returning options; each matched
            // promotion is expanded into one clone per satisfied detail.
            List<SalesPromotionDTO> matchPromList = MatchSingleFullGift(detailList, promotionObj);
            RunGiftPromotionBp gift = new RunGiftPromotionBp();
            if (matchPromList.Any())
            {
                RetailPromotionReturnDTO returnDTO = null;
                foreach (var item in matchPromList)
                {
                    RetailPromotionReturnDTO tmpDTO = ToSinglePromotionReturnDTO(item, detailList);
                    // Details are sorted with the largest QuantityMeet first, so higher thresholds
                    // are applied before lower ones.
                    tmpDTO.Details = tmpDTO.Details.OrderByDescending(c => c.QuantityMeet).ToList();
                    foreach (var detail in tmpDTO.Details)
                    {
                        CalcSingleRetailDetails(detailList, detail, tmpDTO);
                        decimal tmpTotalQuantity = tmpDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity));//因为此类优惠会执行多次,一个匹配行会赠送多行,不能一次计算匹配行真实拥有的数量
                        if (SafeConvert.SafeDecimal(detail.QuantityMeet) > tmpTotalQuantity) continue;
                        returnDTO = (RetailPromotionReturnDTO)tmpDTO.Clone();
                        returnDTO.Details = new List<SalesPromotionDetailDTO>() { detail };

                        // Each satisfied detail is applied to the sale by RunGiftPromotionBp; one
                        // promotion can therefore add gifts several times.
                        gift.SelfRunGiftRetailDetail(returnDTO, _retailDTO);
                    }
                }
            }
        }

        public bool RunSingleFullGift()
        {
            // Every group is run for "1625", "1626" and "1627" in turn, so later objects see the
            // sale already changed by earlier gifts.
            var words = _retailDTO.RetailDetails.GroupBy(c => SafeConvert.SafeString(c.Idinventory) + "_" + SafeConvert.SafeString(c.Idunit)).ToList();
            foreach (var item in words)
            {
                var itemDetails = item.ToList();
                //计算订单行活动 并赠送
                SelfSingleFullGift(itemDetails, "1625");
                SelfSingleFullGift(itemDetails, "1626");
                SelfSingleFullGift(itemDetails, "1627");
            }


            // The result is true when any line carries a promotion detail of type "1620" after the
            // run, including one that was already there before the call.
            return _retailDTO.RetailDetails.ToList().Exists((item) => item.PromotionDetails != null && item.PromotionDetails.Any(c => c.PromotionType.Id == "1620"));
        }

        /// <summary>
        /// Store and object filters run with false, and each survivor becomes a return DTO through
        /// ToPromotionReturnDTO; a null input gives an empty list.
        /// </summary>
        private List<RetailPromotionReturnDTO> MatchSingleCashBack(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto, StoreDTO storeDTO)
        {
            List<RetailPromotionReturnDTO> returnList = new List<RetailPromotionReturnDTO>();
            if (matchDTOs == null)
            {
                return new List<RetailPromotionReturnDTO>();
            }

            //门店过滤
            matchDTOs = commonBp.PromotionStoreFilter(matchDTOs, storeDTO, false);
            //对象过滤
            matchDTOs = commonBp.PromotionObjFilter(matchDTOs, inventoryDto, false);

            //在将每个活动实体转换成RetailPromotionReturnDTO
            foreach (var item in matchDTOs)
            {
                returnList.Add(ToPromotionReturnDTO(item, inventoryDto, true));
            }

            return returnList;
        }
        private List<RetailPromotionReturnDTO> MatchSingleFullGift(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto, StoreDTO storeDTO)
        {
            List<RetailPromotionReturnDTO> returnList = new List<RetailPromotionReturnDTO>();
            if (matchDTOs == null)
            {
                return new List<RetailPromotionReturnDTO> ();
            }

            // Replaces the inherited _storeInfo, so later calls on this instance see storeDTO as
            // the current store.
            _storeInfo = storeDTO;

            //门店过滤
            matchDTOs = commonBp.PromotionStoreFilter(matchDTOs, storeDTO, false);
            //对象过滤
            matchDTOs = commonBp.PromotionObjFilter(matchDTOs, inventoryDto, false);

            //将每个活动实体转换成RetailPromotionReturnDTO
            RetailPromotionReturnDTO tmpDTO = null;
            foreach (var item in matchDTOs)
            {
                RetailPromotionReturnDTO returnDTO = ToPromotionReturnDTO(item, inventoryDto, true);

                foreach (var detail in returnDTO.Details)
                {
                    // Each detail gets its own clone holding only that detail. Details without
                    // gifts are skipped, and MultDetails is emptied once the gift lines have been
                    // built from it.
                    tmpDTO = (RetailPromotionReturnDTO)returnDTO.Clone();
                    tmpDTO.Details = new List<SalesPromotionDetailDTO>() { detail };
                    tmpDTO.PromotionGifts = new List<RetailDetailDTO>();
                    var goList = ToGiftsDTO(tmpDTO.Details[0]);
                    if (goList == null || goList.Count == 0) continue;
                    tmpDTO.PromotionGifts.AddRange(goList);
                    tmpDTO.Details[0].MultDetails = new List<SalesPromotionMultDetailDTO>();
                    tmpDTO.GiftItem = SafeConvert.SafeDecimal(tmpDTO.Details[0].GiftItem);
                    returnList.Add(tmpDTO);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Filters the lines in three steps: the helper's filter for the promotion type, then the
        /// discount threshold (missing rates read as 100), then the class or brand for "1626" or
        /// "1627". The result is appended to returnDTO.RetailDetails rather than replacing it, so
        /// callers that need a fresh list must reset it first.
        /// </summary>
        private void CalcSingleRetailDetails(List<RetailDetailDTO> detailList, SalesPromotionDetailDTO salesPromotionDetail, RetailPromotionReturnDTO returnDTO)
        {
            //过滤掉不满足的所有行
            detailList = commonBp.GetRetailDetailsFilter(detailList, returnDTO.PromotionType);
            List<RetailDetailDTO> retailDetailDTOs = detailList.Where(c => SafeConvert.SafeDecimal(c.DiscountRate, 100M) * SafeConvert.SafeDecimal(c.MemberDiscountRate, 100M)
                >= SafeConvert.SafeDecimal(returnDTO.AboveDiscountEffect, 100M)).ToList();
            if (returnDTO.PromotionObject == "1626")
            {
                retailDetailDTOs = retailDetailDTOs.Where(c => commonBp.IsMatchInid(c.Inventory.InventoryClass.InId, salesPromotionDetail.Inid)).ToList();
            }
            if (returnDTO.PromotionObject == "1627")
            {
                retailDetailDTOs = retailDetailDTOs.Where(c => c.Inventory.ProductInfo != null && c.Inventory.ProductInfo.Id == salesPromotionDetail.CorpBrand.Id).ToList();
            }
            // Where and ToList never return null, so the qualifying lines are always appended,
            // possibly as an empty range.
            if (retailDetailDTOs != null)
            {
                returnDTO.RetailDetails.AddRange(retailDetailDTOs);
            }
        }
        #endregion
    }
}
