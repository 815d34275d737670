/*
 * Finds and applies whole-order retail promotions for one store and one retail order: cash back,
 * full-amount gifts, and the type matched with code "1619". Each Match method narrows the
 * candidate promotions in stages: a base filter by promotion type code, a threshold check against
 * the order lines' total amount or quantity, a gift-stock check for gifts, and then the store
 * filter. A Match method returns an empty list as soon as a stage leaves nothing. The Get methods
 * turn the matches into return DTOs without applying them, while the Run methods try the newest
 * audited promotion first and apply it through the retail service or the gift runner. Some steps
 * change a promotion's Details list in place.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.PR.DTO;
using Ufida.T.RE.DTO;
using Ufida.T.AA.DR.DTO;
using Ufida.T.DR.Base;
using Ufida.T.RE.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.PR.BP
{
    /// <summary>
    /// 整单活动业务处理类
    /// </summary>
    public class WholePromotionBp : RetailPromotionBase
    {
        /// <summary>
        /// 单据
        /// </summary>
        readonly RetailDTO _retailDTO;

        /// <summary>
        /// 公用处理程序
        /// </summary>
        readonly RetailPromotionBp commonBp = new RetailPromotionBp();

        /// <summary>
        /// 初始化整单过滤对象
        /// </summary>
        /// <param name="storeInfo">门店</param>
        /// <param name="allSalesPromotions">所有活动</param>
        /// <param name="retailDTO">零售单</param>
        public WholePromotionBp(StoreDTO storeInfo, List<SalesPromotionDTO> allSalesPromotions, RetailDTO retailDTO)
        {
            // The promotion list and store go into fields declared by the base class. The order is
            // kept here so the Get methods and MatchWholeFullSingle can read its lines without
            // taking them as an argument.
            _allPromotionList = allSalesPromotions;
            _storeInfo = storeInfo;
            _retailDTO = retailDTO;
        }


        /// <summary>
        /// 匹配适用的活动
        /// </summary>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchWholeCashBack(List<RetailDetailDTO> detailDTOs)
        {
            //基础过滤
            var matchedList = this.MatchBaseFilter(detailDTOs, "1617");

            // Each stage returns a fresh empty list rather than null once nothing is left, so
            // RunWholeCashBack can call Any() on the result directly.
            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            //条件过滤
            matchedList = this.PromotionWholeFilter(matchedList, detailDTOs);

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();
            
            //使用门店过滤
            matchedList = commonBp.PromotionStoreFilter(matchedList, this.StoreInfo, true);

            return matchedList;
        }

        /// <summary>
        /// 匹配适用的活动（整单满赠）
        /// </summary>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchWholeFullGift(List<RetailDetailDTO> detailDTOs)
        {
            //基础过滤
            var matchedList = this.MatchBaseFilter(detailDTOs, "1621");

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            // Keeps a promotion if at least one tier's AmountMeet is no more than the lines' total
            // for that promotion. For example, tiers of 100 and 300 with a total of 150 pass on
            // the 100 tier. The total is computed per promotion because GetTotalAmount takes the
            // promotion as an argument.
            matchedList = matchedList.Where(c => c.Details.Any(xx => SafeConvert.SafeDecimal(xx.AmountMeet) <= commonBp.GetTotalAmount(detailDTOs, c))).ToList();

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            //赠品数量与时间过滤
            matchedList = this.PromotionGiftsQuantityFilter(matchedList, StoreInfo.ID.SafeInt());

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            //使用门店过滤
            matchedList = commonBp.PromotionStoreFilter(matchedList, StoreInfo, true);

            return matchedList;
        }

        /// <summary>
        /// 匹配适用的活动（整单抓换购）
        /// </summary>
        /// <returns></returns>
        private List<SalesPromotionDTO> MatchWholeFullSingle()
        {
            //基础过滤
            var matchedList = MatchBaseFilter(_retailDTO.RetailDetails, "1619");

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            // Uses the same amount threshold as the gift match, but this type has no gift-quantity
            // check. The lines come from the constructor's order rather than a parameter, so the
            // whole order is always tested.
            matchedList = matchedList.Where(c => c.Details.Any(xx => SafeConvert.SafeDecimal(xx.AmountMeet) <= commonBp.GetTotalAmount(_retailDTO.RetailDetails.ToList(), c))).ToList();

            if (matchedList == null || matchedList.Count == 0)
                return new List<SalesPromotionDTO>();

            //使用门店过滤
            matchedList = commonBp.PromotionStoreFilter(matchedList, StoreInfo, true);

            return matchedList;
        }

        /// <summary>
        /// 整单活动的过滤条件
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionWholeFilter(List<SalesPromotionDTO> promotionDTOs, List<RetailDetailDTO> detailDTOs)
        {
            // Promotions are gathered in four passes keyed by CashBackWay.Id. The result is
            // therefore grouped by way code in the order 1633, 1634, 2112, 2113 rather than kept
            // in input order, and a promotion with any other way code is dropped.
            var returnPromotions = new List<SalesPromotionDTO>();

            var promotionList = promotionDTOs.Where(c =>
                c.CashBackWay.Id == "1633" &&
                c.Details.Any(xx => SafeConvert.SafeDecimal(xx.AmountMeet) <= commonBp.GetTotalAmount(detailDTOs, c)));

            if (promotionList != null)
                returnPromotions.AddRange(promotionList);

            promotionList = promotionDTOs.Where(c =>
                  c.CashBackWay.Id == "1634" &&
                  c.Details.Any(xx => SafeConvert.SafeDecimal(xx.AmountMeet) <= commonBp.GetTotalAmount(detailDTOs, c)));

            if (promotionList != null)
                returnPromotions.AddRange(promotionList);

            // This way code is the only one tested by piece count. A tier passes when its
            // PieceMeet is no more than the lines' total quantity, for example PieceMeet 3 with 5
            // units in the lines.
            promotionList = promotionDTOs.Where(c =>
                 c.CashBackWay.Id == "2112" &&
                 c.Details.Any(xx => SafeConvert.SafeDecimal(xx.PieceMeet) <= commonBp.GetTotalQuantity(detailDTOs, c)));

            if (promotionList != null)
                returnPromotions.AddRange(promotionList);

            promotionList = promotionDTOs.Where(c =>
                 c.CashBackWay.Id == "2113" &&
                 c.Details.Any(xx => SafeConvert.SafeDecimal(xx.AmountMeet) <= commonBp.GetTotalAmount(detailDTOs, c)));

            if (promotionList != null)
                returnPromotions.AddRange(promotionList);

            return returnPromotions;
        }

        /// <summary>
        /// 赠品数量与时间过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="idStore"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionGiftsQuantityFilter(List<SalesPromotionDTO> promotionDTOs, int idStore)
        {
            var returnPromotions = new List<SalesPromotionDTO>();

            // Runs once on the whole list before the loop reads each tier's MultDetails.
            commonBp.SyncSalesPromotionMult(promotionDTOs);

            foreach (SalesPromotionDTO item in promotionDTOs)
            {
                bool IsEnable = false;
                // Walks tiers from the end so that removing the current one does not shift the
                // index of those still to visit.
                for (int i = item.Details.Count - 1; i >= 0; i--)
                {
                    // A tier with any gift entry that has neither a total nor a daily limit is
                    // kept without a stock check and makes the promotion eligible.
                    if (item.Details[i].MultDetails.Any(c => !c.LimitedGiftQuantity.HasValue && !c.DayLimitedGiftQuantity.HasValue))
                    {
                        IsEnable = true;
                        continue;
                    }
                    // Tiers whose limited gifts are all used up are removed from the promotion
                    // object itself, so callers see only tiers that still have gifts. The
                    // promotion is kept only if at least one tier survives.
                    bool detailEnable = isEnableForLimitQuantity(item.Details[i], idStore, item.ID.SafeString());
                    IsEnable = IsEnable || detailEnable;
                    if (!detailEnable)
                    {
                        item.Details.Remove(item.Details[i]);
                    }
                }
                if (IsEnable)
                {
                    returnPromotions.Add(item);
                }
            }

            return returnPromotions;
        }

        /// <summary>
        /// 判断限制数量是否可用
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="idStore"></param>
        /// <param name="idsalesPromotionDTO"></param>
        /// <returns></returns>
        private bool isEnableForLimitQuantity(SalesPromotionDetailDTO salesPromotionDetail, int idStore, string idsalesPromotionDTO)
        {
            // Returns true at the first gift entry with stock left. If an entry has a total limit,
            // that limit is used even when a daily limit is also set; otherwise the daily limit is
            // used, and the last GetUsedQuantity argument differs between the two cases. Example:
            // a total limit of 10 with 7 used leaves 3, so the tier is usable; with 10 used it
            // leaves 0, and the next entry is checked. An empty MultDetails gives false.
            bool IsEnable = false;
            decimal quantity = new decimal();
            foreach (var multDetail in salesPromotionDetail.MultDetails)
            {
                if (multDetail.LimitedGiftQuantity.HasValue)
                {
                    var usedQuantity = commonBp.GetUsedQuantity(idStore.SafeString(), multDetail.Idinventory.SafeString(), idsalesPromotionDTO, false);
                    quantity = multDetail.LimitedGiftQuantity.SafeDecimal() - usedQuantity;
                }
                else
                {
                    var usedQuantity = commonBp.GetUsedQuantity(idStore.SafeString(), multDetail.Idinventory.SafeString(), idsalesPromotionDTO, true);
                    quantity = multDetail.DayLimitedGiftQuantity.SafeDecimal() - usedQuantity;
                }
                if (quantity > 0)
                {
                    IsEnable = true;
                    break;
                }
            }
            return IsEnable;
        }

        /// <summary>
        /// 匹配整单返现
        /// </summary>
        public List<RetailPromotionReturnDTO> GetWholeCashBack()
        {
            // Builds one return DTO per matched promotion from the full order lines. A null result
            // from ToPromotionReturnDTO is skipped.
            var hitMasterList = MatchWholeCashBack(_retailDTO.RetailDetails.ToList());

            var promotionReturnList = new List<RetailPromotionReturnDTO>();

            if (hitMasterList != null)
            {
                foreach (SalesPromotionDTO item in hitMasterList)
                {
                    RetailPromotionReturnDTO returnDTO = ToPromotionReturnDTO(item, _retailDTO.RetailDetails.ToList());
                    if (returnDTO != null)
                        promotionReturnList.Add(returnDTO);
                }
            }

            return promotionReturnList;
        }

        /// <summary>
        /// 匹配整单满赠
        /// </summary>
        public List<RetailPromotionReturnDTO> GetWholeFullGift(List<FreeItem> allFreeItems)
        {
            var hitMasterList = MatchWholeFullGift(_retailDTO.RetailDetails.ToList());

            var promotionReturnList = new List<RetailPromotionReturnDTO>();

            if (hitMasterList != null)
            {
                foreach (SalesPromotionDTO item in hitMasterList)
                {
                    // Each promotion may yield several entries, which are flattened into one list.
                    // The last argument is true here and false in GetWholeFullSingle.
                    List<RetailPromotionReturnDTO> list = ToPromotionReturnList(item, _retailDTO, allFreeItems, true);
                    if (list != null && list.Count > 0)
                    {
                        promotionReturnList.AddRange(list);
                    }
                }
            }

            return promotionReturnList;
        }

        /// <summary>
        /// 匹配整单抓换购
        /// </summary>
        public List<RetailPromotionReturnDTO> GetWholeFullSingle(List<FreeItem> allFreeItems)
        {
            var hitMasterList = MatchWholeFullSingle();

            var promotionReturnList = new List<RetailPromotionReturnDTO>();

            if (hitMasterList != null)
            {
                foreach (SalesPromotionDTO item in hitMasterList)
                {
                    List<RetailPromotionReturnDTO> list = ToPromotionReturnList(item, _retailDTO, allFreeItems, false);
                    if (list != null && list.Count > 0)
                    {
                        promotionReturnList.AddRange(list);
                    }
                }
            }

            return promotionReturnList;
        }

        /// <summary>
        /// 执行整单返现活动
        /// </summary>
        /// <param name="retailDetailList">零售单行</param>
        public void RunWholeCashBack(List<RetailDetailDTO> retailDetailList)
        {
            var promotionList = this.MatchWholeCashBack(retailDetailList);

            // MatchWholeCashBack returns an empty list rather than null, so an empty match ends
            // the run with nothing applied.
            if (!promotionList.Any())
                return;

            //按审批时间进行排序，取最新的第一条
            var promotionItem = promotionList.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => c.ID.SafeInt()).ToList()[0];

            // Only the newest promotion by AuditedDate is applied, with the higher numeric ID
            // winning ties. Its DTO is built from the lines passed in, while the service also
            // receives the constructor's order.
            var promotionReturn = ToPromotionReturnDTO(promotionItem, retailDetailList);

            ServiceFactory.getService<INewRetail>().RunCashBackPromotion(promotionReturn, _retailDTO);
        }

        /// <summary>
        /// 执行整单满赠的活动
        /// </summary>
        public void RunWholeFullGift(List<RetailDetailDTO> retailDetailList)
        {
            var promotionList = this.MatchWholeFullGift(retailDetailList);

            if (!promotionList.Any())
                return;

            // Uses the same newest-first order as cash back, but here each promotion is tried in
            // turn, and the run stops at the first one whose gift is applied.
            promotionList = promotionList.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => c.ID.SafeInt()).ToList();

            foreach (SalesPromotionDTO item in promotionList)
            {
                // Skips a promotion with no tiers, since it has nothing to try.
                if (item.Details.Any())
                {
                    if (RunWholeFullGift(item, retailDetailList))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 执行整单满赠的活动
        /// </summary>
        /// <param name="promotionDTO">促销活动</param>
        /// <param name="retailDetailList">零售单行</param>
        /// <returns></returns>
        public bool RunWholeFullGift(SalesPromotionDTO promotionDTO, List<RetailDetailDTO> retailDetailList)
        {
            // A new gift runner is created for each call. Its SelfRunGiftRetailDetail decides
            // whether a tier is actually applied.
            RunGiftPromotionBp proBp = new RunGiftPromotionBp();

            //整单满赠
            RetailPromotionReturnDTO returnHead = ToReturnHeadDTO(promotionDTO);

            RetailPromotionReturnDTO returnDTO = null;

            //倒叙
            promotionDTO.Details = promotionDTO.Details.OrderByDescending(c => c.AmountMeet.SafeDecimal()).ToList();

            // Tiers were just sorted by AmountMeet from high to low, replacing the promotion's own
            // Details list, so the largest tier the order reaches is tried first. Example: with
            // tiers of 300, 200 and 100 and a total of 250, the loop skips 300, tries 200, and
            // falls back to 100 only if 200 cannot be applied.
            foreach (SalesPromotionDetailDTO item in promotionDTO.Details)
            {
                // The filtered list replaces retailDetailList, so each tier applies the filter
                // again to the previous tier's result, and the total is recomputed from that list
                // every time.
                retailDetailList = commonBp.GetRetailDetailsFilter(retailDetailList, returnHead.PromotionType);//获取零售单行

                decimal totalAmount = commonBp.GetTotalAmount(retailDetailList, promotionDTO); //获取零售单单行小计

                //判断金额是否满足
                if (item.AmountMeet.SafeDecimal() > totalAmount)
                    continue;

                // Each attempt builds its DTO from a Clone of the shared head, then adds the
                // filtered lines and sets Details to just the current tier.
                returnDTO = returnHead.Clone() as RetailPromotionReturnDTO;

                returnDTO.RetailDetails.AddRange(retailDetailList);

                returnDTO.Details = new List<SalesPromotionDetailDTO>() { item };

                if (proBp.SelfRunGiftRetailDetail(returnDTO, _retailDTO))
                {
                    return true;
                }
            }
            // False means no tier met the amount or every attempt was refused, which lets the
            // caller move on to the next promotion.
            return false;
        }
    }
}
