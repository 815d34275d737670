/*
 * Finds the audited promotions that apply to a customer on a voucher date, then checks them
 * against the lines of a sales voucher. The constructor that takes a QueryPromotionParameterDTO
 * loads the candidate promotions into _allPromotionList and keeps the parameter, which holds the
 * voucher lines in Details and the voucher date. The three match entry points read those two
 * fields: cash-back, full-gift and part-gift matching. Each entry point narrows the voucher lines
 * by discount threshold, by promotion object (inventory, inventory class or CorpBrand) and, for
 * batch promotions, by batch or expiry rules. It then compares the quantities or amounts left
 * against the promotion's thresholds. Matching relies on tree paths written as InId strings,
 * compared by IsMatchInid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.DR.Base;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using System.Collections;
using System.Data;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Dal;
using System.Diagnostics;

namespace Ufida.T.PR.BP
{
    /// <summary>
    /// 促销业务类
    /// </summary>
    public class NewSalesPromotionBP : BusinessVoucherBpBase<SalesPromotion, SalesPromotionDTO>
    {
        #region 常量
        /// <summary>
        /// Holds the same three ids as SINGLE_CASH_BACK, SALES_FULLGIFT and SALES_PARTGIFT, so the
        /// load query fetches only the promotion types that the match methods later select by
        /// PromotionType.Id.
        /// </summary>
        private const string PromotionTypeIds = "2103,2104,51115";
        /// <summary>
        /// Written into the load query as the required voucherstate value.
        /// </summary>
        private const string AUDITEDSTATE = "189";
        /// <summary>
        /// The next five values are compared with PromotionCustomer.Id in PromotionCustomerFilter,
        /// and each one selects a different rule for checking the promotion's Customers rows.
        /// </summary>
        private const string ALLCUSTOMERS = "2105";
        private const string CUSTOMERSTYPE = "2106";
        private const string SALEAREA = "2107";
        private const string SALEMAN = "2108";
        private const string SALEDISTRICT = "2109";
        /// <summary>
        /// The next three values are compared with PromotionObject.Id and decide whether voucher
        /// lines match a promotion detail by inventory and unit, by inventory class path, or by
        /// CorpBrand id.
        /// </summary>
        private const string INVENTORY = "1625";
        private const string Inventory_Class = "1626";
        private const string INVENTORYCORPBRAND = "1627";
        /// <summary>
        /// Compared with PromotionType.Id to split the loaded promotions among
        /// MatchSalesSingleCashBack, MatchSalesSingleFullGift and MatchSalesPartFullGift.
        /// </summary>
        private const string SINGLE_CASH_BACK = "2103";
        private const string SALES_FULLGIFT = "2104";
        private const string SALES_PARTGIFT = "51115";
        /// <summary>
        /// Compared with MeetCondition.Id in PartFullGiftFilter, where it decides between a
        /// quantity threshold and an amount threshold.
        /// </summary>
        private const string SINGLE_STANDARD = "1628";
        private const string SINGLE_MONEY = "1629";
        /// <summary>
        /// Compared with TrussCondition.Id in PartFullGiftFilter. One value sums quantity over the
        /// whole promotion and the other checks each detail on its own.
        /// </summary>
        private const string BY_PIECEQUANTIY = "2110";
        private const string BY_ORIGINALQUANTITY = "2111";
        #endregion

        #region 属性和字段
        /// <summary>
        /// 促销查询传入参数
        /// </summary>
        private readonly QueryPromotionParameterDTO _parameterDTO;
        /// <summary>
        /// 查询结果
        /// </summary>
        protected List<SalesPromotionDTO> _allPromotionList;
        /// <summary>
        /// Null after the parameterless constructor. The discount, batch and match methods read
        /// Details and VoucherDate from it, so they need the constructor that takes parameters.
        /// </summary>
        public QueryPromotionParameterDTO ParameterDTO
        {
            get
            {
                return _parameterDTO;
            }
        }
        /// <summary>
        /// 匹配的促销
        /// </summary>
        public List<SalesPromotionDTO> SalesPromotionDTOs
        {
            get
            {
               return this._allPromotionList;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Loading reads only Idcustomer and VoucherDate from the argument, so the promotion list
        /// is fixed when the object is built. Later changes to the parameter's customer or date do
        /// not reload it.
        /// </summary>
        public NewSalesPromotionBP(QueryPromotionParameterDTO parameterDTO)
        {
            _allPromotionList = GetAllSalesPromotions(parameterDTO.Idcustomer, parameterDTO.VoucherDate);
            this._parameterDTO = parameterDTO;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public NewSalesPromotionBP()
        {
        }
        #endregion

        #region 获取所有当前有效的促销信息
        /// <summary>
        /// 获取所有当前有效的促销信息
        /// </summary>
        /// <param name="idCustomer">分销商</param>
        /// <param name="voucherDate">单据日期</param>
        /// <returns></returns>
        public List<SalesPromotionDTO> GetAllSalesPromotions(object idCustomer, DateTime voucherDate)
        {
            // sw times the whole method and sw1 times only the database fetch, so the log shows
            // the query apart from filtering and detail syncing.
            var sw = new Stopwatch();
            sw.Start();
            string promotionTypeIds = PromotionTypeIds;
            // The date goes into the OQL text as a short date string in the current thread
            // culture's pattern. It is compared inclusively against both begindate and enddate.
            string shortString = voucherDate.ToShortDateString();
            //提取促销
            string oqlWhere = string.Format(" voucherstate={0} and  promotiontype in ({1})  AND begindate<='{2}'  AND enddate >= '{2}' ", AUDITEDSTATE,promotionTypeIds, shortString);
            var sw1 = new Stopwatch();
            sw1.Start();
            // Passes the field list from GetSelectPRFieldStr, so the header, Details, SubsDetails
            // and Customers fields that the filters below read come back in one query.
            List<SalesPromotionDTO> salesPromotionDTOs = FindList(GetSelectPRFieldStr(),oqlWhere).Cast<SalesPromotionDTO>().ToList();
            LogPerformance.Info("GetAllSalesPromotions_AllPromotions_List" , sw1);
            if (salesPromotionDTOs == null)
            {
                LogPerformance.Info("GetAllSalesPromotions_AllPromotions_NULL", sw);
                return new List<SalesPromotionDTO>();
            }
            // 客户过滤
            List<SalesPromotionDTO> filterPromotionList = PromotionCustomerFilter(salesPromotionDTOs, idCustomer);
            
            // An empty customer result returns early. This also keeps SyncSalesPromotionMult from
            // building an "in ()" clause with no ids. A non-empty result has its details'
            // MultDetails filled before it is returned.
            if (filterPromotionList == null || filterPromotionList.Count == 0)
            {
                LogPerformance.Info("GetAllSalesPromotions_salesPromotionDTOs_NULL", sw);
                return new List<SalesPromotionDTO>();
            }
            //同步促销适用客户
            SyncSalesPromotionMult(filterPromotionList);
            LogPerformance.Info("GetAllSalesPromotions", sw);
            return filterPromotionList;
        }
        #endregion

        #region 同步满赠子表的适用客户
        /// <summary>
        /// Runs one query for the mult-detail rows of every given promotion and spreads them over
        /// the promotions' details. The caller must pass a non-empty list.
        /// </summary>
        private void SyncSalesPromotionMult(List<SalesPromotionDTO> matchDTOs)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            string multDetailstr = "idSalesPromotionDTO  in ({0}) ";
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();
            // Joins the promotion IDs into the in-list. For promotions 5 and 9 the clause reads
            // "idSalesPromotionDTO  in (5,9) ".
            oqlCommand.WhereOql = string.Format(multDetailstr, string.Join(",", matchDTOs.Select(c => c.ID)));
            List<SalesPromotionMultDetailDTO> detailMults = persister.Search(new SalesPromotionMultDetailDTO(), oqlCommand).Cast<SalesPromotionMultDetailDTO>().ToList();
            foreach (var matchDTO in matchDTOs)
            {
                // When the query returns no rows, every detail's MultDetails is left as it was
                // rather than set to an empty list.
                if (detailMults != null && detailMults.Count > 0)
                {
                    foreach (var detail in matchDTO.Details)
                    {
                        // The rows are fetched by promotion id but assigned by detail id. Each
                        // detail gets exactly the rows whose IdsalesPromotionDetailDTO equals its
                        // own ID once both are converted to int.
                        detail.MultDetails=detailMults.Where(c=> SafeConvert.SafeInt(c.IdsalesPromotionDetailDTO,0)==SafeConvert.SafeInt(detail.ID,0)).ToList();
                    }
                   
                }
            }
            LogPerformance.Info("SyncSalesPromotionMult" , sw);
        }
        #endregion

        #region 促销客户过滤
        /// <summary>
        /// 客户权限过滤
        /// </summary>
        /// <param name="idCustomer"></param>
        /// <param name="salesPromotions"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionCustomerFilter(List<SalesPromotionDTO> salesPromotions, object idCustomer)
        {
            // Keeps only the promotions whose Customers rows cover the given customer. Results are
            // grouped by customer rule in the order of the five passes below, not in the input
            // order.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            List<SalesPromotionDTO> promotionDTOs = new List<SalesPromotionDTO>();
            // A customer id that SafeInt turns into 0, or an empty promotion list, gives an empty
            // result before the partner lookup runs.
            if (SafeConvert.SafeInt(idCustomer,0)==0||salesPromotions == null || salesPromotions.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            // The partner record supplies the class, sale department, salesman and district that
            // the passes below compare against.
            IPartnerService partnerService = ServiceFactory.getService<IPartnerService>();
            PartnerDTO customerDto = partnerService.FindById(idCustomer);

            // Each pass selects promotions by one PromotionCustomer id. A promotion therefore
            // appears at most once, and a promotion whose id is none of the five is dropped. This
            // pass needs a Customers row whose IdCustomer equals the customer id as an int.
            promotionDTOs.AddRange(salesPromotions.Where(c => c.PromotionCustomer.Id == ALLCUSTOMERS
                                        && c.Customers.Any(item => SafeConvert.SafeInt(item.IdCustomer, 0) ==SafeConvert.SafeInt(idCustomer,0)))
                                        .ToList());
            // Matches when the customer's class path equals a configured class path or lies
            // beneath it. Both the row's IdCustomerClass and the partner's PartnerClass must be
            // present.
            promotionDTOs.AddRange(salesPromotions.Where(c => c.PromotionCustomer.Id == CUSTOMERSTYPE
                                        && c.Customers.Any(item => item.IdCustomerClass != null && customerDto.PartnerClass != null && IsMatchInid(customerDto.PartnerClass.InId, item.CustomerClass.InId)))
                                        .ToList());
            // Matches through the customer's sale department path against each row's Department
            // path, using the same prefix rule as the class pass.
            promotionDTOs.AddRange(salesPromotions.Where(c => c.PromotionCustomer.Id == SALEAREA
                                        && c.Customers.Any(item => item.IdDepartment != null && customerDto.SaleDepartment != null && IsMatchInid(customerDto.SaleDepartment.InId, item.Department.InId)))
                                       .ToList());
            // The salesman rule is an exact id match with no hierarchy. The partner's IdsaleMan
            // must equal a row's IdPerson.
            promotionDTOs.AddRange(salesPromotions.Where(c => c.PromotionCustomer.Id == SALEMAN
                                         && c.Customers.Any(item => item.IdPerson != null && customerDto.IdsaleMan != null && SafeConvert.SafeInt(customerDto.IdsaleMan, 0) == SafeConvert.SafeInt(item.IdPerson, 0)))
                                        .ToList());
            // Matches through the district path against each row's District path, using
            // IsMatchInid.
            promotionDTOs.AddRange(salesPromotions.Where(c => c.PromotionCustomer.Id == SALEDISTRICT
                                                && c.Customers.Any(item => item.IdDistrict != null && customerDto.District != null && IsMatchInid(customerDto.District.InId, item.District.InId)))
                                                .ToList());
            LogPerformance.Info("PromotionCustomerFilter" , stopWatch);
            return promotionDTOs;
        }
        #endregion

        #region 存货权限数据
        /// <summary>
        /// 获取存货权限数据
        /// </summary>
        /// <param name="idInventoryStr">所有存货</param>
        /// <returns></returns>
        public List<string> GetInventoryAuthData(string idInventoryStr)
        {
            // 存货权限
            List<string> inventoryAuthDatas = new List<string>();
            // Blank or null input returns an empty list without a database call.
            if (string.IsNullOrWhiteSpace(idInventoryStr))
            {
                return inventoryAuthDatas;
            }
            // Only tokens that parse as int after trimming are kept, so only digits reach the SQL
            // text. For example, " 12, x,7 " becomes 12 and 7.
            List<string> idList = idInventoryStr.Split(',')
                                                .Select(s => s.Trim())
                                                .Where(s => { int id; return int.TryParse(s, out id); })
                                                .ToList();
            if (idList.Count == 0)
            {
                return inventoryAuthDatas;
            }
            // Returns the ids that are enabled and pass the extra condition from
            // SCMAuth.GetInventoryAuth. Ids that are disabled or excluded by that condition are
            // missing from the result.
            string sql = string.Format(" select  id from AA_Inventory  as InventoryDTO  Where InventoryDTO.Disabled=0 and " +
                                         " InventoryDTO.id in ({0}) and {1} ", string.Join(",", idList), SCMAuth.GetInventoryAuth());
            // Each returned row adds its id as a string, in the order the query yields them.
            var authDataTable = DBSessionFactory.getDBSession().findDataTable(sql);
            if (authDataTable != null && authDataTable.Rows.Count > 0)
            {
                for (int i = 0; i < authDataTable.Rows.Count; i++)
                {
                    inventoryAuthDatas.Add(SafeConvert.SafeString(authDataTable.Rows[i]["id"], ""));
                }
            }
            return inventoryAuthDatas;
        }
        #endregion       

        #region 已满足的数量
        /// <summary>
        /// 已满足的数量
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetPartQuantity(SalesPromotionDTO salesPromotion)
        {
            // Adds up Quantity over the lines that GetPartObjFilter keeps for this promotion. No
            // matching lines gives 0.
            var detailObj = GetPartObjFilter(salesPromotion);
            if (detailObj != null)
            {
                return detailObj.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));

            }
            return 0;
        }
        #endregion

        #region 已满足的金额
        /// <summary>
        /// 已满足的金额
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetPartAmount(SalesPromotionDTO salesPromotion)
        {
            // Same selection as GetPartQuantity, but adds up Amount. PartFullGiftFilter compares
            // this total with AmountMeet.
            var detailObj = GetPartObjFilter(salesPromotion);
            if (detailObj != null)
            {
                return detailObj.Sum(c => SafeConvert.SafeDecimal(c.Amount, 0));
            }
            return 0;
        }
        #endregion
        #region 已符合条件的Filter
        /// <summary>
        /// 已符合条件的Filter
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public List<QueryPromotionDetailParameterDTO> GetPartObjFilter(SalesPromotionDTO salesPromotion)
        {
            // Starts empty, so a PromotionObject.Id that matches none of the three constants below
            // leaves no lines.
            List<QueryPromotionDetailParameterDTO> detailList = new List<QueryPromotionDetailParameterDTO>();
            // Only non-gift voucher lines whose discount rate reaches the promotion's
            // AboveDiscountEffect are counted.
            List<QueryPromotionDetailParameterDTO> discountEffectList = this.GetDiscountEffectFilter(salesPromotion);
            if (discountEffectList == null || discountEffectList.Count == 0)
            {
                return detailList;
            }
            // Inventory promotions keep a line when any detail has the same inventory id and the
            // same unit id.
            if (salesPromotion.PromotionObject.Id == INVENTORY)
            {
                detailList = discountEffectList.Where(c => salesPromotion.Details.Any(xx =>
                                                  SafeConvert.SafeInt(xx.Idinventory, 0) == SafeConvert.SafeInt(c.IdInventory, 0) &&
                                                  SafeConvert.SafeInt(xx.Idunit, 0) == SafeConvert.SafeInt(c.Idunit, 0))).ToList();

            }
            // Class promotions keep a line when its inventory class path sits at or under the Inid
            // of any detail.
            if (salesPromotion.PromotionObject.Id == Inventory_Class)
            {
                detailList = discountEffectList.Where(c => salesPromotion.Details.Any(xx =>
                                                 IsMatchInid(c.Inventory.InventoryClass.InId, xx.Inid))).ToList();

            }
            // Brand promotions skip lines whose inventory has no ProductInfo and otherwise compare
            // its id with each detail's CorpBrand id.
            if (salesPromotion.PromotionObject.Id == INVENTORYCORPBRAND)
            {
                detailList = discountEffectList.Where(c => c.Inventory.ProductInfo != null && salesPromotion.Details.Any(xx =>
                                                xx.CorpBrand.Id == c.Inventory.ProductInfo.Id)).ToList();
            }
            // Batch promotions narrow the object match again, one detail at a time. The result can
            // then hold lines that another detail's batch rule would reject.
            if (salesPromotion.IsPRBatch == true)
            {
                detailList = PromotionBatchFilter(salesPromotion, detailList);
            }
            return detailList;
        }
        /// <summary>
        /// 可用批次判断
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        private List<QueryPromotionDetailParameterDTO> PromotionBatchFilter(SalesPromotionDTO salesPromotion, List<QueryPromotionDetailParameterDTO> detailList)
        {
            // Repeats the caller's IsPRBatch check, so calling this for a non-batch promotion
            // returns the lines unchanged.
            if (salesPromotion.IsPRBatch == false)
            {
                return detailList;
            }
            // Collects, for each detail, the lines that pass that detail's object and batch rules.
            // A line counts at most once per inventory and unit pair across details.
            List<QueryPromotionDetailParameterDTO> detailDTOs = new List<QueryPromotionDetailParameterDTO>();
            foreach (var salesPromotionDetail in salesPromotion.Details)
            {
                // The duplicate check runs against lines added by earlier details only, because
                // ToList finishes before AddRange. Two lines with the same inventory and unit from
                // one detail are both kept. A later detail cannot re-add that pair, so the first
                // detail's PrBatchType and PrBatchValue stay on it.
                detailDTOs.AddRange(PromotionDetailBatchFilter(salesPromotionDetail, detailList, salesPromotion.PromotionObject.Id).Where(it => !detailDTOs.Any(d => SafeConvert.SafeInt(d.IdInventory, 0) == SafeConvert.SafeInt(it.IdInventory, 0) &&
                                                                                                          SafeConvert.SafeInt(d.Idunit, 0) == SafeConvert.SafeInt(it.Idunit, 0))).ToList());
            }
            return detailDTOs;
        }
        /// <summary>
        /// Narrows lines to those matching a single promotion detail under the given promotion
        /// object. The rules match GetPartObjFilter but apply to one detail. Empty input or an
        /// unknown object gives an empty list.
        /// </summary>
        private List<QueryPromotionDetailParameterDTO> GetPromotionDetailRetailList(SalesPromotionDetailDTO salesPromotionDetail, List<QueryPromotionDetailParameterDTO> detailList, string promotionObject)
        {

            List<QueryPromotionDetailParameterDTO> detailDTOs = new List<QueryPromotionDetailParameterDTO>();
            if (detailList == null || detailList.Count == 0)
            {
                return detailDTOs;
            }
            if (promotionObject == INVENTORY)
            {
                detailDTOs = detailList.Where(c => SafeConvert.SafeInt(salesPromotionDetail.Idinventory, 0) == SafeConvert.SafeInt(c.IdInventory, 0) &&
                                             SafeConvert.SafeInt(salesPromotionDetail.Idunit, 0) == SafeConvert.SafeInt(c.Idunit, 0)).ToList();
            }
            if (promotionObject == Inventory_Class)
            {
                detailDTOs = detailList.Where(c => IsMatchInid(c.Inventory.InventoryClass.InId, salesPromotionDetail.Inid)).ToList();
            }
            if (promotionObject == INVENTORYCORPBRAND)
            {
                detailDTOs = detailList.Where(c => c.Inventory.ProductInfo != null && salesPromotionDetail.CorpBrand.Id == c.Inventory.ProductInfo.Id).ToList();
            }
            return detailDTOs;
        }
        /// <summary>
        /// 批次属性判断
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="detailList"></param>
        /// <returns></returns>
        public List<QueryPromotionDetailParameterDTO> PromotionDetailBatchFilter(SalesPromotionDetailDTO salesPromotionDetail, List<QueryPromotionDetailParameterDTO> detailList, string promotionObject)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The detail's batch type decides which check runs below. The type is worked out once,
            // before any lines are touched.
            PromotionBatchType batchType = GetPromotionBatchType(salesPromotionDetail);
            List<QueryPromotionDetailParameterDTO> detailDTOs = new List<QueryPromotionDetailParameterDTO>();
            // PrBatchType and PrBatchValue are set on the objects Clone returns, not on the
            // entries of detailList.
            detailList.ForEach(item => detailDTOs.Add(((QueryPromotionDetailParameterDTO)item.Clone())));
            detailDTOs = GetPromotionDetailRetailList(salesPromotionDetail, detailDTOs, promotionObject);
            // With PromotionBatchType.NONE no case runs. The lines matched by object are returned
            // without PrBatchType or PrBatchValue being set.
            switch (batchType)
            {
                case PromotionBatchType.Batch:
                    // Keeps batch-managed inventory only. A line with a blank batch passes, and a
                    // line with a batch passes only when it equals the detail's Batch.
                    detailDTOs = detailDTOs.Where(c => c.Inventory.IsBatch && (string.IsNullOrWhiteSpace(c.Batch) || (!string.IsNullOrWhiteSpace(c.Batch) && c.Batch == salesPromotionDetail.Batch))).ToList();
                    detailDTOs.ForEach(item =>
                    {
                        item.PrBatchType = batchType;
                        item.PrBatchValue = salesPromotionDetail.Batch;
                    });
                    break;
                case PromotionBatchType.DueDate:
                    // Keeps quality-period inventory. A line without DueDate passes, and a dated
                    // line passes when it expires on or before the detail's DueDate.
                    detailDTOs = detailDTOs.Where(c => c.Inventory.IsQualityPeriod && (!c.DueDate.HasValue || (c.DueDate.HasValue && c.DueDate.Value <= salesPromotionDetail.DueDate.Value))).ToList();
                    detailDTOs.ForEach(item =>
                    {
                        item.PrBatchType = batchType;
                        item.PrBatchValue = salesPromotionDetail.DueDate.Value;
                    });
                    break;
                case PromotionBatchType.DueDays:
                    detailDTOs = detailDTOs.Where(c => c.Inventory.IsQualityPeriod &&
                          (!c.DueDate.HasValue ||
                          (salesPromotionDetail.DueDays.HasValue &&
                          salesPromotionDetail.DueDays.Value >= (c.DueDate.Value - ParameterDTO.VoucherDate).Days))).ToList();

                    detailDTOs.ForEach(item =>
                      {
                          item.PrBatchType = batchType;
                          item.PrBatchValue = salesPromotionDetail.DueDays;
                      });
                    break;
                case PromotionBatchType.DueDaysRate:
                    detailDTOs = detailDTOs.Where(c => c.Inventory.IsQualityPeriod &&
                            (!c.DueDate.HasValue ||
                            (c.ProductionDate.HasValue && salesPromotionDetail.DueDaysRate.HasValue && salesPromotionDetail.DueDaysRate.Value > 0 &&
                            Math.Ceiling(salesPromotionDetail.DueDaysRate.Value * (c.DueDate.Value - c.ProductionDate.Value).Days) >= (c.DueDate.Value - ParameterDTO.VoucherDate).Days))).ToList();
                    detailDTOs.ForEach(item =>
                    {
                        item.PrBatchType = batchType;
                        item.PrBatchValue = salesPromotionDetail.DueDaysRate;
                    });

                    break;
            }
            LogPerformance.Info("PromotionDetailBatchFilter", sw);
            return detailDTOs;
        }
        #endregion

        #region 最低折扣过滤
        /// <summary>
        /// 最低折扣过滤
        /// </summary>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public List<QueryPromotionDetailParameterDTO> GetDiscountEffectFilter(SalesPromotionDTO salesPromotion)
        {
            // Drops gift lines, meaning those with a non-blank PromotionPresentVoucherID, and
            // lines below the promotion's threshold, both sides read through SafeDecimal with
            // fallback 0. With AboveDiscountEffect 0.8, a line at 0.85 stays and a line at 0.7
            // goes.
            return ParameterDTO.Details.Where(c => String.IsNullOrWhiteSpace(c.PromotionPresentVoucherID) && SafeConvert.SafeDecimal(c.DiscountRate, 0) >= SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect, 0)).ToList();
        }
        #endregion
        #region 促销折扣优先级过滤
        /// <summary>
        /// 促销折扣优先级过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="detailDTO"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionDiscountFilter(List<SalesPromotionDTO> promotionDTOs, QueryPromotionDetailParameterDTO detailDTO)
        {
            //促销过滤
            promotionDTOs = promotionDTOs.Where(c => SafeConvert.SafeDecimal(c.AboveDiscountEffect, 0) <= SafeConvert.SafeDecimal(detailDTO.DiscountRate, 0)).ToList();
            // Single-line form: keeps promotions whose AboveDiscountEffect is at most this one
            // line's DiscountRate.
            return promotionDTOs;
        }
        /// <summary>
        /// List form: keeps a promotion when at least one line reaches its threshold. Lines that
        /// fall short do not exclude it here.
        /// </summary>
        public List<SalesPromotionDTO> PromotionDiscountFilter(List<SalesPromotionDTO> promotionDTOs, IList<QueryPromotionDetailParameterDTO> detailDTOs)
        {
            //促销过滤
            promotionDTOs = promotionDTOs.Where(c => detailDTOs.Any(xx => SafeConvert.SafeDecimal(xx.DiscountRate, 0) >= SafeConvert.SafeDecimal(c.AboveDiscountEffect, 0))).ToList();
            return promotionDTOs;
        }
        #endregion

        #region 满单返利

        /// <summary>
        /// 匹配满单返利
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns></returns>
        public SalesPromotionDTO MatchSalesSingleCashBack(List<QueryPromotionDetailParameterDTO> detailList)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            //单笔返利
            List<SalesPromotionDTO> singleCashBackDTOs = SalesPromotionDTOs.Where(c => c.PromotionType.Id == SINGLE_CASH_BACK && c.IsMeetCondition).ToList();
            // Only cash-back promotions flagged IsMeetCondition are candidates. With none of them,
            // or with no lines, the result is null rather than an empty object.
            if (singleCashBackDTOs.Any() == false)
            {
                LogPerformance.Info("MatchSalesSingleCashBack_singleCashBackDTOs_NULL", sw);
                return null;
            }
            // This check comes after the candidate check, so with no candidates the log records
            // the candidate case even when the lines are also empty.
            if (detailList == null || detailList.Count == 0)
            {
                LogPerformance.Info("MatchSalesSingleCashBack_detailList_NULL" , sw);
                return null;
            }
            List<SalesPromotionDTO> matchDTOs = new List<SalesPromotionDTO>();
            // Each matcher looks only at its own PromotionObject id, so a promotion can come from
            // at most one of the three calls.
            matchDTOs.AddRange(MatchSinglePromotionsByInventory(singleCashBackDTOs, detailList));
            matchDTOs.AddRange(MatchSinglePromotionsByClass(singleCashBackDTOs, detailList));
            matchDTOs.AddRange(MatchSinglePromotionsByCorpBrand(singleCashBackDTOs, detailList));
            if (matchDTOs.Any()==true)
            {
                LogPerformance.Info("MatchSalesSingleCashBack", sw);
                // Returns one promotion: the latest AuditedDate, with ties broken by the larger
                // numeric ID. This final order replaces the depth-first order that the class
                // matcher returns. Every match needs an AuditedDate value.
                return matchDTOs.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => SafeConvert.SafeInt(c.ID, 0)).ToList()[0];
            }
            LogPerformance.Info("MatchSalesSingleCashBack_NULL" , sw);
            return null;
        }

        /// <summary>
        /// Inventory-object promotions that pass the quantity check, in their incoming order and
        /// without sorting.
        /// </summary>
        private List<SalesPromotionDTO> MatchSinglePromotionsByInventory(List<SalesPromotionDTO> SinglePromotionList, List<QueryPromotionDetailParameterDTO> detailList)
        {

            List<SalesPromotionDTO> salesPromotionDTOs = SinglePromotionList.Where(c => c.PromotionObject.Id == INVENTORY).ToList();
            if (salesPromotionDTOs == null || salesPromotionDTOs.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            return PromotionSingleFilter(salesPromotionDTOs, detailList);
        }
        /// <summary>
        /// Class-object promotions that pass the quantity check, ordered so the most specific class
        /// comes first.
        /// </summary>
        private List<SalesPromotionDTO> MatchSinglePromotionsByClass(List<SalesPromotionDTO> SinglePromotionList, List<QueryPromotionDetailParameterDTO> detailList)
        {
            List<SalesPromotionDTO> salesPromotionDTOs = SinglePromotionList.Where(c => c.PromotionObject.Id == Inventory_Class).ToList();
            if (salesPromotionDTOs == null || salesPromotionDTOs.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            salesPromotionDTOs = PromotionSingleFilter(salesPromotionDTOs, detailList);
            if (salesPromotionDTOs == null || salesPromotionDTOs.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            // Ranks by the Depth of the first detail's inventory class, deepest first, then by
            // latest AuditedDate. A promotion with no details cannot be ranked here.
            salesPromotionDTOs = salesPromotionDTOs.OrderByDescending(c => c.Details[0].InventoryClass.Depth).ThenByDescending(c => c.AuditedDate.Value).ToList();
            return salesPromotionDTOs;
        }
        /// <summary>
        /// CorpBrand-object promotions that pass the quantity check, newest audit first.
        /// </summary>
        private List<SalesPromotionDTO> MatchSinglePromotionsByCorpBrand(List<SalesPromotionDTO> SinglePromotionList, List<QueryPromotionDetailParameterDTO> detailList)
        {
            List<SalesPromotionDTO> salesPromotionDTOs = SinglePromotionList.Where(c => c.PromotionObject.Id == INVENTORYCORPBRAND).ToList();
            if (salesPromotionDTOs == null || salesPromotionDTOs.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            salesPromotionDTOs = PromotionSingleFilter(salesPromotionDTOs, detailList);
            if (salesPromotionDTOs == null || salesPromotionDTOs.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            // Ties on AuditedDate fall back to the larger numeric ID, the same order
            // MatchSalesSingleCashBack uses for its final pick.
            salesPromotionDTOs = salesPromotionDTOs.OrderByDescending(c => c.AuditedDate.Value).ThenByDescending(c => SafeConvert.SafeInt(c.ID, 0)).ToList();
            return salesPromotionDTOs;
        }

        /// <summary>
        /// Keeps the promotions for which IsSingleQuantityMatch holds.
        /// </summary>
        private List<SalesPromotionDTO> PromotionSingleFilter(List<SalesPromotionDTO> promotionDTOs, IList<QueryPromotionDetailParameterDTO> detailDTOs)
        {
            //促销数量、实物匹配
            promotionDTOs = promotionDTOs.Where(c => IsSingleQuantityMatch(c, detailDTOs)).ToList();
            return promotionDTOs;
        }
        /// <summary>
        /// True when at least one promotion detail is met by the supplied lines. Details are not
        /// required together, unlike the per-detail rule in PartFullGiftFilter.
        /// </summary>
        private bool IsSingleQuantityMatch(SalesPromotionDTO salesPromotion, IList<QueryPromotionDetailParameterDTO> detailDTOs)
        {

            List<QueryPromotionDetailParameterDTO> salesDetailDTOs = detailDTOs.ToList();
            // Full-gift promotions first drop lines below their discount threshold. Cash-back
            // promotions count every line they are given.
            if (salesPromotion.PromotionType.Id == SALES_FULLGIFT)
            {
                //满赠联动折扣优先级
                salesDetailDTOs = detailDTOs.Where(c => SafeConvert.SafeDecimal(c.DiscountRate, 0) >= SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect, 0)).ToList();
            }
            // FirstOrDefault stops at the first detail that meets its quantity.
            if (salesPromotion.Details.FirstOrDefault(c => IsMatchForQuantity(c, salesDetailDTOs, salesPromotion.IsPRBatch, salesPromotion.PromotionObject.Id)) == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds up the quantity of the lines that match one detail under the promotion object,
        /// after the batch rules when isPrBatch is true. It then compares the sum with the detail's
        /// QuantityMeet.
        /// </summary>
        public bool IsMatchForQuantity(SalesPromotionDetailDTO salesPromotionDetail, IList<QueryPromotionDetailParameterDTO> detailDTOs, bool isPrBatch, string promotionObject)
        {
            List<QueryPromotionDetailParameterDTO> salesDetailDTOs = null;
            // Inventory matching here reads the line's Inventory.ID. The class and brand branches
            // use the same rules as GetPromotionDetailRetailList.
            switch (promotionObject)
            {
                case INVENTORY:
                    salesDetailDTOs = detailDTOs.Where(c => SafeConvert.SafeInt(c.Inventory.ID, 0) == SafeConvert.SafeInt(salesPromotionDetail.Idinventory, 0) &&
                        SafeConvert.SafeInt(c.Idunit, 0) == SafeConvert.SafeInt(salesPromotionDetail.Idunit, 0)).ToList();
                    break;
                case Inventory_Class:
                    salesDetailDTOs = detailDTOs.Where(c => IsMatchInid(c.Inventory.InventoryClass.InId, salesPromotionDetail.Inid)).ToList();
                    break;
                case INVENTORYCORPBRAND:
                    salesDetailDTOs = detailDTOs.Where(c => c.Inventory.ProductInfo != null && c.Inventory.ProductInfo.Id == salesPromotionDetail.CorpBrand.Id).ToList();
                    break;
            }
            // The batch filter runs only when some line survived the object match, so a detail
            // with no matching lines skips the cloning step.
            if (isPrBatch == true && salesDetailDTOs.Any())
            {
                salesDetailDTOs = PromotionDetailBatchFilter(salesPromotionDetail, salesDetailDTOs, promotionObject);
            }
            // With QuantityMeet 10 and matched lines of 4 and 7, the sum 11 meets the threshold. A
            // missing QuantityMeet counts as 0.
            return salesDetailDTOs.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0)) >= SafeConvert.SafeDecimal(salesPromotionDetail.QuantityMeet, 0);
        }
        /// <summary>
        /// 批次类型判断
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <returns></returns>
        public PromotionBatchType GetPromotionBatchType(SalesPromotionDetailDTO salesPromotionDetail)
        {
            // The first non-blank setting wins, in the order Batch, DueDate, DueDays, DueDaysRate.
            // A detail with both Batch and DueDays is checked by Batch only. With none set the
            // result is NONE.
            if (salesPromotionDetail.Batch != null && string.IsNullOrWhiteSpace(salesPromotionDetail.Batch) == false)
            {
                return PromotionBatchType.Batch;
            }
            if (salesPromotionDetail.DueDate != null && string.IsNullOrWhiteSpace(salesPromotionDetail.DueDate.ToString()) == false)
            {
                return PromotionBatchType.DueDate;
            }
            if (salesPromotionDetail.DueDays != null && string.IsNullOrWhiteSpace(salesPromotionDetail.DueDays.ToString()) == false)
            {
                return PromotionBatchType.DueDays;
            }
            if (salesPromotionDetail.DueDaysRate != null && string.IsNullOrWhiteSpace(salesPromotionDetail.DueDaysRate.ToString()) == false)
            {
                return PromotionBatchType.DueDaysRate;
            }
            return PromotionBatchType.NONE;
        }

        #endregion

        #region 满单满赠
        /// <summary>
        /// 匹配满单满赠
        /// </summary>
        /// <param name="detailList"></param>
        /// <param name="promotionObj"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> MatchSalesSingleFullGift(List<QueryPromotionDetailParameterDTO> detailList, string promotionObj)
        {
            // Unlike cash back, full-gift candidates are not limited by IsMeetCondition. No lines
            // gives an empty list.
            List<SalesPromotionDTO> matchDTOs = this.SalesPromotionDTOs.Where(c => c.PromotionType.Id == SALES_FULLGIFT).ToList();
            if (detailList == null || detailList.Count == 0)
            {
                return new List<SalesPromotionDTO>();
            }
            // The caller chooses which object kind to match. Any other promotionObj value falls
            // through the switch and returns every full-gift candidate unfiltered.
            switch (promotionObj)
            {
                case INVENTORY:
                    matchDTOs = this.MatchSinglePromotionsByInventory(matchDTOs, detailList);
                    break;
                case Inventory_Class:
                    matchDTOs = this.MatchSinglePromotionsByClass(matchDTOs, detailList);
                    break;
                case INVENTORYCORPBRAND:
                    matchDTOs = this.MatchSinglePromotionsByCorpBrand(matchDTOs, detailList);
                    break;
            }
            return matchDTOs;
        }
        #endregion

        #region 满单部分赠
        /// <summary>
        /// 匹配满单部分赠
        /// </summary>
        /// <returns></returns>
        public List<SalesPromotionDTO> MatchSalesPartFullGift()
        {
            // Part-gift candidates are matched against the voucher lines held in ParameterDTO, not
            // against lines passed in.
            List<SalesPromotionDTO> matchDTOs = SalesPromotionDTOs.Where(c => c.PromotionType.Id == SALES_PARTGIFT).ToList();
            // Gift lines, meaning those with a non-blank PromotionPresentVoucherID, are left out
            // of every part-gift total.
            List<QueryPromotionDetailParameterDTO> detailList = this.ParameterDTO.Details.Where(c => String.IsNullOrWhiteSpace(c.PromotionPresentVoucherID) == true).ToList();
            // A promotion stays only if at least one line reaches its discount threshold. The
            // totals computed later count only the lines that reach it.
            matchDTOs = this.PromotionDiscountFilter(matchDTOs, detailList);
            matchDTOs = PartFullGiftFilter(matchDTOs);
            return matchDTOs;
        }
        /// <summary>
        /// 满单部分赠筛选
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PartFullGiftFilter(List<SalesPromotionDTO> promotionDTOs)
        {
            // Three rules with non-overlapping condition ids, so each promotion is added at most
            // once. First: total matched quantity reaches QuantityMeet. Second: every detail's
            // TrussQuantity is met by its own lines; with requirements 2 and 3, lines of 2 and 5
            // pass but 1 and 5 fail, and a promotion with no details passes. Third: total matched
            // amount reaches AmountMeet.
            var resultList = new List<SalesPromotionDTO>();
            //1.判断标准单
            resultList.AddRange(promotionDTOs.Where(c => c.MeetCondition.Id == SINGLE_STANDARD && c.TrussCondition.Id == BY_ORIGINALQUANTITY && SafeConvert.SafeDecimal(c.QuantityMeet, 0) <= GetPartQuantity(c)));
            //2.判断组合单
            resultList.AddRange(promotionDTOs.Where(c => c.MeetCondition.Id == SINGLE_STANDARD && c.TrussCondition.Id == BY_PIECEQUANTIY && c.Details.All(xx => SafeConvert.SafeDecimal(xx.TrussQuantity, 0) <= GetPartDetailQuantity(xx, c))));
            //3.判断金额单
            resultList.AddRange(promotionDTOs.Where(c => c.MeetCondition.Id == SINGLE_MONEY && SafeConvert.SafeDecimal(c.AmountMeet, 0) <= GetPartAmount(c)));
            return resultList;
        }
        /// <summary>
        /// 已满足的组合明细数量
        /// </summary>
        /// <param name="detailDTO"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetPartDetailQuantity(SalesPromotionDetailDTO detailDTO, SalesPromotionDTO salesPromotion)
        {
            // Adds up Quantity over the lines matched to this single detail. No matching lines
            // gives 0.
            var detailObj = GetPartDetailObjFilter(detailDTO, salesPromotion);
            if (detailObj != null)
            {
                return detailObj.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            }
            return 0;
        }
        /// <summary>
        /// 已满足部分赠的对象筛选
        /// </summary>
        /// <param name="salesPromotionDetail"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        private List<QueryPromotionDetailParameterDTO> GetPartDetailObjFilter(SalesPromotionDetailDTO salesPromotionDetail, SalesPromotionDTO salesPromotion)
        {
            // An object id outside the three constants leaves this empty, so the detail's quantity
            // counts as 0.
            List<QueryPromotionDetailParameterDTO> detailList = new List<QueryPromotionDetailParameterDTO>();
            // Uses the same discount-qualified, non-gift lines as GetPartObjFilter, so the
            // per-detail and whole-promotion totals start from the same base.
            List<QueryPromotionDetailParameterDTO> discountEffectList = this.GetDiscountEffectFilter(salesPromotion);
            if (discountEffectList == null || discountEffectList.Count == 0)
            {
                return detailList;
            }
            // Same object rules as GetPromotionDetailRetailList, applied to the discount-qualified
            // lines of one detail.
            if (salesPromotion.PromotionObject.Id == INVENTORY)
            {
                detailList = discountEffectList.Where(c =>
                            SafeConvert.SafeInt(salesPromotionDetail.Idinventory, 0) == SafeConvert.SafeInt(c.IdInventory, 0) &&
                            SafeConvert.SafeInt(salesPromotionDetail.Idunit, 0) == SafeConvert.SafeInt(c.Idunit, 0)).ToList();

            }
            if (salesPromotion.PromotionObject.Id == Inventory_Class)
            {
                detailList = discountEffectList.Where(c => IsMatchInid(c.Inventory.InventoryClass.InId, salesPromotionDetail.Inid)).ToList();

            }
            if (salesPromotion.PromotionObject.Id == INVENTORYCORPBRAND)
            {
                detailList = discountEffectList.Where(c => c.Inventory.ProductInfo != null && salesPromotionDetail.CorpBrand.Id == c.Inventory.ProductInfo.Id).ToList();
            }
            // For batch promotions only this detail's batch rule applies, so there is no
            // cross-detail duplicate check as in PromotionBatchFilter.
            if (salesPromotion.IsPRBatch == true && detailList.Any())
            {
                detailList = PromotionDetailBatchFilter(salesPromotionDetail, detailList, salesPromotion.PromotionObject.Id);
            }
            return detailList;
        }
        #endregion
        #region 获取符合条件的促销件数
        /// <summary>
        /// 获取符合条件的促销件数
        /// </summary>
        /// <param name="idCustomer"></param>
        /// <param name="voucherDate"></param>
        /// <returns></returns>
        public int GetSalesPromotionCount(object idCustomer, DateTime voucherDate)
        {
            // Runs the same query and customer filter as GetAllSalesPromotions but skips the
            // mult-detail sync. It reads no instance fields, so it works after the parameterless
            // constructor.
            string promotionTypeIds = PromotionTypeIds;
            string shortString = voucherDate.ToShortDateString();
            //提取促销
            string oqlWhere = string.Format(" voucherstate={0} and  promotiontype in ({1})  AND begindate<='{2}'  AND enddate >= '{2}' ", AUDITEDSTATE, promotionTypeIds, shortString);
            // Uses the same field list and date text as the loading query, so the count matches
            // what the constructor would load for the same customer and date.
            List<SalesPromotionDTO> salesPromotionDTOs =FindList(GetSelectPRFieldStr(), oqlWhere).Cast<SalesPromotionDTO>().ToList();
            if (salesPromotionDTOs == null)
            {
                return 0;
            }
            // 客户过滤
            List<SalesPromotionDTO> filterPromotionList = this.PromotionCustomerFilter(salesPromotionDTOs, idCustomer);
            // An unknown or zero customer yields 0 through the empty result of
            // PromotionCustomerFilter.
            return filterPromotionList.Count;
        }
        #endregion

        #region 获取查询字段
        /// <summary>
        /// 获取查询字段
        /// </summary>
        /// <returns></returns>
        private string GetSelectPRFieldStr()
        {
            // Builds the field selection passed to FindList. It has four comma-joined parts:
            // header fields, Details fields, SubsDetails fields and Customers fields.
            string salespromotionfield = "PromotionStore,PromotionCustomer,TrussCondition,IsMultipleGift,IsUseIntegralAndCash,IsUseStorage,AboveDiscountEffect,IsMeetCondition," +
                    "PromotionProperty,IsCarriedForwardOut,IsCarriedForwardIn,IsModifiedCode,CreatedTime,idmarketingOrgan,Week,IsMemberIntegral," +
                    "IsOriginalPrice,QuantityMeet,AmountMeet,GiftItem,UseQuantity,EffectDate,PromotionDetails,Memo,VoucherDate,MadeDate,Maker," +
                    "Auditor,AuditedDate,MakerId,AuditorId,ID,Code,Name,PromotionType,BeginDate,EndDate,BeginTime,EndTime,IsMonday,IsTuesday,IsWednesday," +
                    "IsThursday,IsFriday,IsSaturday,IsSunday,MemberType,PromotionObject,DiscountWay,CashBackWay,OverallDiscountRate,MeetCondition," +
                    "IsMemberDiscount,BasePrice,PromotionTitle,IsPRBatch";
            // Every name gets the "Details." prefix in the loop below, including nested paths such
            // as Inventory.IsBatch and InventoryClass.Depth that the batch and class filters read.
            string[] detailFieldss = new string[]
            {
                "InventoryBarCode",
                "PieceMeet",
                "LimitedSaleQuantity",
                "DayLimitedSaleQuantity",
                "TrussQuantity",
                "PromotionDesc",
                "idunit",
                "Code",
                "Name",
                "CorpBrand",
                "RetailPrice",
                "MemberPrice",
                "DiscountRate",
                "DiscountAmount",
                "DiscountPrice",
                "RestrictionQuantity",
                "QuantityMeet",
                "AmountMeet",
                "GiftItem",
                "Inid",
                "CreatedTime",
                "ID",
                "idsalesPromotionDTO",
                "idinventoryClass",
                "idinventory",
                "InvSCost",
                "LatestCost",
                "AvagCost",
                "Batch",
                "DueDate",
                "DueDays",
                "DueDaysRate",
                "Inventory.Name",
                "Inventory.ID",
                "Inventory.Code",
                "Inventory.IsBatch",
                "Inventory.ProductInfo",
                "Inventory.IsQualityPeriod",
                "InventoryClass.Name",
                "InventoryClass.Code",
                "InventoryClass.InId",
                "InventoryClass.ID",
                "InventoryClass.Depth",
                "Unit.ID",
                "Unit.Name",
                "Unit.Code"
            };
            // The first entry is written without a leading comma. The first two entries give
            // "Details.InventoryBarCode,Details.PieceMeet".
            string detailStrField = "";
            foreach (string str in detailFieldss)
            {
                if (string.IsNullOrWhiteSpace(detailStrField))
                {
                    detailStrField = "Details." + str;
                }
                else
                {
                    detailStrField = detailStrField + ",Details." + str;
                }
            }
            // Customer fields already carry their prefix. They include the InId paths that
            // IsMatchInid compares in PromotionCustomerFilter.
            string customerstr = "Customers.id,Customers.code,Customers.name,Customers.createdtime,Customers.idsalesPromotionDTO,Customers.idCustomer,Customers.idCustomerClass,Customers.idDepartment,Customers.idPerson,Customers.idDistrict,"+
                "Customers.CustomerClass.InId,Customers.Department.InId,Customers.Department.Depth,Customers.District.InId,Customers.District.Depth";
            // Joined in the loop below with the "SubsDetails." prefix, the same way as the detail
            // fields.
            string[] subFieldss = new string[]
            {
                    "InventoryBarCode",
                    "PieceMeet",
                    "LimitedGiftQuantity",
                    "DayLimitedGiftQuantity",
                    "PromotionDesc",
                    "Code",
                    "Name",
                    "RetailPrice",
                    "AdditionalPrice",
                    "QuantityMeet",
                    "AmountMeet",
                    "DiscountRate",
                    "DiscountAmount",
                    "CreatedTime",
                    "idinventory",
                    "idunit",
                    "ID",
                    "idsalesPromotionDTO",
                    "Batch",
                    "DueDate",
                    "DueDays",
                    "DueDaysRate",
                    "Inventory.Name",
                    "Inventory.ID",
                    "Inventory.Code",
                    "Inventory.IsBatch",
                    "Inventory.ProductInfo",
                    "Inventory.IsQualityPeriod",
                    "Unit.ID",
                    "Unit.Name",
                    "Unit.Code"
            };
            string strField = "";
            foreach (string str2 in subFieldss)
            {
                if (string.IsNullOrWhiteSpace(strField))
                {
                    strField = "SubsDetails." + str2;
                }
                else
                {
                    strField = strField + ",SubsDetails." + str2;
                }
            }
            // Fixed order: header, Details, SubsDetails, then Customers, each part joined by a
            // single comma.
            return salespromotionfield +","+detailStrField+","+strField+","+customerstr;
        }
        #endregion

        #region 客户权限判断
        /// <summary>
        /// True when inid equals the target path or lies beneath it, meaning it starts with the
        /// target followed by "_". "01_03_07" matches "01_03", but "01_030" does not, because the
        /// separator is required.
        /// </summary>
        public bool IsMatchInid(string inid, object matchInid)
        {
            return inid == SafeConvert.SafeString(matchInid,"") || inid.StartsWith(SafeConvert.SafeString(matchInid, "") + "_");
        }
        #endregion

    }
}
