/*
 * Applies a gift promotion to a retail sale. It works out how many times the promotion threshold
 * is met, then for each multiple picks matching untagged retail lines as gifts, splitting a line
 * when only part of its quantity may be given. Gift lines from all multiples share one list, so a
 * later multiple adds only what its higher cap allows beyond what is already collected. Split-off
 * lines are appended to the sale with new codes and recalculated. Gift lines are marked present so
 * later passes skip them, and at the end they are repriced through the retail service and the sale
 * is merged.
 */
using Ufida.T.DR.Base;
using Ufida.T.PR.DTO;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.EAP.Aop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.PR.BP
{
    public class RunGiftPromotionBp
    {
        /// <summary>
        /// Runs the multiples in order, starting at 1, and stops at the first one the sale no
        /// longer meets. Applies the gifts and returns true only when some gift line was collected
        /// and returnDTO.RetailDetails is not empty; otherwise it returns false.
        /// </summary>
        public bool SelfRunGiftRetailDetail(RetailPromotionReturnDTO returnDTO, RetailDTO retailDTO)
        {
            List<RetailDetailDTO> giftRetailDetailList = new List<RetailDetailDTO>();
            // With a maximum of 0 the loop body never runs, the gift list stays empty and the
            // method returns false.
            int maxMult = GetMaxPromotionMult(returnDTO);

            for (int i = 1; i <= maxMult; i++)
            {
                // A multiple that is not met ends the loop, because every higher multiple needs at
                // least as much.
                if (!IsMeetPromotion(returnDTO, i))
                {
                    break;
                }
                // The "1622" code takes gifts from the substitute details; "1621" and every other
                // code take them from the multiple details of the first promotion detail.
                switch (returnDTO.PromotionType)
                {
                    case "1622":
                        GetPartGiftDetailList(returnDTO, retailDTO, i, giftRetailDetailList);
                        break;
                    case "1621":
                        GetWholeGiftDetailList(returnDTO, retailDTO, i, giftRetailDetailList);
                        break;
                    default:
                        GetWholeGiftDetailList(returnDTO, retailDTO, i, giftRetailDetailList);
                        break;
                }
            }
            // Gifts are applied only when both lists hold lines; no retail line is converted
            // otherwise.
            if (giftRetailDetailList.Any() && returnDTO.RetailDetails.Any())
            {
                ExecSelfFullGift(returnDTO, giftRetailDetailList, retailDTO);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shared helper used for inventory data, gift limits and class matching by both gift paths
        /// and the quantity calculations.
        /// </summary>
        readonly RetailPromotionBp commonBp = new RetailPromotionBp();
        private void GetPartGiftDetailList(RetailPromotionReturnDTO returnDTO, RetailDTO retailDTO, int mult, List<RetailDetailDTO> giftRetailDetailList)
        {
            // Builds a comma-separated id list such as "12,15" from every substitute detail for
            // one GetInventoryAuthData call.
            string idInventory = string.Join(",", returnDTO.SubsDetails.Select(c => (object)c.Idinventory));
            List<string> inventoryAuthDataList = commonBp.GetInventoryAuthData(idInventory);
            // The cap grows with the multiple: with GiftItem 2, the third pass allows up to 6 gift
            // units in total.
            int maxGiftQuantity = mult * SafeConvert.SafeInt(returnDTO.GiftItem, 0);

            // The sorted list is written back, so each later multiple also walks substitutes from
            // the lowest RetailPrice up and the shared cap is used on cheaper items first.
            returnDTO.SubsDetails = returnDTO.SubsDetails.OrderBy(c => SafeConvert.SafeDecimal(c.RetailPrice, 0)).ToList();
            foreach (SalesPromotionSubsDetailDTO subsDetail in returnDTO.SubsDetails)
            {
                CalcPartGiftDetailList(inventoryAuthDataList, subsDetail, returnDTO, retailDTO, maxGiftQuantity, giftRetailDetailList);
            }
        }

        /// <summary>
        /// Turns one substitute detail into gift lines, leaving giftRetailDetailList unchanged when
        /// any check fails.
        /// </summary>
        private void CalcPartGiftDetailList(List<string> idInventoryList, SalesPromotionSubsDetailDTO subsDetailDTO, RetailPromotionReturnDTO returnDTO,
            RetailDTO retailDTO, int maxGiftQuantity, List<RetailDetailDTO> giftRetailDetailList)
        {
            // A substitute whose inventory id is missing from the GetInventoryAuthData result
            // gives no gifts.
            if (!idInventoryList.Contains(SafeConvert.SafeString(subsDetailDTO.Idinventory, "")))
            {
                return;
            }

            // Candidates match on inventory and unit, are not yet marked present and carry no
            // promotion type; the present check stops lines taken in an earlier multiple from
            // being taken again.
            List<RetailDetailDTO> pureGiftList = retailDTO.RetailDetails.Where(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(subsDetailDTO.Idinventory, "")
                    && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(subsDetailDTO.Idunit, "") && !c.IsPresent && string.IsNullOrWhiteSpace(c.PromotionTypeStr)).ToList();

            if (!pureGiftList.Any())
            {
                return;
            }
            if (subsDetailDTO.LimitedGiftQuantity != null || subsDetailDTO.DayLimitedGiftQuantity != null)
            {
                // The recalculated limit is stored back on the detail, so the next multiple starts
                // from this value rather than the configured one.
                subsDetailDTO.LimitedGiftQuantity = commonBp.GetLimitedGiftQuantity(subsDetailDTO.LimitedGiftQuantity,
                    subsDetailDTO.DayLimitedGiftQuantity, SafeConvert.SafeString(subsDetailDTO.Idinventory, ""), SafeConvert.SafeString(subsDetailDTO.IdsalesPromotionDTO, ""), SafeConvert.SafeString(retailDTO.Idstore, ""));
                if (subsDetailDTO.LimitedGiftQuantity <= 0)
                {
                    return;
                }
            }

            // The quantity still allowed for this detail after the overall cap and the per-item
            // limit; zero or less means nothing more is given.
            decimal currentGiftQty = GetCurrentGiftQuantity(maxGiftQuantity, returnDTO.PromotionCode, retailDTO, subsDetailDTO, giftRetailDetailList);
            if (currentGiftQty <= 0)
            {
                return;
            }


            foreach (RetailDetailDTO pureGift in pureGiftList)
            {
                // The additional price is parked on each candidate line; ConvertToGift later reads
                // it back as the gift's tax price.
                pureGift.SetDynamicFieldValue("giftTaxPrice", SafeConvert.SafeDecimal(subsDetailDTO.AdditionalPrice, 0));
            }

            giftRetailDetailList.AddRange(GetGiftDetailList(returnDTO, pureGiftList, currentGiftQty,retailDTO));
        }

        /// <summary>
        /// Uses only Details[0], so the promotion must carry at least one detail. Unlike the
        /// substitute path, multiple details are walked in their stored order.
        /// </summary>
        private void GetWholeGiftDetailList(RetailPromotionReturnDTO returnDTO, RetailDTO retailDTO, int mult, List<RetailDetailDTO> giftRetailDetailList)
        {
            string idInventory = string.Join(",", returnDTO.Details[0].MultDetails.Select(c => (object)c.Idinventory));
            List<string> inventoryAuthDataList = commonBp.GetInventoryAuthData(idInventory);
            int maxGiftQuantity = mult * SafeConvert.SafeInt(returnDTO.Details[0].GiftItem, 0);

            foreach (SalesPromotionMultDetailDTO multDetail in returnDTO.Details[0].MultDetails)
            {
                CalcWholeGiftDetailList(inventoryAuthDataList, multDetail, returnDTO, retailDTO, maxGiftQuantity, giftRetailDetailList);
            }
        }

        /// <summary>
        /// Same steps as the substitute path, applied to one multiple detail.
        /// </summary>
        private void CalcWholeGiftDetailList(List<string> idInventoryList, SalesPromotionMultDetailDTO multDetailDTO, RetailPromotionReturnDTO returnDTO,
            RetailDTO retailDTO, int maxGiftQuantity, List<RetailDetailDTO> giftRetailDetailList)
        {
            if (!idInventoryList.Contains(SafeConvert.SafeString(multDetailDTO.Idinventory, "")))
            {
                return;
            }

            List<RetailDetailDTO> pureGiftList = retailDTO.RetailDetails.Where(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(multDetailDTO.Idinventory, "")
                    && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(multDetailDTO.Idunit, "") && !c.IsPresent && string.IsNullOrWhiteSpace(c.PromotionTypeStr)).ToList();

            if (!pureGiftList.Any())
            {
                return;
            }

            if (multDetailDTO.LimitedGiftQuantity != null || multDetailDTO.DayLimitedGiftQuantity != null)
            {
                // The limit returned here replaces the detail's value and is reused by later
                // multiples.
                multDetailDTO.LimitedGiftQuantity = commonBp.GetLimitedGiftQuantity(multDetailDTO.LimitedGiftQuantity, multDetailDTO.DayLimitedGiftQuantity,
                    SafeConvert.SafeString(multDetailDTO.Idinventory, ""), SafeConvert.SafeString(multDetailDTO.IdsalesPromotionDTO, ""), SafeConvert.SafeString(retailDTO.Idstore, ""));
                if (multDetailDTO.LimitedGiftQuantity <= 0)
                {
                    return;
                }
            }

            // Resolves to the overload that takes a multiple detail.
            decimal currentGiftQty = GetCurrentGiftQuantity(maxGiftQuantity, returnDTO.PromotionCode, retailDTO, multDetailDTO, giftRetailDetailList);
            if (currentGiftQty <= 0)
            {
                return;
            }

            foreach (RetailDetailDTO pureGift in pureGiftList)
            {
                pureGift.SetDynamicFieldValue("giftTaxPrice", SafeConvert.SafeDecimal(multDetailDTO.AdditionalPrice, 0));
            }

            giftRetailDetailList.AddRange(GetGiftDetailList(returnDTO, pureGiftList, currentGiftQty, retailDTO));
        }

        /// <summary>
        /// Splits the candidate lines into those with no inventory-and-unit match in
        /// returnDTO.RetailDetails and those with one. The first group is cut down to the allowed
        /// quantity; any shortfall is filled from the second group, sorted by TaxPrice. All chosen
        /// lines are marked present and returned.
        /// </summary>
        private List<RetailDetailDTO> GetGiftDetailList(RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> giftDetailList,
            decimal currentGiftQuantity,RetailDTO retailDTO)
        {
            //返回赠品POS已经存在的实体数据
            List<RetailDetailDTO> posPureGiftList = giftDetailList.Where(c => !returnDTO.RetailDetails.Any(k => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(k.Idinventory, "")
                && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(k.Idunit, ""))).ToList();

            //返回赠品POS还不存在的实体数据
            List<RetailDetailDTO> returnGiftList = giftDetailList.Where(c => returnDTO.RetailDetails.Any(k => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(k.Idinventory, "")
                && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(k.Idunit, ""))).OrderBy(c => c.TaxPrice).ToList();
            // Total quantity of the unmatched lines, used first.
            decimal posGiftQuantity = posPureGiftList.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            //POS已有的赠品数量 大于 当前赠品数量，则直接继续拆分POS已有的数量
            if (posGiftQuantity > currentGiftQuantity)
            {
                // Only when the unmatched lines hold more than allowed are they cut, so that they
                // add up to exactly currentGiftQuantity.
                posPureGiftList = SpiltGiftDetail(retailDTO,posPureGiftList, currentGiftQuantity);
            }
            //POS已有的赠品数量 小于 当前赠品数量，则走限量控制
            decimal controlGiftQuantity = currentGiftQuantity - posGiftQuantity;
            // The shortfall is taken from matched lines only when there is a positive remainder
            // and such lines exist. CalcGiftQuantityControl reads the first of these lines, so
            // this check guards it.
            if (controlGiftQuantity > 0 && returnGiftList.Any())
            {
                // Returns an int, so only whole units are taken from the matched lines.
                int controlGiftQty = GetCommonGiftQuantity(returnDTO, returnGiftList, controlGiftQuantity);
                //限量必须是整数-->向下取整
                SplitRetailDetails(returnDTO, controlGiftQty, returnGiftList, retailDTO, posPureGiftList);
            }

            // Marking the lines present keeps them out of the candidate filter in later multiples.
            foreach (RetailDetailDTO retailDetail in posPureGiftList)
            {
                retailDetail.IsPresent = true;
            }
            return posPureGiftList;
        }

        //拆分POS中的赠品数据，主要用于 POS零售明细中存在赠品，并且满足数量小于之前的赠品数量时的情况
        private List<RetailDetailDTO> SpiltGiftDetail(RetailDTO retailDTO, List<RetailDetailDTO> pureGiftList,
            decimal currentGiftQuantity)
        {
            // Keeps a running total of line quantities. Lines that fit wholly under
            // currentGiftQuantity are kept; the line that crosses it is cut; lines after it are
            // left out. Example: quantities 2, 3, 4 with a limit of 4 keep the 2, cut the 3 into 2
            // kept and 1 new, and drop the 4.
            var giftRetailDetailList = new List<RetailDetailDTO>();
            decimal startQuantity = 0;
            pureGiftList.ForEach(item =>
            {
                startQuantity += SafeConvert.SafeDecimal(item.Quantity, 0);
                if (startQuantity <= currentGiftQuantity)
                {
                    giftRetailDetailList.Add(item);
                }
                else
                {
                    // The part of this line still allowed: the limit minus the total before this
                    // line, so 4 - 2 = 2 in the example; zero or less means the limit is already
                    // used.
                    decimal currentGiftQtyDesc = currentGiftQuantity - (startQuantity - SafeConvert.SafeDecimal(item.Quantity, 0));
                    if (currentGiftQtyDesc > 0)
                    {
                        // The clone is taken before the quantity changes, so it still holds the
                        // full quantity and gets the rest after subtraction.
                        RetailDetailDTO retailDetailDTO = (RetailDetailDTO)item.Clone();
                        item.Quantity = currentGiftQtyDesc;
                        giftRetailDetailList.Add(item);
                        //拆分出一条新的零售明细，实体不是赠品
                        retailDetailDTO.Quantity = retailDetailDTO.Quantity - item.Quantity;
                        retailDTO.RetailDetails.Add(retailDetailDTO);
                        // The new line's code is the sale's line count after adding it, padded to
                        // four digits, so a seventh line gets "0007".
                        retailDetailDTO.Code = retailDTO.RetailDetails.Count.ToString().PadLeft(4, '0');

                        //重新计算金额
                        new REAlgorithmHelper().QuantityChange(retailDTO, item);
                        new REAlgorithmHelper().QuantityChange(retailDTO, retailDetailDTO);
                    }
                }
            });
            return giftRetailDetailList;
        }

        //获取最小倍数
        private int GetMinMultQuantity(RetailPromotionReturnDTO returnDTO)
        {
            // For each promotion detail, divides the matching retail quantity by that detail's
            // TrussQuantity and keeps the smallest result. Example: quantities 8 and 6 against
            // truss quantities 2 and 3 give 4 and 2, so 2. Returns 0 when there are no details.
            int mult = 0;
            bool multSet = false;
            decimal quantity = 0;
            foreach (var detail in returnDTO.Details)
            {
                switch (returnDTO.PromotionObject)
                {
                    case "1625":
                        // Matches by inventory and unit, compared as integers.
                        quantity = returnDTO.RetailDetails.Where(c => SafeConvert.SafeInt(c.Idinventory, 0) == SafeConvert.SafeInt(detail.Idinventory, 0)
                        && SafeConvert.SafeInt(c.Idunit, 0) == SafeConvert.SafeInt(detail.Idunit, 0)).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                        break;
                    case "1626":
                        // Matches by inventory class through IsMatchInid; details without an Inid
                        // match nothing.
                        quantity = returnDTO.RetailDetails.Where(c => detail.Inid != null && commonBp.IsMatchInid(c.Inventory.InventoryClass.InId, detail.Inid)).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                        break;
                    case "1627":
                        // Matches by product info id against the detail's brand id.
                        quantity = returnDTO.RetailDetails.Where(c => c.Inventory.ProductInfo != null && c.Inventory.ProductInfo.Id == detail.CorpBrand.Id).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                        break;
                    default:
                        quantity = 0;
                        break;
                }

                int trussQty = SafeConvert.SafeInt(quantity / SafeConvert.SafeDecimal(detail.TrussQuantity, 0), 0);
                // The minimum is taken over every detail, so a detail that gives 0 makes the
                // result 0.
                if (!multSet || trussQty <= mult)
                {
                    mult = trussQty;
                    multSet = true;
                }
            }
            return mult;
        }

        //获取最大倍数
        private int GetMaxPromotionMult(RetailPromotionReturnDTO returnDTO)
        {
            // A promotion that is not marked multiple-gift always runs exactly one multiple.
            if (!returnDTO.IsMultipleGift)
            {
                return 1;
            }
            decimal meetAmount = 0;
            decimal quantity = 0;
            // The "1629" condition compares amounts. The promotion-level threshold is replaced by
            // the first detail's threshold for type "1621".
            if (returnDTO.MeetCondition == "1629")
            {
                meetAmount = SafeConvert.SafeDecimal(returnDTO.AmountMeet, 0);
                if (returnDTO.PromotionType == "1621")
                {
                    meetAmount = SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0);
                }
                decimal retailAmount = returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.TaxAmount, 0));
                if (retailAmount < meetAmount)
                {
                    // A total below the threshold means not even one multiple, and the caller's
                    // loop does not run.
                    return 0;
                }
                // Example: a tax amount total of 300 against a threshold of 100 gives 3.
                return SafeConvert.SafeInt(retailAmount / SafeConvert.SafeDecimal(meetAmount, 0), 0);
            }

            quantity = 0;
            if (returnDTO.TrussCondition == "2110")
            {
                // The "2110" condition uses the per-detail minimum instead of one overall
                // threshold.
                return GetMinMultQuantity(returnDTO);
            }

            // Quantity condition: the first detail's threshold replaces the promotion-level one
            // for type "1620".
            quantity = SafeConvert.SafeDecimal(returnDTO.QuantityMeet, 0);
            if (returnDTO.PromotionType == "1620")
            {
                quantity = SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0);
            }

            decimal Allquantity = returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            // Example: 9 units against a threshold of 3 give 3.
            return SafeConvert.SafeInt(Allquantity / SafeConvert.SafeDecimal(quantity, 0), 0);
        }
  
        //该方法目的：返回POS新增零售明细对应数量，或者满足数量控制要求的赠品数量
        private int GetCommonGiftQuantity(RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> retailDetailGiftList, decimal remainQuantity)
        {
            // Works out how many units may be taken from lines already matched in
            // returnDTO.RetailDetails, capped by remainQuantity. The rule used follows the same
            // condition codes as GetMaxPromotionMult.
            decimal quantity = 0;
            decimal meetAmount = 0;
            decimal controlQuantity = 0;
            if (returnDTO.MeetCondition == "1629")
            {
                meetAmount = SafeConvert.SafeDecimal(returnDTO.AmountMeet, 0);
                if (returnDTO.PromotionType == "1621")
                {
                    meetAmount = SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0);
                }
                decimal retailAmount = returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.TaxAmount, 0));
                // With no amount above the threshold nothing can be given.
                if (retailAmount <= meetAmount)
                {
                    return 0;
                }
                decimal giftAmount = 0;
                //要控制的金额
                decimal control = retailAmount - meetAmount;

                // Walks the lines cheapest first, since the caller sorted them by TaxPrice. Each
                // line whose whole tax amount fits in the excess is used up; the first line that
                // does not fit gives excess divided by its price, and the walk stops. giftAmount
                // totals units, not money.
                foreach (RetailDetailDTO retailDetail in retailDetailGiftList)
                {
                    //当控制金额大于单条金额
                    if (SafeConvert.SafeDecimal(retailDetail.TaxAmount, 0) > control)
                    {
                        // Example: totals 500 against 300 leave 200. A line of 2 units at 60 (120)
                        // fits, leaving 80. A line of 4 units at 40 (160) does not fit and gives
                        // 80 / 40 = 2, so 4 units.
                        int controlGiftQuantity = SafeConvert.SafeInt(control / SafeConvert.SafeDecimal(retailDetail.TaxPrice, 0), 0);
                        giftAmount += controlGiftQuantity;
                        break;
                    }

                    control = control - SafeConvert.SafeDecimal(retailDetail.TaxAmount, 0);
                    giftAmount = giftAmount + SafeConvert.SafeDecimal(retailDetail.Quantity, 0);
                }

                // The result is the smaller of the units found and the quantity still needed: 3 in
                // the example when 3 were needed.
                quantity = remainQuantity > giftAmount ? giftAmount : remainQuantity;
                return SafeConvert.SafeInt(quantity, 0);
            }

            quantity = 0;
            controlQuantity = 0;
            if (returnDTO.TrussCondition == "2110")
            {
                // For the "2110" condition the limit comes from the single detail matching the
                // gift lines.
                return CalcGiftQuantityControl(returnDTO, retailDetailGiftList, remainQuantity);
            }

            quantity = SafeConvert.SafeDecimal(returnDTO.QuantityMeet, 0);
            if (returnDTO.PromotionType == "1620")
            {
                quantity = SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0);
            }
            controlQuantity = returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            // When the total quantity exceeds the threshold, the excess caps the result. Example:
            // 10 units against 7 with 5 still needed give 3.
            if (controlQuantity > quantity)
            {
                quantity = remainQuantity > controlQuantity - quantity ? controlQuantity - quantity : remainQuantity;
            }
            return SafeConvert.SafeInt(quantity, 0);
        }

        /// <summary>
        /// Finds the promotion detail matching the first gift line by the promotion object code and
        /// returns 0 when none matches. Gives the quantity above that detail's TrussQuantity,
        /// capped by remainQuantity.
        /// </summary>
        private int CalcGiftQuantityControl(RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> retailDetailGiftList,
            decimal remainQuantity)
        {
            decimal quantity = 0;
            decimal limitQuantity = 0;
            decimal controlQuantity = 0;
            SalesPromotionDetailDTO detailDto = null;
            switch (returnDTO.PromotionObject)
            {
                case "1625":
                    detailDto = returnDTO.Details.FirstOrDefault(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(retailDetailGiftList[0].Idinventory, "")
                    && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(retailDetailGiftList[0].Idunit, ""));
                    if (detailDto == null)
                    {
                        return 0;
                    }
                    // For the inventory case, the quantity measured is that of the gift lines
                    // themselves.
                    controlQuantity = retailDetailGiftList.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                    break;
                case "1626":
                    detailDto = returnDTO.Details.FirstOrDefault(c => c.Inid != null && commonBp.IsMatchInid(retailDetailGiftList[0].Inventory.InventoryClass.InId, c.Inid));
                    if (detailDto == null)
                    {
                        return 0;
                    }
                    // For class and brand cases, the quantity measured is every returned retail
                    // line in the matched class or brand.
                    controlQuantity = returnDTO.RetailDetails.Where(c => commonBp.IsMatchInid(c.Inventory.InventoryClass.InId, detailDto.Inid)).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                    break;
                case "1627":
                    detailDto = returnDTO.Details.FirstOrDefault(detail => detail.CorpBrand != null && retailDetailGiftList[0].Inventory.ProductInfo != null && retailDetailGiftList[0].Inventory.ProductInfo.Id == detail.CorpBrand.Id);
                    if (detailDto == null)
                    {
                        return 0;
                    }
                    controlQuantity = returnDTO.RetailDetails.Where(c => c.Inventory.ProductInfo != null && c.Inventory.ProductInfo.Id == detailDto.CorpBrand.Id).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                    break;
                default:
                    controlQuantity = 0;
                    break;
            }

            limitQuantity = SafeConvert.SafeDecimal(detailDto.TrussQuantity, 0);
            if (controlQuantity > limitQuantity)
            {
                // Example: 5 units measured against a truss quantity of 3 with 4 needed give 2; at
                // or below the truss quantity the result stays 0.
                quantity = remainQuantity > controlQuantity - limitQuantity ? controlQuantity - limitQuantity : remainQuantity;
            }
            return SafeConvert.SafeInt(quantity, 0);
        }
        /// <summary>
        /// Checks whether the sale meets the promotion threshold multiplied by mult, using the same
        /// condition codes and threshold choice as GetMaxPromotionMult.
        /// </summary>
        private bool IsMeetPromotion(RetailPromotionReturnDTO returnDTO, int mult)
        {
            decimal meetAmount = 0;
            if (returnDTO.MeetCondition == "1629")
            {
                meetAmount = SafeConvert.SafeDecimal(returnDTO.AmountMeet, 0);
                if (returnDTO.PromotionType == "1621")
                {
                    meetAmount = SafeConvert.SafeDecimal(returnDTO.Details[0].AmountMeet, 0);
                }
                // Example: a threshold of 100 for multiple 3 needs a tax amount total of at least
                // 300.
                return returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.TaxAmount, 0)) >= meetAmount * mult;
            }

            decimal meetQuantity = 0;
            if (returnDTO.TrussCondition == "2110")
            {
                // For the "2110" condition, the smallest per-detail multiple must reach mult.
                return GetMinMultQuantity(returnDTO) >= mult;
            }
            meetQuantity = SafeConvert.SafeDecimal(returnDTO.QuantityMeet, 0);
            if (returnDTO.PromotionType == "1620")
            {
                meetQuantity = SafeConvert.SafeDecimal(returnDTO.Details[0].QuantityMeet, 0);
            }
            return returnDTO.RetailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0)) >= meetQuantity * mult;
        }

        /// <summary>
        /// Updates the promotion data on every returned retail line, then converts the collected
        /// lines into gifts, then merges the sale through the same service. Conversion comes after
        /// the bulk update, so gift lines get a second update with their gift flags set.
        /// </summary>
        private void ExecSelfFullGift(RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> giftRetailDetailList, RetailDTO retailDTO)
        {
            INewRetail newRetailService = ServiceFactory.getService<INewRetail>();
            foreach (RetailDetailDTO retailDetail in returnDTO.RetailDetails)
            {
                newRetailService.UpdateRetailDetailPromotion(retailDetail, returnDTO);
            }

            ConvertToGift(returnDTO, giftRetailDetailList, retailDTO);
            newRetailService.MergeRetailDTO(retailDTO);
        }

        //满足数量控制时，POS最终展示的零售明细数据中      在和POS零售明细不相同的地方进行拆分
        private void SplitRetailDetails(RetailPromotionReturnDTO returnDTO, decimal remainQuantity, List<RetailDetailDTO> retailDetailGiftList,
            RetailDTO retailDTO, List<RetailDetailDTO> pureGiftList)
        {
            // Lines are removed from returnDTO.RetailDetails and re-added one by one. A line fully
            // used as a gift is not re-added, so it leaves that list.
            retailDetailGiftList = retailDetailGiftList.OrderBy(c => c.TaxPrice).ToList();
            returnDTO.RetailDetails.RemoveAll(c => retailDetailGiftList.Contains(c));

            foreach (RetailDetailDTO returnGift in retailDetailGiftList)
            {
                // 数量已经满足
                if (remainQuantity <= 0)
                {
                    // Once the needed quantity is used up, the remaining lines go back unchanged.
                    returnDTO.RetailDetails.Add(returnGift);
                    continue;
                }

                // A clone is made for every line still needed; when the line is not split, the
                // clone keeps the original Code.
                RetailDetailDTO detail = (RetailDetailDTO)returnGift.Clone();
                // Example: 3 needed with lines of 2 and 4 units. The first is used whole and
                // dropped from the returned list. The second keeps 3 units and goes back, while a
                // new line of 1 unit is added to the sale with a new code.
                if (detail.Quantity > remainQuantity)
                {
                    // 拆分记录，一条作为赠品
                    returnGift.Quantity = detail.Quantity - remainQuantity;
                    returnDTO.RetailDetails.Add(returnGift);

                    detail.Quantity = remainQuantity;
                    retailDTO.RetailDetails.Add(detail);
                    detail.Code = retailDTO.RetailDetails.Count.ToString().PadLeft(4, '0');
                    new REAlgorithmHelper().QuantityChange(retailDTO, returnGift);
                    new REAlgorithmHelper().QuantityChange(retailDTO, detail);

                }
                if (pureGiftList != null)
                {
                    // The clone is what reaches the gift list. ConvertToGift finds lines by Code,
                    // so an unsplit clone resolves to the sale line with the same code.
                    pureGiftList.Add(detail);
                }
                // Subtracting the clone's quantity keeps the running need correct for both split
                // and whole lines.
                remainQuantity = remainQuantity - SafeConvert.SafeDecimal(detail.Quantity, 0);
            }
        }

        //把零售明细转换成赠品
        private void ConvertToGift(RetailPromotionReturnDTO returnDTO, List<RetailDetailDTO> giftRetailDetailList,
            RetailDTO retailDTO)
        {
            // Each collected line is looked up in the sale by Code and repriced there; lines with
            // no match or a blank code are skipped.
            INewRetail newRetailService = ServiceFactory.getService<INewRetail>();
            foreach (RetailDetailDTO giftRetail in giftRetailDetailList)
            {
                RetailDetailDTO retailDetail = retailDTO.RetailDetails.FirstOrDefault(c => c.Code == giftRetail.Code);
                if (retailDetail == null || string.IsNullOrWhiteSpace(retailDetail.Code))
                {
                    continue;
                }
                retailDetail.IsPresent = true;
                // The price comes from the giftTaxPrice value stored during collection, with 0
                // when it is not set.
                retailDetail.TaxPrice = SafeConvert.SafeDecimal(retailDetail.GetDynamicFieldValue("giftTaxPrice"), 0);
                // A gift with a positive additional price is sold at that price and is not flagged
                // present.
                if (retailDetail.TaxPrice > 0)
                {
                    retailDetail.IsPresent = false;
                }
                // A missing or non-positive retail price is replaced by the gift price, so the
                // discount below comes out as 0.
                if (retailDetail.RetailPrice == null || retailDetail.RetailPrice <= 0)
                {
                    retailDetail.RetailPrice = retailDetail.TaxPrice;
                    retailDetail.MemberPrice = retailDetail.TaxPrice;
                }
                // Example: retail price 30, gift price 5 and 2 units give a tax amount of 10, a
                // retail amount of 60 and a discount of 50.
                retailDetail.TaxAmount = retailDetail.TaxPrice * retailDetail.Quantity;
                retailDetail.RetailAmount = retailDetail.RetailPrice * retailDetail.Quantity;
                retailDetail.DetailDiscountAmount = retailDetail.RetailAmount - retailDetail.TaxAmount;
                // A free gift also has its net amount and tax set to zero.
                if (retailDetail.TaxPrice == 0)
                {
                    retailDetail.Amount = 0;
                    retailDetail.Tax = 0;
                }

                //在零售表体DTO 上记录是否是赠品标示
                retailDetail.SetDynamicFieldValue("isPromotionPresent", true);
                //更新一下零售明细的赠品属性
                newRetailService.UpdateRetailDetailPromotion(retailDetail, returnDTO);

                //重新计算金额
                new REAlgorithmHelper().TaxAmountChange(retailDTO, retailDetail);
            }
        }
        //获取当前赠送的数量，受主促限量控制约束
        //获取数量 ：最大限量 - 已经拆分出来的赠品数量
        private decimal GetCurrentGiftQuantity(decimal maxGiftQuantity, string promotionCode,
            RetailDTO retailDTO, SalesPromotionMultDetailDTO multDetailDTO, List<RetailDetailDTO> giftRetailDetailList)
        {
            // Takes the cap minus all gift units already collected for every item. When a per-item
            // limit is set, it also takes that limit minus the units already collected for this
            // inventory and unit, and returns the smaller value. Example: cap 6 with 4 collected
            // leaves 2; limit 3 with 2 of this item leaves 1; the result is 1.
            decimal splitGiftQuantity = giftRetailDetailList.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            decimal currentGiftQuantity = maxGiftQuantity - splitGiftQuantity;
            decimal finalQuantity = 0;
            // A negative remainder returns 0, so the caller skips this detail.
            if (currentGiftQuantity >= 0)
            {
                if (multDetailDTO.LimitedGiftQuantity != null && multDetailDTO.LimitedGiftQuantity > 0)
                {
                    //参与多倍赠品，赠品净作为一个整体，所以在计算时不需要去区分赠品属性
                    decimal currentQty = giftRetailDetailList.Where(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(multDetailDTO.Idinventory, "")
                                                              && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(multDetailDTO.Idunit, "")).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                    finalQuantity = multDetailDTO.LimitedGiftQuantity.Value - currentQty;
                    finalQuantity = currentGiftQuantity > finalQuantity ? finalQuantity : currentGiftQuantity;
                }
                else
                {
                    finalQuantity = currentGiftQuantity;
                }
            }

            return finalQuantity;
        }

        /// <summary>
        /// Same calculation as the overload above, for a substitute detail whose limit was already
        /// recalculated by the caller.
        /// </summary>
        private decimal GetCurrentGiftQuantity(decimal totalGiftQuantity, string promotionCode,
            RetailDTO retailDTO, SalesPromotionSubsDetailDTO detailDTO, List<RetailDetailDTO> giftRetailDetailList)
        {
            decimal splitGiftQuantity = giftRetailDetailList.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            decimal currentGiftQuantity = totalGiftQuantity - splitGiftQuantity;
            decimal finalQuantity = 0;
            if (currentGiftQuantity >= 0)
            {
                if (detailDTO.LimitedGiftQuantity != null && detailDTO.LimitedGiftQuantity > 0)
                {
                    //参与多倍赠品，赠品净作为一个整体，所以在计算时不需要去区分赠品属性
                    decimal currentQty = giftRetailDetailList.Where(c => SafeConvert.SafeString(c.Idinventory, "") == SafeConvert.SafeString(detailDTO.Idinventory, "")
                                                              && SafeConvert.SafeString(c.Idunit, "") == SafeConvert.SafeString(detailDTO.Idunit, "")).Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
                    finalQuantity = detailDTO.LimitedGiftQuantity.Value - currentQty;
                    finalQuantity = currentGiftQuantity > finalQuantity ? finalQuantity : currentGiftQuantity;
                }
                else
                {
                    finalQuantity = currentGiftQuantity;
                }
            }

            return finalQuantity;
        }
    }
}
