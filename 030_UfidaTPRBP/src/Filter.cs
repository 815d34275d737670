/*
 * Picks the promotion solutions that the voucher's detail lines satisfy and returns them with
 * their sale and gift quantities set. Filt first loads a parent-to-child inventory class map from
 * the database and indexes the detail lines. For each solution it then rebuilds the per-solution
 * dictionaries held in instance fields, fills the solution's own key set, and totals the
 * quantities and amounts of the lines that match. Type 51115 solutions are tested as a whole
 * against quantity or amount thresholds, while type 2104 solutions are split into one clone per
 * matching inventory and unit. Line matching goes through MeetPrBatchSingle, which also appends
 * each accepted line to the solution's query details, so every helper depends on field state set
 * earlier in the same loop pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Core;
using Ufida.T.PR.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.Message;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SMP.Message;
using System.Data;
using Ufida.T.PR.Message;

namespace Ufida.T.PR.BP
{
    /// <summary>
    /// Working state lives in instance fields that Filt rebuilds, so the private methods give
    /// meaningful results only when called during a Filt pass.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// 商品:存货+存货单位
        /// </summary>
        Dictionary<string, string> solutionInventoryUnitDIC;
        /// <summary>
        /// Keys are the inventory class ids of the current solution's group items. Values stay
        /// null; only key membership is read.
        /// </summary>
        Dictionary<string, string> solutionInventoryClassDIC;
        /// <summary>
        /// Keys are the brand texts of the current solution's group items, with null values.
        /// MeetCorpbrand, OnlyMeetBrand and the brand totals read it.
        /// </summary>
        Dictionary<string, string> solutionCorpBrandDIC;

        /// <summary>
        /// Maps each detail line's inventory-plus-unit key to its InId split on '_', or to null
        /// when InId is blank; a later line with the same key overwrites an earlier one. For
        /// example, InId "12_34" is stored as ["12","34"].
        /// </summary>
        Dictionary<string, List<string>> InventoryAndInIdDIC;
        /// <summary>
        /// Maps each detail line's inventory-plus-unit key to its brand text. Lines whose Corpbrand
        /// is null are skipped, and a later line with the same key overwrites an earlier one.
        /// </summary>
        Dictionary<string, string> InventoryAndCorpBrandDIC;
        /// <summary>
        /// 本单据形成的参数字典:商品:存货+存货单位
        /// </summary>
        Dictionary<string, decimal> paramInventoryQuantityDIC;
        /// <summary>
        /// Quantity totals by inventory class. CalculateParameterDic writes a line under the parent
        /// class found by GetKey. It also writes under the line's own class when that class is
        /// itself a parent key, or under an empty-string key when it is not.
        /// </summary>
        Dictionary<string, decimal> paramInventoryClassQuantityDIC;
        /// <summary>
        /// Quantity totals keyed by brand text, filled only for type 51115 brand solutions.
        /// </summary>
        Dictionary<string, decimal> paramCorpBrandQuantityDIC;
        /// <summary>
        /// Amount totals by inventory-plus-unit key. These are written only in the inventory branch
        /// and never for type 2104, which compares quantities only.
        /// </summary>
        Dictionary<string, decimal> paramInventoryAmountDIC;
        /// <summary>
        /// Amount totals keyed only by the parent class from GetKey, unlike the class quantity
        /// totals.
        /// </summary>
        Dictionary<string, decimal> paramInventoryClassAmountDIC;
        /// <summary>
        /// Amount totals keyed by brand text, filled alongside paramCorpBrandQuantityDIC.
        /// </summary>
        Dictionary<string, decimal> paramCorpBrandAmountDIC;

        /// <summary>
        /// Maps each parent class id to the class ids listed under it in the database. It is built
        /// once per Filt call for all class-based solutions; a class with no rows gets no entry.
        /// </summary>
        Dictionary<string, List<string>> RealInventoryClassDIC;


        /// <summary>
        /// Returns a new result holding the solutions the detail lines satisfy. Type 51115
        /// solutions are added as the same objects after IsMeetOther has updated their quantities,
        /// type 2104 contributes clones, and solutions of any other type are left out.
        /// </summary>
        public SaleFullGiftReturnDTO Filt(QueryPromotionParameterDTO parameterDTO, SaleFullGiftReturnDTO OrigSaleFullGiftReturnDTO)
        {
            SaleFullGiftReturnDTO singleDTO = new SaleFullGiftReturnDTO();
            singleDTO.Details = new List<SolutionDTO>();

            // Loaded before the solution loop because CalculateParameterDic, GetKey and
            // GetInventoryInfoFromSolutionByKey read it for every solution.
            RealInventoryClassDIC = GetRealInventoryClassDIC(OrigSaleFullGiftReturnDTO);

            DateTime voucherDate = parameterDTO.VoucherDate;

            // Both indexes depend only on the detail lines, so they are built once per call rather
            // than once per solution.
            InventoryAndInIdDIC = new Dictionary<string, List<string>>();
            InventoryAndCorpBrandDIC = new Dictionary<string, string>();

            foreach (QueryPromotionDetailParameterDTO paramDetail in parameterDTO.Details)
            {
                // The key is inventory id, SalesPromotionBP.SplitChar, then unit id. The
                // per-solution dictionaries use the same form so keys compare directly.
                string key = paramDetail.IdInventory.ToString() + SalesPromotionBP.SplitChar + paramDetail.Idunit.ToString();

                List<string> idInList = new List<string>();
                // A blank InId is stored as null, which the class branch of
                // GetComparedSaleSingleFullGiftSolutionList treats as no match.
                if (string.IsNullOrWhiteSpace(paramDetail.InId))
                    InventoryAndInIdDIC[key] = null;
                else
                {
                    foreach (string inId in paramDetail.InId.Split('_'))
                    {
                        idInList.Add(inId);
                    }
                    InventoryAndInIdDIC[key] = idInList;
                }

                if (paramDetail.Corpbrand != null)
                    InventoryAndCorpBrandDIC[key] = paramDetail.Corpbrand.ToString();
            }
            int count;
            // Each solution is handled on its own. The dictionaries are recreated, InitSolutionDIC
            // fills the solution's keys, and only then does CalculateParameterDic total the lines,
            // because its matching checks read those keys.
            foreach (SolutionDTO solution in OrigSaleFullGiftReturnDTO.Details)
            {
                // The number of group items, passed to IsMeetOther for its early rejection test.
                count = solution.InventoryGroup.Count();
                solutionInventoryUnitDIC = new Dictionary<string, string>();
                solutionInventoryClassDIC = new Dictionary<string, string>();
                solutionCorpBrandDIC = new Dictionary<string, string>();

                paramInventoryQuantityDIC = new Dictionary<string, decimal>();
                paramInventoryClassQuantityDIC = new Dictionary<string, decimal>();
                paramCorpBrandQuantityDIC = new Dictionary<string, decimal>();
                paramInventoryAmountDIC = new Dictionary<string, decimal>();
                paramInventoryClassAmountDIC = new Dictionary<string, decimal>();
                paramCorpBrandAmountDIC = new Dictionary<string, decimal>();

                InitSolutionDIC(solution);

                CalculateParameterDic(solution, parameterDTO, voucherDate);

                // Only promotion types 51115 and 2104 are handled; any other type never reaches
                // the result.
                if (solution.IdPromotionType.ToString() == "51115")
                {
                    if (IsMeetOther(solution, count))
                        singleDTO.Details.Add(solution);
                }
                else if (solution.IdPromotionType.ToString() == "2104")
                {
                    // May return zero, one or several clones, each narrowed to a single inventory
                    // and unit.
                    List<SolutionDTO> solutionList = GetComparedSaleSingleFullGiftSolutionList(solution);
                    foreach (var item in solutionList)
                    {
                        singleDTO.Details.Add(item);
                    }
                }
            }
            //只剩下赠品的单据头结构去除掉
            for (int i = singleDTO.Details.Count - 1; i >= 0; i--)
            {
                // Walking backwards lets RemoveAt run inside the loop without skipping the element
                // that shifts into the removed slot.
                if (singleDTO.Details[i].Gifts.Count == 0)
                    singleDTO.Details.RemoveAt(i);
            }
            return singleDTO;
        }

        /// <summary>
        /// Splits a type 2104 solution into clones, one for each group item and matching key whose
        /// quantity total reaches the item's QuantityMeet. When CalculateParameterDic put no line
        /// into the quantity totals, an empty list is returned.
        /// </summary>
        private List<SolutionDTO> GetComparedSaleSingleFullGiftSolutionList(SolutionDTO solution)
        {
            List<SolutionDTO> dtoList = new List<SolutionDTO>();
            if (paramInventoryQuantityDIC.Count == 0)
                return dtoList;

            // minCount is shared by every match in the loop. With IsMultipleGift, each clone's
            // multiple is the smallest floor(total / QuantityMeet) seen so far. For example, with
            // GiftQuantity 2: a first match of 10 against 3 gives multiple 3 and gift 6; a next
            // match with multiple 5 still gets gift 6; a later match with multiple 1 gets gift 2.
            decimal minCount = decimal.MaxValue;
            decimal count = 0;

            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        // In the inventory branch, the group item's own inventory-plus-unit key
                        // must have a total at or above its QuantityMeet.
                        if (paramInventoryQuantityDIC.ContainsKey(item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString())
                            && item.QuantityMeet <= paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()])
                        {
                            SolutionDTO currentSolution = solution.Clone() as SolutionDTO;
                            InventoryInfoDTO currentItem = item.Clone() as InventoryInfoDTO;
                            decimal giftQty = solution.GiftQuantity;
                            // The explicit int cast throws OverflowException if the quotient is
                            // beyond the int range, and a QuantityMeet of zero throws
                            // DivideByZeroException here.
                            count = (int)Math.Floor(paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()] / item.QuantityMeet);
                            if (solution.IsMultipleGift && count < minCount)
                            {
                                minCount = count;
                            }
                            if (solution.IsMultipleGift)
                            {
                                giftQty = solution.GiftQuantity * minCount;
                            }
                            // SaleQuantity is the key's whole total, not a multiple of
                            // QuantityMeet.
                            decimal saleQty = paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()];
                            currentSolution.SaleQuantity = saleQty;

                            currentItem.GiftQuantity = giftQty;
                            currentSolution.GiftQuantity = giftQty;

                            // Each clone keeps only the one matched item in its group.
                            currentSolution.InventoryGroup.Clear();
                            currentSolution.InventoryGroup.Add(currentItem);

                            dtoList.Add(currentSolution);
                        }


                    }
                    break;

                // In the class branch, each group item is paired with every key whose InId parts
                // include the item's class id and whose total reaches QuantityMeet, so one item
                // can yield several clones.
                case "1626":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        foreach (string key in InventoryAndInIdDIC.Keys)
                        {
                            if (paramInventoryQuantityDIC.ContainsKey(key)
                            && item.QuantityMeet <= paramInventoryQuantityDIC[key]
                            && InventoryAndInIdDIC[key] != null
                            && InventoryAndInIdDIC[key].Contains(item.IdInventoryClass.ToString()))
                            {
                                SolutionDTO currentSolution = solution.Clone() as SolutionDTO;
                                InventoryInfoDTO currentItem = item.Clone() as InventoryInfoDTO;
                                // The key is split on '_': the first part is taken as the
                                // inventory id and the second as the unit id for the clone's item.
                                currentItem.IdInventory = key.Split('_')[0].ToString();
                                currentItem.IdUnit = key.Split('_')[1].ToString();
                                decimal giftQty = solution.GiftQuantity;
                                count = (int)Math.Floor(paramInventoryQuantityDIC[key] / item.QuantityMeet);
                                if (solution.IsMultipleGift && count < minCount)
                                {
                                    minCount = count;
                                }
                                if (solution.IsMultipleGift)
                                {
                                    giftQty = solution.GiftQuantity * minCount;
                                }
                                decimal saleQty = paramInventoryQuantityDIC[key];
                                currentSolution.SaleQuantity = saleQty;

                                currentItem.GiftQuantity = giftQty;
                                currentSolution.GiftQuantity = giftQty;

                                currentSolution.InventoryGroup.Clear();
                                currentSolution.InventoryGroup.Add(currentItem);
                                // During CalculateParameterDic the solution collected accepted
                                // lines of every matching inventory. This narrows the clone's
                                // query details to the lines of this key.
                                SetQueryDetailsForInvClass(currentSolution, key);

                                dtoList.Add(currentSolution);
                            }
                        }
                    }
                    break;
                // The brand branch works like the class branch, but pairs items with keys whose
                // recorded brand text equals the item's brand.
                case "1627":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        foreach (string key in InventoryAndCorpBrandDIC.Keys)
                        {
                            if (paramInventoryQuantityDIC.ContainsKey(key)
                            && item.QuantityMeet <= paramInventoryQuantityDIC[key]
                            && InventoryAndCorpBrandDIC[key] == item.Corpbrand.ToString())
                            {
                                SolutionDTO currentSolution = solution.Clone() as SolutionDTO;
                                InventoryInfoDTO currentItem = item.Clone() as InventoryInfoDTO;
                                currentItem.IdInventory = key.Split('_')[0].ToString();
                                currentItem.IdUnit = key.Split('_')[1].ToString();
                                decimal giftQty = solution.GiftQuantity;
                                count = (int)Math.Floor(paramInventoryQuantityDIC[key] / item.QuantityMeet);
                                if (solution.IsMultipleGift && count < minCount)
                                {
                                    minCount = count;
                                }
                                if (solution.IsMultipleGift)
                                {
                                    giftQty = solution.GiftQuantity * minCount;
                                }
                                decimal saleQty = paramInventoryQuantityDIC[key];
                                currentSolution.SaleQuantity = saleQty;

                                currentItem.GiftQuantity = giftQty;
                                currentSolution.GiftQuantity = giftQty;

                                currentSolution.InventoryGroup.Clear();
                                currentSolution.InventoryGroup.Add(currentItem);
                                // Used for brand clones as well; it filters only by
                                // inventory-plus-unit key.
                                SetQueryDetailsForInvClass(currentSolution, key);

                                dtoList.Add(currentSolution);
                            }
                        }
                    }
                    break;
            }
            return dtoList;
        }

        /// <summary>
        /// Replaces the solution's query details and keys with the entries whose
        /// inventory-plus-unit key equals the given key, keeping their order. If nothing matches,
        /// both become empty lists; if there were no query details, the solution is left untouched.
        /// </summary>
        private void SetQueryDetailsForInvClass(SolutionDTO solution, string key)
        {
            List<QueryPromotionDetailParameterDTO> queryDetails = solution.QueryDetailParameters.ToList();
            List<QueryPromotionDetailParameterDTO> queryDetailsNew = new List<QueryPromotionDetailParameterDTO>();
            List<string> resetKeyList = new List<string>();
            if (queryDetails.Count == 0)
                return;

            foreach (QueryPromotionDetailParameterDTO d in queryDetails)
            {
                // The null-conditional calls turn a missing id into an empty part, so such a
                // detail matches only a key with the same empty part.
                if (d.IdInventory?.ToString() + SalesPromotionBP.SplitChar + d.Idunit?.ToString() == key)
                {
                    queryDetailsNew.Add(d);
                    resetKeyList.Add(d.DetailKey);
                }
            }
            solution.QueryDetailParameters = queryDetailsNew;
            solution.QueryDetailKeys = resetKeyList;
        }
        /// <summary>
        /// Fills exactly one of the three per-solution key dictionaries, chosen by promotion
        /// object. For any other object all three stay empty, so later membership checks fail.
        /// </summary>
        private void InitSolutionDIC(SolutionDTO solution)
        {
            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    InitInventoryUnitDIC(solution, solutionInventoryUnitDIC);
                    break;
                case "1626":
                    InitInventoryClassDIC(solution, solutionInventoryClassDIC);
                    break;
                case "1627":
                    InitCorpBrandDIC(solution, solutionCorpBrandDIC);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The value is the unit id, which MeetInventory compares with the line's unit.
        /// </summary>
        private void InitInventoryUnitDIC(SolutionDTO dto, Dictionary<string, string> dic)
        {
            foreach (InventoryInfoDTO info in dto.InventoryGroup)
            {
                dic[info.IdInventory.ToString() + SalesPromotionBP.SplitChar + info.IdUnit.ToString()]
                    = info.IdUnit.ToString();
            }
        }
        private void InitInventoryClassDIC(SolutionDTO dto, Dictionary<string, string> dic)
        {
            foreach (InventoryInfoDTO info in dto.InventoryGroup)
            {
                // Several group items of the same class collapse to one key.
                dic[info.IdInventoryClass.ToString()] = null;
            }
        }

        private void InitCorpBrandDIC(SolutionDTO dto, Dictionary<string, string> dic)
        {
            foreach (InventoryInfoDTO info in dto.InventoryGroup)
            {
                // Several group items of the same brand collapse to one key.
                dic[info.Corpbrand.ToString()] = null;
            }
        }
        /// <summary>
        /// Totals the detail lines that satisfy the solution into the per-solution dictionaries;
        /// the route depends on promotion object and type. Most matching calls also append the
        /// accepted line to the solution's query details as a side effect.
        /// </summary>
        private void CalculateParameterDic(SolutionDTO solution, QueryPromotionParameterDTO parameterDTO, DateTime voucherDate)
        {
            foreach (QueryPromotionDetailParameterDTO d in parameterDTO.Details)
            {
                // Lines whose DiscountRate is below AboveDiscountEffect are left out of every
                // total for this solution.
                if (!(d.DiscountRate >= solution.AboveDiscountEffect))
                    continue;
                string key;
                switch (solution.IdPromotionObject.ToString())
                {
                    case "1625":
                        key = d.IdInventory.ToString() + SalesPromotionBP.SplitChar + d.Idunit.ToString();
                        // This break leaves the switch, not the foreach, so the next line is still
                        // examined.
                        if (!MeetInventory(solution, d, voucherDate))
                            break;
                        AddDecimalToDicValue(paramInventoryQuantityDIC, key, d.Quantity);
                        // Type 2104 compares quantities only, so amounts are gathered only for
                        // other types.
                        if (solution.IdPromotionType.ToString() != "2104")
                            AddDecimalToDicValue(paramInventoryAmountDIC, key, d.Amount);
                        break;
                    case "1626":
                        // The 51115 class totals here feed IsMeetOther, while the OnlyMeetInvClass
                        // block below feeds the per-line totals that type 2104 splits on.
                        if (solution.IdPromotionType.ToString() == "51115")
                        {
                            if (MeetInventoryClass(solution, d, voucherDate))//符合存货分类
                            {
                                // Example: with a map entry P→{P, C}, a line of class C gets key1
                                // empty (C is not a parent key) and key P, so its quantity is
                                // added under both. A line of class P gets P twice and is added
                                // once.
                                string key1 = GetKeyOfChildClass(d.IdInventoryClass.ToString());
                                AddDecimalToDicValue(paramInventoryClassQuantityDIC, key1, d.Quantity);
                                key = GetKey(d.IdInventoryClass.ToString());
                                if (key != key1)
                                    AddDecimalToDicValue(paramInventoryClassQuantityDIC, key, d.Quantity);
                                // Amounts go only under the parent key, so the empty-string key
                                // never carries an amount.
                                AddDecimalToDicValue(paramInventoryClassAmountDIC, key, d.Amount);
                            }
                        }

                        // OnlyMeetInvClass also requires the line's class to be listed under the
                        // class of the solution's first group item.
                        if (OnlyMeetInvClass(solution, d))
                        {
                            // This call runs before the type test, so it appends the line to the
                            // solution's query details whatever the promotion type.
                            bool IsMeetPrBatch = MeetPrBatchSingle(solution, solution.InventoryGroup[0], d, voucherDate);
                            if (solution.IdPromotionType.ToString() == "2104" && IsMeetPrBatch)
                            {
                                key = d.IdInventory.ToString() + SalesPromotionBP.SplitChar + d.Idunit.ToString();
                                AddDecimalToDicValue(paramInventoryQuantityDIC, key, d.Quantity);
                            }
                        }
                        break;
                    case "1627":
                        if (solution.IdPromotionType.ToString() == "51115")
                        {
                            if (MeetCorpbrand(solution, d, voucherDate))
                            {
                                key = d.Corpbrand.ToString();
                                AddDecimalToDicValue(paramCorpBrandQuantityDIC, key, d.Quantity);
                                AddDecimalToDicValue(paramCorpBrandAmountDIC, key, d.Amount);
                            }
                        }
                        // The brand counterpart requires the line's brand to equal the first group
                        // item's brand.
                        if (OnlyMeetBrand(solution, d))
                        {
                            bool IsMeetPrBatch = MeetPrBatchSingle(solution, solution.InventoryGroup[0], d, voucherDate);
                            if (solution.IdPromotionType.ToString() == "2104" && IsMeetPrBatch)
                            {
                                key = d.IdInventory.ToString() + SalesPromotionBP.SplitChar + d.Idunit.ToString();
                                AddDecimalToDicValue(paramInventoryQuantityDIC, key, d.Quantity);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// True when the object is 1626 and the line's class appears in the child list of the entry
        /// keyed by the first group item's class.
        /// </summary>
        private bool OnlyMeetInvClass(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam)
        {
            bool IsExists = false;
            foreach (KeyValuePair<string, List<string>> entry in RealInventoryClassDIC)
            {
                if (entry.Value.Contains(detailParam.IdInventoryClass.ToString()) && entry.Key == solution.InventoryGroup[0].IdInventoryClass.ToString())
                {
                    IsExists = true;
                    break;
                }
            }
            return solution.IdPromotionObject.ToString() == "1626" && IsExists;
        }

        private bool OnlyMeetBrand(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam)
        {
            // The null test on the line's Corpbrand comes before its ToString calls because &&
            // stops at the first false operand.
            return solution.IdPromotionObject != null && solution.IdPromotionObject.ToString() == "1627" && detailParam.Corpbrand != null
                && solutionCorpBrandDIC.ContainsKey(detailParam.Corpbrand.ToString()) && solution.InventoryGroup[0].Corpbrand.ToString() == detailParam.Corpbrand.ToString();
        }

        /// <summary>
        /// Returns the class itself when it is a key of RealInventoryClassDIC, otherwise an empty
        /// string. The loop has no break, but the result equals a single key lookup.
        /// </summary>
        private string GetKeyOfChildClass(string origInventoryClass)
        {
            string key = string.Empty;
            foreach (KeyValuePair<string, List<string>> entry in RealInventoryClassDIC)
            {
                if (entry.Key == origInventoryClass)
                    key = origInventoryClass;
            }
            return key;
        }
        /// <summary>
        /// Returns the first parent, in dictionary enumeration order, whose child list contains the
        /// class. Returns an empty string when none does.
        /// </summary>
        private string GetKey(string origInventoryClass)
        {
            string key = string.Empty;
            foreach (KeyValuePair<string, List<string>> entry in RealInventoryClassDIC)
            {
                if (entry.Value.Contains(origInventoryClass))
                {
                    key = entry.Key;
                    break;
                }
            }
            return key;
        }

        /// <summary>
        /// Adds to an existing total or starts a new one, so repeated keys accumulate: adding 3 and
        /// then 4 under one key leaves 7.
        /// </summary>
        private void AddDecimalToDicValue(Dictionary<string, decimal> dic, string dicKey, decimal dicValue)
        {
            if (dic.ContainsKey(dicKey))
                dic[dicKey] += dicValue;
            else
                dic.Add(dicKey, dicValue);
        }

        /// <summary>
        /// Decides whether a type 51115 solution applies as a whole. On success, the called check
        /// may overwrite GiftQuantity and sets SaleQuantity or SaleAmount on the solution itself.
        /// </summary>
        private bool IsMeetOther(SolutionDTO solution, int count)//方案数组count
        {
            // Early rejection under truss condition 2110 when all three quantity dictionaries hold
            // fewer keys than the group has items. Example: three items, two inventory keys and no
            // class or brand keys gives 2<3, 0<3 and 0<3, so false.
            if (solution.IdTrussCondition != null && solution.IdTrussCondition.ToString() == "2110"
                //mod:合计数量存在明细缺失对应数量、满额多赠时，直接退出
                && (paramInventoryQuantityDIC.Count < count && paramInventoryClassQuantityDIC.Count < count && paramCorpBrandQuantityDIC.Count < count)
                )
                return false;
            bool IsMeetQty = false;
            //满足所有存货方案
            if (solution.IdMeetCondition.ToString() == "1628")
            {
                // The composite check tests each group item separately; the other check sums the
                // matching totals and compares them once.
                if (solution.IdTrussCondition.ToString() == "2110") //商品组合条件为综合
                {
                    IsMeetQty = MeetCompositeQuantity(solution);
                }
                else
                {
                    IsMeetQty = MeetTotalQuantity(solution);
                }
                return IsMeetQty;
            }

            // Any meet condition other than 1628 falls through to the amount test.
            return IsMeetTotalAmount(solution);
        }

        private bool MeetCorpbrand(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam, DateTime voucherDate)
        {
            bool IsExists = false;

            // The brand must be non-null and in the solution's brand set. Only then is
            // MeetPrBatchFull called, so no query details are appended for a line with a foreign
            // brand.
            bool IsMeetBrand = solution.IdPromotionObject != null && solution.IdPromotionObject.ToString() == "1627" && detailParam.Corpbrand != null
                && solutionCorpBrandDIC.ContainsKey(detailParam.Corpbrand.ToString());
            if (IsMeetBrand)
            {
                IsExists = MeetPrBatchFull(solution, detailParam, voucherDate);
            }
            return IsMeetBrand && IsExists;
        }

        private bool MeetInventoryClass(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam, DateTime voucherDate)
        {
            bool IsExists = false;
            // Any parent entry containing the line's class counts here, not only entries for this
            // solution's classes. MeetPrBatchFull then needs a group item whose class list holds
            // it.
            foreach (KeyValuePair<string, List<string>> entry in RealInventoryClassDIC)
            {
                if (entry.Value.Contains(detailParam.IdInventoryClass.ToString()))
                {
                    IsExists = true;
                    break;
                }
            }

            bool IsMeetPrBatch = false;
            bool IsMeetInventoryClass = solution.IdPromotionObject.ToString() == "1626" && IsExists;
            if (IsMeetInventoryClass)
            {
                IsMeetPrBatch = MeetPrBatchFull(solution, detailParam, voucherDate);
            }
            return IsMeetInventoryClass && IsMeetPrBatch;
        }

        private bool MeetInventory(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam, DateTime voucherDate)
        {
            bool IsMeetPrBatch = false;
            // The stored value is the unit of the same key, so the last test compares the solution
            // item's unit with the line's unit.
            bool IsMeetInventory = solution.IdPromotionObject.ToString() == "1625"
                && solutionInventoryUnitDIC.ContainsKey(detailParam.IdInventory.ToString() + SalesPromotionBP.SplitChar + detailParam.Idunit.ToString())
                && solutionInventoryUnitDIC[detailParam.IdInventory.ToString() + SalesPromotionBP.SplitChar + detailParam.Idunit.ToString()] == detailParam.Idunit.ToString();
            if (IsMeetInventory)
            {
                // Type 51115 lets MeetPrBatchFull pick the group item matching the key; other
                // types check against the first group item only.
                if (solution.IdPromotionType.ToString() == "51115")
                    IsMeetPrBatch = MeetPrBatchFull(solution, detailParam, voucherDate);
                else
                    IsMeetPrBatch = MeetPrBatchSingle(solution, solution.InventoryGroup[0], detailParam, voucherDate);
            }
            return IsMeetInventory && IsMeetPrBatch;
        }


        /// <summary>
        /// Checks one solution item's batch and shelf-life rules against one detail line. On a
        /// match it appends a clone of the line, tagged with the rule that matched, to
        /// QueryDetailParameters, appends its DetailKey to QueryDetailKeys, and returns true.
        /// </summary>
        private bool MeetPrBatchSingle(SolutionDTO solution, InventoryInfoDTO inventoryInfo, QueryPromotionDetailParameterDTO detailParam, DateTime voucherDate)
        {
            //赠品没有批次信息、生产日期、有效期和有效期至
            if (string.IsNullOrEmpty(inventoryInfo.Batch) && string.IsNullOrEmpty(inventoryInfo.DueDate?.ToString()) && string.IsNullOrEmpty(inventoryInfo.DueDays?.ToString())
            && inventoryInfo.DueDaysRate == null)
            {
                // An item with no batch or date rule accepts any line, and the clone carries no
                // batch tag.
                QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                return true;
            }
            // The fetched inventory record is stored on the line object itself, so later readers
            // of detailParam.Inventory see it.
            IInventoryService iInventoryService = ServiceFactory.getService<IInventoryService>();
            detailParam.Inventory = iInventoryService.FindById(detailParam.IdInventory);
            // An item that names a batch cannot match an inventory not managed by batch.
            if (!detailParam.Inventory.IsBatch && !string.IsNullOrWhiteSpace(inventoryInfo.Batch))
                return false;
            // Likewise, any date rule on the item rejects an inventory without quality-period
            // management.
            if (!detailParam.Inventory.IsQualityPeriod)
            {
                if (inventoryInfo.DueDate != null || inventoryInfo.DueDays != null || inventoryInfo.DueDaysRate != null)
                    return false;
            }
            // A line with neither batch nor due date matches. Its clone is tagged with the first
            // rule the item sets, in the order batch, due date, due days, due-days rate.
            if (string.IsNullOrEmpty(detailParam.Batch) && string.IsNullOrEmpty(detailParam.DueDate?.ToString()))
            {
                QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                if (!string.IsNullOrEmpty(inventoryInfo.Batch))
                {
                    queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.Batch;
                    queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.Batch;
                }
                else if (!string.IsNullOrEmpty(inventoryInfo.DueDate?.ToString()))
                {
                    queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDate;
                    queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDate;
                }
                else if (!string.IsNullOrEmpty(inventoryInfo.DueDays?.ToString()))
                {
                    queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDays;
                    queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDays;
                }
                else if (!string.IsNullOrEmpty(inventoryInfo.DueDaysRate?.ToString()))
                {
                    queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDaysRate;
                    queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDaysRate;
                }
                solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                return true;
            }
            else if (!string.IsNullOrEmpty(inventoryInfo.Batch) && !string.IsNullOrEmpty(detailParam.Batch)
                  && inventoryInfo.Batch == detailParam.Batch)
            {
                QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                // If the cast of the clone yields null, the method still returns true without
                // appending anything.
                if (queryPromotionDetailParameterDTO != null)
                {
                    queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.Batch;
                    queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.Batch;
                    solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                    solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                }
                return true;
            }
            else if (!string.IsNullOrEmpty(detailParam.DueDate?.ToString()))//计算折扣sql需要DueDate
            {
                // The item's DueDate matching at or after the line's DueDate passes first.
                // Otherwise its DueDays must be at least the whole days from voucher date to line
                // due date: a due date 40 days after the voucher date with DueDays 45 gives 45 >=
                // 40, a match.
                if (!string.IsNullOrEmpty(inventoryInfo.DueDate?.ToString()) && inventoryInfo.DueDate >= detailParam.DueDate) //提货日期 >= 赠品指定日期
                {
                    QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                    if (queryPromotionDetailParameterDTO != null)
                    {
                        queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDate;
                        queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDate;
                        solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                        solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                    }
                    return true;
                }
                else if (!string.IsNullOrEmpty(inventoryInfo.DueDays?.ToString()) && inventoryInfo.DueDays >= (detailParam.DueDate - voucherDate).Value.Days)
                {
                    QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                    if (queryPromotionDetailParameterDTO != null)
                    {
                        queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDays;
                        queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDays;
                        solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                        solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                    }
                    return true;
                }
                // Shelf life is due date minus production date, and lead time is due date minus
                // voucher date. Either is null when a date is missing, which skips the rate rule.
                TimeSpan? shelfLife = detailParam.DueDate - detailParam.ProductionDate;
                TimeSpan? leadTime = detailParam.DueDate - voucherDate;

                // Example: shelf life 100 days with DueDaysRate 0.3 gives Math.Ceiling(30) = 30,
                // so a lead time of 25 days passes and 31 fails. Only whole days count.
                if (shelfLife != null && leadTime != null
                    && inventoryInfo.DueDaysRate != null && inventoryInfo.DueDaysRate > 0 && Math.Ceiling(inventoryInfo.DueDaysRate.Value * shelfLife.Value.Days) >= leadTime.Value.Days)
                {
                    QueryPromotionDetailParameterDTO queryPromotionDetailParameterDTO = detailParam.Clone() as QueryPromotionDetailParameterDTO;
                    if (queryPromotionDetailParameterDTO != null)
                    {
                        queryPromotionDetailParameterDTO.PrBatchType = PromotionBatchType.DueDaysRate;
                        queryPromotionDetailParameterDTO.PrBatchValue = inventoryInfo.DueDaysRate;
                        solution.QueryDetailParameters.Add(queryPromotionDetailParameterDTO);
                        solution.QueryDetailKeys.Add(queryPromotionDetailParameterDTO.DetailKey);
                    }
                    return true;
                }
            }
            // Reached when the line has no due date and a batch differing from the item's, or when
            // no date rule passes.
            return false;
        }

        /// <summary>
        /// Finds the group item that matches the line for the solution's object and runs
        /// MeetPrBatchSingle against it. It then repeats the batch and quality-period checks on
        /// that item; any failed step returns false.
        /// </summary>
        private bool MeetPrBatchFull(SolutionDTO solution, QueryPromotionDetailParameterDTO detailParam, DateTime voucherDate)
        {
            // The inventory is loaded here as well as inside MeetPrBatchSingle, which loads it
            // again unless it returns through its first branch.
            IInventoryService iInventoryService = ServiceFactory.getService<IInventoryService>();
            detailParam.Inventory = iInventoryService.FindById(detailParam.IdInventory);

            InventoryInfoDTO curInventory;
            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    // On success, break leaves the switch to reach the final checks, while each
                    // return false leaves the method.
                    string key = detailParam.IdInventory?.ToString() + SalesPromotionBP.SplitChar + detailParam.Idunit?.ToString();
                    if (!solutionInventoryUnitDIC.ContainsKey(key))
                        return false;
                    curInventory = GetInventoryInfoFromSolutionByKey(solution, key);
                    if (curInventory == null)
                        return false;
                    if (MeetPrBatchSingle(solution, curInventory, detailParam, voucherDate))
                        break;
                    return false;
                case "1626":
                    // The line's class must appear in some parent's child list before a group item
                    // is looked for.
                    bool IsExists = false;
                    foreach (KeyValuePair<string, List<string>> entry in RealInventoryClassDIC)
                    {
                        if (entry.Value.Contains(detailParam.IdInventoryClass.ToString()))
                        {
                            IsExists = true;
                            break;
                        }
                    }
                    if (!IsExists)
                        return false;
                    // The lookup indexes RealInventoryClassDIC with each item's class and throws
                    // KeyNotFoundException if an item's class has no entry.
                    curInventory = GetInventoryInfoFromSolutionByKey(solution, detailParam.IdInventoryClass.ToString());
                    if (curInventory == null)
                        return false;
                    if (MeetPrBatchSingle(solution, curInventory, detailParam, voucherDate))
                        break;
                    return false;
                case "1627":
                    // Corpbrand is used without a null test. MeetCorpbrand, the only caller that
                    // reaches this branch, tests it first.
                    if (!solutionCorpBrandDIC.ContainsKey(detailParam.Corpbrand.ToString()))
                        return false;
                    curInventory = GetInventoryInfoFromSolutionByKey(solution, detailParam.Corpbrand.ToString());
                    if (curInventory == null)
                        return false;
                    if (MeetPrBatchSingle(solution, curInventory, detailParam, voucherDate))
                        break;
                    return false;
                // Any other object is treated like 1625. solutionInventoryUnitDIC is filled only
                // for 1625, though, so this branch returns false at the key check.
                default:
                    string key1 = detailParam.IdInventory?.ToString() + SalesPromotionBP.SplitChar + detailParam.Idunit?.ToString();
                    if (!solutionInventoryUnitDIC.ContainsKey(key1))
                        return false;
                    curInventory = GetInventoryInfoFromSolutionByKey(solution, key1);
                    if (curInventory == null)
                        return false;
                    if (!MeetPrBatchSingle(solution, curInventory, detailParam, voucherDate))
                        return false;
                    break;
            }

            if (!detailParam.Inventory.IsBatch)
            {
                if (!string.IsNullOrWhiteSpace(curInventory.Batch))
                    return false;
            }
            if (!detailParam.Inventory.IsQualityPeriod)
            {
                if (curInventory.DueDate != null || curInventory.DueDays != null || curInventory.DueDaysRate != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first group item matching the key for the solution's object: the same
        /// inventory-plus-unit key, a class whose child list contains the key, or the same brand.
        /// Returns null when the group is empty, nothing matches, or the object is none of the
        /// three.
        /// </summary>
        private InventoryInfoDTO GetInventoryInfoFromSolutionByKey(SolutionDTO solution, string key)
        {
            List<InventoryInfoDTO> inventoryGroup = solution.InventoryGroup.ToList();
            if (inventoryGroup.Count == 0)
                return null;

            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    // Null ids become empty parts, as in SetQueryDetailsForInvClass.
                    return inventoryGroup.FirstOrDefault(inventory => (inventory.IdInventory?.ToString() + SalesPromotionBP.SplitChar + inventory.IdUnit?.ToString() == key));
                case "1626":
                    foreach (InventoryInfoDTO inventoryInfo in inventoryGroup)
                    {
                        string idInventoryClass = inventoryInfo.IdInventoryClass.ToString();
                        if (RealInventoryClassDIC[idInventoryClass].Contains(key))
                        {
                            return inventoryInfo;
                        }
                    }
                    break;
                case "1627":
                    foreach (InventoryInfoDTO inventoryInfo in inventoryGroup)
                    {
                        if (inventoryInfo.Corpbrand.ToString() == key)
                        {
                            return inventoryInfo;
                        }
                    }
                    break;
            }

            return null;
        }
        /// <summary>
        /// 用来匹配商品数量和方案的符合情况
        /// </summary>
        private bool MeetCompositeQuantity(SolutionDTO solution)
        {
            // Every group item must have its own total at or above its QuantityMeet. The first
            // item that fails returns false before any field of the solution changes.
            decimal totalSaleQty = 0;
            // minCount starts at decimal.MaxValue and is lowered only when IsMultipleGift is set,
            // which is also the only case that reads it.
            decimal minCount = decimal.MaxValue;
            decimal count = 0;

            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        if (!paramInventoryQuantityDIC.ContainsKey(item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()))
                        {
                            return false;
                        }
                        else if (item.QuantityMeet > paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()])
                        {
                            return false;
                        }
                        count = (int)Math.Floor(paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()] / item.QuantityMeet);
                        if (solution.IsMultipleGift && count < minCount)
                        {
                            minCount = count;
                        }
                        totalSaleQty += paramInventoryQuantityDIC[item.IdInventory.ToString() + SalesPromotionBP.SplitChar + item.IdUnit.ToString()];
                    }
                    if (solution.IsMultipleGift)
                    {
                        // Example: items needing 2 and 5 with totals 7 and 11 give multiples 3 and
                        // 2. minCount is 2, so GiftQuantity 1 becomes 2, and SaleQuantity is set
                        // to 18 below.
                        solution.GiftQuantity = solution.GiftQuantity * minCount;
                    }
                    break;

                case "1626":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        // Looked up by the item's class, which receives quantities under parent
                        // keys in CalculateParameterDic.
                        if (!paramInventoryClassQuantityDIC.ContainsKey(item.IdInventoryClass.ToString()))
                        {
                            return false;
                        }
                        else if (item.QuantityMeet > paramInventoryClassQuantityDIC[item.IdInventoryClass.ToString()])
                        {
                            return false;
                        }
                        count = (int)Math.Floor(paramInventoryClassQuantityDIC[item.IdInventoryClass.ToString()] / item.QuantityMeet);
                        if (solution.IsMultipleGift && count < minCount)
                        {
                            minCount = count;
                        }
                        totalSaleQty += paramInventoryClassQuantityDIC[item.IdInventoryClass.ToString()];
                    }
                    if (solution.IsMultipleGift)
                        solution.GiftQuantity = solution.GiftQuantity * minCount;
                    break;
                case "1627":
                    foreach (InventoryInfoDTO item in solution.InventoryGroup)
                    {
                        if (!paramCorpBrandQuantityDIC.ContainsKey(item.Corpbrand.ToString()))
                        {
                            return false;
                        }
                        else if (paramCorpBrandQuantityDIC.ContainsKey(item.Corpbrand.ToString()) && item.QuantityMeet > paramCorpBrandQuantityDIC[item.Corpbrand.ToString()])
                        {
                            return false;
                        }
                        count = (int)Math.Floor(paramCorpBrandQuantityDIC[item.Corpbrand.ToString()] / item.QuantityMeet);
                        if (solution.IsMultipleGift && count < minCount)
                        {
                            minCount = count;
                        }
                        totalSaleQty += paramCorpBrandQuantityDIC[item.Corpbrand.ToString()];
                    }
                    if (solution.IsMultipleGift)
                        solution.GiftQuantity = solution.GiftQuantity * minCount;
                    break;
            }
            // For an object outside the three cases no item is checked, so SaleQuantity becomes 0
            // and the result is true.
            solution.SaleQuantity = totalSaleQty;
            return true;
        }

        /// <summary>
        /// 用来匹配商品数量和方案的符合情况
        /// </summary>
        private bool MeetTotalQuantity(SolutionDTO solution)
        {
            // Sums only the totals whose keys belong to the solution, then compares the sum once
            // with the solution's QuantityMeet.
            decimal TotalQuantity = 0;
            //存货
            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    //遍历存货参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramInventoryQuantityDIC)
                    {
                        if (solutionInventoryUnitDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                case "1626":
                    //遍历存货分类参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramInventoryClassQuantityDIC)
                    {
                        if (solutionInventoryClassDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                case "1627":
                    //遍历品牌参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramCorpBrandQuantityDIC)
                    {
                        if (solutionCorpBrandDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                default:
                    // Any other object passes with a zero SaleQuantity.
                    solution.SaleQuantity = TotalQuantity;
                    return true;
            }
            // Example: a sum of 25 against QuantityMeet 10 passes, and with IsMultipleGift,
            // GiftQuantity 1 becomes 1 × floor(2.5) = 2. The int cast throws OverflowException if
            // the quotient is beyond the int range.
            if (solution.QuantityMeet > TotalQuantity)
            {
                return false;
            }
            else if (solution.IsMultipleGift)
                solution.GiftQuantity = solution.GiftQuantity * (int)Math.Floor(TotalQuantity / solution.QuantityMeet);

            solution.SaleQuantity = TotalQuantity;
            return true;
        }


        /// <summary>
        /// 用来匹配商品数量和方案的符合情况
        /// </summary>
        private bool IsMeetTotalAmount(SolutionDTO solution)
        {
            // Mirrors MeetTotalQuantity over the amount dictionaries, AmountMeet and SaleAmount;
            // TotalQuantity here holds an amount.
            decimal TotalQuantity = 0;
            //存货
            switch (solution.IdPromotionObject.ToString())
            {
                case "1625":
                    //遍历存货参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramInventoryAmountDIC)
                    {
                        if (solutionInventoryUnitDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                case "1626":
                    //遍历存货分类参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramInventoryClassAmountDIC)
                    {
                        if (solutionInventoryClassDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                case "1627":
                    //遍历品牌参数字典
                    foreach (KeyValuePair<string, decimal> entry in paramCorpBrandAmountDIC)
                    {
                        if (solutionCorpBrandDIC.ContainsKey(entry.Key))
                        {
                            TotalQuantity += entry.Value;
                        }
                    }
                    break;
                default:
                    solution.SaleAmount = TotalQuantity;
                    return true;
            }
            // Example: an amount of 350 against AmountMeet 100 passes, and a multiple gift of 1
            // becomes 3.
            if (solution.AmountMeet > TotalQuantity)
            {
                return false;
            }
            else if (solution.IsMultipleGift)
                solution.GiftQuantity = solution.GiftQuantity * (int)Math.Floor(TotalQuantity / solution.AmountMeet);

            solution.SaleAmount = TotalQuantity;
            return true;
        }
        /// <param name="fullDto">入参：原始单据参数（未请求促销方案）</param>
        /// <returns>出参：实际的Key=>上级存货分类，Values=>，例：XX1未勾选下级分类，即Key = XX1,Values=>{XX1}
        ///                XX1勾选下级分类，Key = XX1,Values=>{XX1,XX2,XX3 }；</returns>
        Dictionary<string, List<string>> GetRealInventoryClassDIC(SaleFullGiftReturnDTO fullDto)
        {
            // Builds the parent-to-child class map for all class-based solutions with a single
            // query.
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
            System.Text.StringBuilder invs = new System.Text.StringBuilder();
            foreach (SolutionDTO solution in fullDto.Details)
            {
                if (solution.IdPromotionObject.ToString() == "1626")
                {
                    foreach (InventoryInfoDTO info in solution.InventoryGroup)
                    {
                        long idInventoryClass;
                        // Only ids that parse as long go into the query text; others are skipped.
                        if (!long.TryParse(info.IdInventoryClass.ToString(), out idInventoryClass))
                            continue;
                        invs.Append(idInventoryClass.ToString());
                        invs.Append(",");
                    }
                }
            }
            // The appended literal closes the list after the last comma and keeps the IN list
            // non-empty when no ids were collected.
            invs.Append("-9999");

            string strInvs = invs.ToString();
            string sqlTxt = String.Format(@"select idParent,idson from AA_ParentInventoryClass where idParent in ({0})", strInvs);
            // A null or empty table leaves the map empty, and later lookups in it then find no
            // classes.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sqlTxt);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    // Rows are grouped by idParent, each idson appended in row order, so a parent
                    // with three rows gets a three-element list.
                    if (!dic.Keys.Contains(dt.Rows[i]["idParent"].ToString()))
                    {
                        List<string> idsonList = new List<string>();
                        idsonList.Add(dt.Rows[i]["idson"].ToString());
                        dic.Add(dt.Rows[i]["idParent"].ToString(), idsonList);
                    }
                    else
                    {
                        dic[dt.Rows[i]["idParent"].ToString()].Add(dt.Rows[i]["idson"].ToString());
                    }
                }
            }

            return dic;
        }
    }
}
