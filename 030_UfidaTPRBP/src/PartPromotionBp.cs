/*
 * Finds which cash-back and full-gift promotions a retail document qualifies for, under type codes
 * "1618" and "1622". It either returns them as candidate results or applies them one after
 * another. Matching runs in stages. First, the inherited MatchBaseFilter narrows the store's
 * promotion list. Next, a threshold filter compares each promotion's quantity or amount condition
 * with the qualifying retail lines. For gifts, a limit filter then drops promotions whose gift
 * allowances are used up. The Get methods only build return DTOs. The Run methods apply the
 * promotion with the latest audit date through another service and recurse on the rest. Line
 * totals, line filters and used-gift counts come from the shared RetailPromotionBp helper held in
 * commonBp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.PR.DTO;
using Ufida.T.DR.Base;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.BP
{
    public class PartPromotionBp : RetailPromotionBase
    {
        /// <summary>
        /// Retail document under evaluation. The Get methods read its RetailDetails, and the Run
        /// methods pass the whole document to the services that apply a promotion.
        /// </summary>
        private readonly RetailDTO _retailDTO;
        /// <summary>
        /// Shared helper used by every stage for quantity and amount totals, line filters,
        /// used-gift counts, remaining gift limits and inventory access data.
        /// </summary>
        private readonly RetailPromotionBp commonBp = new RetailPromotionBp();

        /// <summary>
        /// Stores the promotion list and store in base-class fields, which the inherited matching
        /// members read. A constructed instance is therefore needed before any Get or Run call.
        /// </summary>
        public PartPromotionBp(StoreDTO storeInfo, List<SalesPromotionDTO> allSalesPromotions, RetailDTO retailDTO)
        {
            this._allPromotionList = allSalesPromotions;
            this._storeInfo = storeInfo;
            this._retailDTO = retailDTO;
        }

        #region Part

        #region 匹配

        /// <summary>
        /// Returns the base-filtered list unchanged when it is null or empty, so callers may
        /// receive null. Otherwise, only promotions whose thresholds the document's full detail
        /// list meets survive.
        /// </summary>
        private List<SalesPromotionDTO> MatchPartCashBack()
        {
            List<SalesPromotionDTO> matchPromotionList = this.MatchBaseFilter(this._retailDTO.RetailDetails, "1618");
            if (matchPromotionList == null || matchPromotionList.Count == 0)
            {
                return matchPromotionList;
            }
            matchPromotionList = this.PartCashBackFilter(matchPromotionList, this._retailDTO.RetailDetails);
            return matchPromotionList;
        }
        

        private List<SalesPromotionDTO> MatchPartFullGift()
        {
            List<SalesPromotionDTO> matchDTOs = this.MatchBaseFilter(this._retailDTO.RetailDetails, "1622");
            if (matchDTOs == null || matchDTOs.Count == 0)
            {
                return matchDTOs;
            }
            matchDTOs = this.PartFullGiftFilter(matchDTOs, this._retailDTO.RetailDetails);
            if (matchDTOs == null || matchDTOs.Count == 0)
            {
                return matchDTOs;
            }
            // Final stage: drops promotions where no gift line is uncapped and every capped gift
            // line has no remaining quantity at this store.
            matchDTOs = this.PromotionPartGiftsQuantityFilter(matchDTOs, this.StoreInfo.ID.SafeInt(0));
            return matchDTOs;
        }
        #endregion

        #region 过滤

        /// <summary>
        /// Keeps promotions under three rules and returns them grouped by rule, not in input order.
        /// A promotion fitting none of the rules is dropped. Because the meet and truss codes
        /// differ between rules, no promotion is added twice. For quantity with truss code "2111",
        /// and for amount, reaching any one SubsDetails tier is enough. For example, tiers of 5 and
        /// 10 with 7 qualifying units pass.
        /// </summary>
        private List<SalesPromotionDTO> PartCashBackFilter(List<SalesPromotionDTO> promotionDTOs, IList<RetailDetailDTO> retailDetailList)
        {
            List<SalesPromotionDTO> destDTOs = new List<SalesPromotionDTO>();
            IEnumerable<SalesPromotionDTO> query = promotionDTOs.Where(c => c.MeetCondition.Id == "1628"
                                                                                  && c.TrussCondition.Id == "2111"
                                                                                  && c.SubsDetails.Any(xx => xx.QuantityMeet.SafeDecimal() <= this.commonBp.GetPartQuantity(retailDetailList, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }

            // Truss code "2110" requires each Details row to be met on its own. For example, rows
            // needing 2 and 3 units with 2 and 1 matching units fail, because the second row falls
            // short.
            query = promotionDTOs.Where(c => c.MeetCondition.Id == "1628"
                                                                && c.TrussCondition.Id == "2110"
                                                                && c.Details.All(xx => xx.TrussQuantity.SafeDecimal() <= this.GetPartDetailQuantity(retailDetailList, xx, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }

            query = promotionDTOs.Where(c => c.MeetCondition.Id == "1629"
                                                                && c.SubsDetails.Any(xx => xx.AmountMeet.SafeDecimal() <= this.commonBp.GetPartAmount(retailDetailList, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }
            return destDTOs;
        }

        /// <summary>
        /// Same three rules as PartCashBackFilter, except that the quantity and amount thresholds
        /// come from the promotion's own QuantityMeet and AmountMeet, not from its SubsDetails
        /// tiers.
        /// </summary>
        private List<SalesPromotionDTO> PartFullGiftFilter(List<SalesPromotionDTO> promotionDTOs, IList<RetailDetailDTO> detailDTOs)
        {
            List<SalesPromotionDTO> destDTOs = new List<SalesPromotionDTO>();
            IEnumerable<SalesPromotionDTO> query = promotionDTOs.Where(c => c.MeetCondition.Id == "1628"
                                                                                  && c.TrussCondition.Id == "2111"
                                                                                  && (c.QuantityMeet.SafeDecimal() <= this.commonBp.GetPartQuantity(detailDTOs, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }

            query = promotionDTOs.Where(c => c.MeetCondition.Id == "1628"
                                                                && c.TrussCondition.Id == "2110"
                                                                && c.Details.All(xx => xx.TrussQuantity.SafeDecimal() <= this.GetPartDetailQuantity(detailDTOs, xx, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }

            query = promotionDTOs.Where(c => c.MeetCondition.Id == "1629"
                                                                && (c.AmountMeet.SafeDecimal() <= this.commonBp.GetPartAmount(detailDTOs, c)));
            if (query != null)
            {
                destDTOs.AddRange(query);
            }
            return destDTOs;
        }

        /// <summary>
        /// Sums the Quantity of the retail lines that GetPartDetailObjFilter assigns to one
        /// promotion detail row. For example, matching lines of 2 and 1.5 give 3.5. With no
        /// matching line the result is 0.
        /// </summary>
        public decimal GetPartDetailQuantity(IList<RetailDetailDTO> retailDetailList, SalesPromotionDetailDTO detailDTO, SalesPromotionDTO salesPromotion)
        {
            List<RetailDetailDTO> objDTOs = this.GetPartDetailObjFilter(retailDetailList, detailDTO, salesPromotion);
            if (objDTOs != null)
            {
                return objDTOs.Sum(c => c.Quantity.SafeDecimal());
            }
            return 0;
        }

        /// <summary>
        /// First keeps only the lines that GetDiscountEffectFilter admits for the promotion's
        /// AboveDiscountEffect. It then matches them to the detail row by the promotion's object
        /// code: inventory and unit for "1625", class via IsMatchInid for "1626", brand for "1627".
        /// Any other code leaves the list empty, so that detail row counts as zero quantity.
        /// </summary>
        private List<RetailDetailDTO> GetPartDetailObjFilter(IList<RetailDetailDTO> retailDetailList, SalesPromotionDetailDTO detailDTO, SalesPromotionDTO salesPromotion)
        {
            List<RetailDetailDTO> destList = new List<RetailDetailDTO>();
            List<RetailDetailDTO> additionDTOs = this.commonBp.GetDiscountEffectFilter(retailDetailList, salesPromotion.AboveDiscountEffect.SafeDecimal());
            if (additionDTOs == null || additionDTOs.Count == 0)
            {
                return destList;
            }

            if (salesPromotion.PromotionObject.Id == "1625")
            {
                destList = additionDTOs.Where(c => detailDTO.Idinventory.SafeInt(0) == c.Idinventory.SafeInt(0)
                                                  && detailDTO.Idunit.SafeInt(0) == c.Idunit.SafeInt(0)).ToList();
            }
            if (salesPromotion.PromotionObject.Id == "1626")
            {
                destList = additionDTOs.Where(c => this.commonBp.IsMatchInid(c.Inventory.InventoryClass.InId.SafeString(), detailDTO.Inid)).ToList();
            }
            if (salesPromotion.PromotionObject.Id == "1627")
            {
                // Lines whose inventory has no ProductInfo are excluded before the brand ids are
                // compared.
                destList = additionDTOs.Where(c => c.Inventory.ProductInfo != null
                                                  && detailDTO.CorpBrand.Id == c.Inventory.ProductInfo.Id).ToList();
            }
            return destList;
        }
        #endregion

        #region 转换

        /// <summary>
        /// A promotion is kept if any gift line has neither limit, or if any gift line still has
        /// room. For each gift line, the total limit is used when set, otherwise the daily one.
        /// GetUsedQuantity's count for this store, gift and promotion is subtracted from it.
        /// Example: a total limit of 10 with 10 used gives 0, so the next gift line is tried. A
        /// limit of 10 with 7 used gives 3 and keeps the promotion.
        /// </summary>
        private List<SalesPromotionDTO> PromotionPartGiftsQuantityFilter(List<SalesPromotionDTO> promotionDTOs, int idStore)
        {
            List<SalesPromotionDTO> destDTOs = new List<SalesPromotionDTO>();
            foreach (SalesPromotionDTO dto in promotionDTOs)
            {
                bool isUsed = false;
                if (dto.SubsDetails.Any(c => c.LimitedGiftQuantity == null && c.DayLimitedGiftQuantity == null))
                {
                    isUsed = true;
                }
                else
                {
                    decimal usedQuantity = 0;
                    foreach (SalesPromotionSubsDetailDTO subsDto in dto.SubsDetails)
                    {
                        if (subsDto.LimitedGiftQuantity != null)
                        {
                            decimal quantity = this.commonBp.GetUsedQuantity(idStore.SafeString(), subsDto.Idinventory.SafeString(), dto.ID.SafeString(), false);
                            usedQuantity = subsDto.LimitedGiftQuantity.SafeDecimal() - quantity;
                        }
                        else
                        {
                            decimal quantity = this.commonBp.GetUsedQuantity(idStore.SafeString(), subsDto.Idinventory.SafeString(), dto.ID.SafeString(), true);
                            usedQuantity = subsDto.DayLimitedGiftQuantity.SafeDecimal() - quantity;
                        }
                        if (usedQuantity > 0)
                        {
                            isUsed = true;
                            break;
                        }

                    }
                }
                if (isUsed)
                {
                    destDTOs.Add(dto);
                }

            }
            return destDTOs;
        }

        /// <summary>
        /// Builds one return DTO per matched promotion over the full retail detail list. Promotions
        /// whose conversion yields null are left out, and nothing is applied to the document here.
        /// </summary>
        public List<RetailPromotionReturnDTO> GetPartCashBack()
        {
            List<SalesPromotionDTO> matchDTOs = this.MatchPartCashBack();
            List<RetailPromotionReturnDTO> returnDTOs = new List<RetailPromotionReturnDTO>();
            if (matchDTOs != null)
            {
                foreach (SalesPromotionDTO promotionDTO in matchDTOs)
                {
                    RetailPromotionReturnDTO returnDTO = this.ToPromotionReturnDTO(promotionDTO, this._retailDTO.RetailDetails.ToList());
                    if (returnDTO != null)
                    {
                        returnDTOs.Add(returnDTO);
                    }
                }
            }
            return returnDTOs;
        }

        /// <summary>
        /// Like GetPartCashBack, but each result also gets its gift lines from ToPartGiftsDTO. A
        /// promotion that ends up with no gift line is left out of the result entirely.
        /// </summary>
        public List<RetailPromotionReturnDTO> GetPartFullGift(List<FreeItem> allFreeItems)
        {
            List<SalesPromotionDTO> matchDTOs = this.MatchPartFullGift();
            List<RetailPromotionReturnDTO> returnDTOs = new List<RetailPromotionReturnDTO>();

            if (matchDTOs != null)
            {
                foreach (SalesPromotionDTO dto in matchDTOs)
                {
                    RetailPromotionReturnDTO giftReturnDTO = this.ToPromotionReturnDTO(dto, this._retailDTO.RetailDetails.ToList());
                    if (giftReturnDTO != null)
                    {
                        giftReturnDTO.PromotionGifts = new List<RetailDetailDTO>();
                        List<RetailDetailDTO> partGiftsDTOs = this.ToPartGiftsDTO(giftReturnDTO.SubsDetails);
                        if (partGiftsDTOs != null && partGiftsDTOs.Count != 0)
                        {

                            giftReturnDTO.PromotionGifts.AddRange(partGiftsDTOs);
                            // Collects the inventory ids of the gifts that got a line, before
                            // SubsDetails is cleared on the next line.
                            string strIds = string.Join(",", partGiftsDTOs.Select(c => c.Idinventory.SafeInt(0)));
                            giftReturnDTO.SubsDetails = null;
                            giftReturnDTO.GiftItem = giftReturnDTO.GiftItem.SafeDecimal();
                            giftReturnDTO.ViewInfos = new List<ViewInfoDTO>();
                            // View infos are built from the normalized GiftItem value, the
                            // supplied free items and the id list collected above.
                            giftReturnDTO.ViewInfos = this.GetGiftsViewInfo(giftReturnDTO.GiftItem.SafeDecimal(), allFreeItems, strIds);


                            returnDTOs.Add(giftReturnDTO);
                        }
                    }
                }
            }
            return returnDTOs;

        }

        /// <summary>
        /// Turns each subs detail into a zero-quantity retail line for a gift. This happens only
        /// for inventories found in the access data, which is fetched once for all ids in a single
        /// comma-joined call.
        /// </summary>
        private List<RetailDetailDTO> ToPartGiftsDTO(IList<SalesPromotionSubsDetailDTO> subsDetailDTOs)
        {
            int orderNoIndex = 1;

            List<RetailDetailDTO> giftPromotionRetailDetails = new List<RetailDetailDTO>();
            if (subsDetailDTOs != null && subsDetailDTOs.Count > 0)
            {
                var inStr = string.Join(",", subsDetailDTOs.Select(c => c.Idinventory));
                var authData = commonBp.GetInventoryAuthData(inStr);
                foreach (SalesPromotionSubsDetailDTO subsDetailDTO in subsDetailDTOs)
                {
                    if (authData.Contains(subsDetailDTO.Idinventory.SafeString()))
                    {
                        // For capped gifts, the limit on the subs detail itself is overwritten
                        // with the remaining quantity from GetLimitedGiftQuantity. A gift with
                        // nothing left gets no line. A gift with neither limit skips this check.
                        if (subsDetailDTO.LimitedGiftQuantity != null || subsDetailDTO.DayLimitedGiftQuantity != null)
                        {                         
                            subsDetailDTO.LimitedGiftQuantity = this.commonBp.GetLimitedGiftQuantity(subsDetailDTO.LimitedGiftQuantity, subsDetailDTO.DayLimitedGiftQuantity, subsDetailDTO.Idinventory.SafeString(),
                                                         subsDetailDTO.IdsalesPromotionDTO.SafeString(), StoreInfo.ID.SafeString());
                            if (subsDetailDTO.LimitedGiftQuantity <= 0)
                            {
                                continue;
                            }
                        }

                        RetailDetailDTO detailDTO = new RetailDetailDTO
                        {
                            MemberDiscountRate = orderNoIndex,
                            DiscountRate = orderNoIndex,
                            TotalDiscountRate = orderNoIndex,
                            Idinventory = subsDetailDTO.Idinventory.SafeInt(0),
                            Inventory = subsDetailDTO.Inventory,
                            Idunit = subsDetailDTO.Idunit.SafeInt(0),
                            Unit = subsDetailDTO.Unit,
                            Quantity = 0,
                            RetailPrice = subsDetailDTO.RetailPrice,
                            TaxPrice = subsDetailDTO.AdditionalPrice.SafeDecimal()
                        };
                        // The remaining limit is kept on the line as the dynamic field
                        // "LimitedGiftQuantity". For a gift with neither limit, this value is
                        // null.
                        detailDTO.SetDynamicFieldValue("LimitedGiftQuantity", subsDetailDTO.LimitedGiftQuantity);
                        giftPromotionRetailDetails.Add(detailDTO);
                    }
                }
            }
            return giftPromotionRetailDetails;
        }
        #endregion

        #region 创建

        /// <summary>
        /// Entry point for applying "1618" promotions to the given lines. It returns early when the
        /// base match finds nothing.
        /// </summary>
        public void RunPartCashBack(List<RetailDetailDTO> retailDetailList)
        {
            List<SalesPromotionDTO> matchDTOs = this.MatchBaseFilter(retailDetailList, "1618");
            if (!matchDTOs.Any())
            {
                return;
            }
            this.RunPartCashBack(matchDTOs, retailDetailList);
        }

        /// <summary>
        /// Applies one promotion per call, then recurses. Each call filters the lines for code
        /// "1618", re-checks thresholds against them, applies the newest qualifying promotion,
        /// removes it and calls again. Recursion ends when no lines or no qualifying promotions
        /// remain, so each promotion is applied at most once.
        /// </summary>
        private void RunPartCashBack(List<SalesPromotionDTO> matchDTOs, List<RetailDetailDTO> retailDetailList)
        {
            List<RetailDetailDTO> availableDetailDTOs = this.commonBp.GetRetailDetailsFilter(retailDetailList, "1618");
            if (!availableDetailDTOs.Any())
            {
                return;
            }

            matchDTOs = this.PartCashBackFilter(matchDTOs, availableDetailDTOs);
            if (!matchDTOs.Any())
            {
                return;
            }

            // Newest AuditedDate wins, and a tie goes to the higher ID. With A (day 2, ID 5), B
            // (day 2, ID 9) and C (day 1, ID 20), B runs first.
            SalesPromotionDTO promotionDTO = matchDTOs.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => c.ID.SafeInt(0)).ToList()[0];
            RetailPromotionReturnDTO returnDTO = this.ToPromotionReturnDTO(promotionDTO, availableDetailDTOs);
            ServiceFactory.getService<INewRetail>().RunCashBackPromotion(returnDTO, this._retailDTO);
            matchDTOs.Remove(promotionDTO);
            // Passes the already filtered lines, so each round filters the previous round's result
            // again rather than the caller's original list.
            this.RunPartCashBack(matchDTOs, availableDetailDTOs);
        }

        public void RunPartFullGift(List<RetailDetailDTO> retailDetailList)
        {
            List<SalesPromotionDTO> matchDTOs = this.MatchBaseFilter(retailDetailList, "1622");
            if (!matchDTOs.Any())
            {
                return;
            }
            this.RunPartFullGift(matchDTOs, retailDetailList);
        }


        /// <summary>
        /// Same recursion as the cash-back version, but the return DTO is assembled here. It gets
        /// the header, all subs detail and detail rows, and the lines GetPartObjFilter assigns to
        /// the promotion, then goes to RunGiftPromotionBp. A new RunGiftPromotionBp is created on
        /// each round.
        /// </summary>
        private void RunPartFullGift(List<SalesPromotionDTO> matchDTOs, List<RetailDetailDTO> retailDetailList)
        {
            RunGiftPromotionBp promotionBp = new RunGiftPromotionBp();
            List<RetailDetailDTO> availableDetailDTOs = this.commonBp.GetRetailDetailsFilter(retailDetailList, "1622");
            if (!availableDetailDTOs.Any())
            {
                return;
            }

            matchDTOs = this.PartFullGiftFilter(matchDTOs, availableDetailDTOs);
            if (!matchDTOs.Any())
            {
                return;
            }

            SalesPromotionDTO promotionDTO = matchDTOs.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => c.ID.SafeInt(0)).ToList()[0];
            RetailPromotionReturnDTO returnDTO = this.ToReturnHeadDTO(promotionDTO);
            returnDTO.SubsDetails.AddRange(promotionDTO.SubsDetails);
            returnDTO.Details.AddRange(promotionDTO.Details);
            returnDTO.RetailDetails.AddRange(this.commonBp.GetPartObjFilter(availableDetailDTOs, promotionDTO));
            promotionBp.SelfRunGiftRetailDetail(returnDTO, this._retailDTO);
            matchDTOs.Remove(promotionDTO);
            this.RunPartFullGift(matchDTOs, availableDetailDTOs);
        }
        #endregion

        #endregion

    }
}
