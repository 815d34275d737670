/*
 * Supplies the promotion logic for retail sales. It loads the promotions that are active for
 * today, the current weekday and a member type, caches the loaded lists, and narrows them by store
 * scope and goods scope. Every list read from the cache or the database passes through a
 * time-of-day filter that works on clones, so the cached list keeps all of its items. When a sale
 * is saved, the code writes per-line quantity rows to a limit-sale table and raises each used
 * promotion's use counter. GetUsedQuantity and GetLimitedGiftQuantity read those rows back.
 * Smaller helpers drop retail lines by promotion type or discount threshold and sum quantity or
 * tax amount over the lines that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher.VoucherCheck;
using Ufida.T.EAP.Domains;
using Ufida.T.PR.DTO;
using Ufida.T.PR.BE;
using Ufida.T.BAP;
using Ufida.T.EAP.Dal;
using Ufida.T.AA.DTO;
using Ufida.T.DR.Base;
using Ufida.T.AA.DR.DTO;
using Ufida.T.RE.DTO;
using System.Data.Linq;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.SCM.Base;
using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DataStruct;
using System.Data;
using Ufida.T.UA.Base;
using Ufida.T.DR.Pub;
using Ufida.T.EAP.ErrorInfo;
using System.Diagnostics;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Exp;
using Ufida.T.UA.PR;
namespace Ufida.T.PR.BP
{
    /// <summary>
    /// RetailPromotionBp 的摘要
    /// </summary>
    public class RetailPromotionBp : BusinessVoucherBpBase<SalesPromotion, SalesPromotionDTO>
    {
        public RetailPromotionBp()
        {
        }

        /// <summary>
        /// 更新主子促销业务限制
        /// </summary>
        /// <param name="dto"></param>
        public void UpdatePromotionLimited(RetailDTO dto)
        {
            // An empty RetailDetails list also satisfies All, so a sale with no lines writes
            // nothing.
            if (dto.RetailDetails.All(w => w.PromotionDetails.Count == 0))
                return;
            foreach (var item in dto.RetailDetails)
            {
                // The gift flag is read as a dynamic field. A missing or unconvertible value
                // counts as false, so only lines flagged as gifts look for a row of type "1620",
                // "1621" or "1622".
                if (SafeConvert.SafeBool(item.GetFieldValue("isPromotionPresent"), false)) //是否赠品
                {                    
                    //赠送商品记录
                    var detailPromotion1616 = item.PromotionDetails.FirstOrDefault(c => c.PromotionType.Id == "1620" || c.PromotionType.Id == "1622" || c.PromotionType.Id == "1621");
                    // The continue also skips the "1615" check below, so a gift line without one
                    // of those three types gets no limit row at all.
                    if (detailPromotion1616 == null)
                        continue;
                    // Store id and promotion id are converted to int with 0 as the fallback, so a
                    // missing id is stored as 0 rather than raising an error.
                    this.AddPromotionLimit(item, SafeConvert.SafeInt(dto.Idstore, 0), SafeConvert.SafeInt(detailPromotion1616.IdSalesPromotionDTO, 0), detailPromotion1616.PromotionType.Id);
                }
                // This check runs for gift and non-gift lines alike. A gift line that matched
                // above and also carries a "1615" row therefore writes two limit rows.
                var detailPromotion1615 = item.PromotionDetails.FirstOrDefault(c => c.PromotionType.Id == "1615");
                if (detailPromotion1615 != null)
                {
                    this.AddPromotionLimit(item, SafeConvert.SafeInt(dto.Idstore, 0), SafeConvert.SafeInt(detailPromotion1615.IdSalesPromotionDTO, 0), detailPromotion1615.PromotionType.Id);
                }
            }
        }

        /// <summary>
        /// 使用记录
        /// </summary>
        /// <param name="item"></param>
        /// <param name="Idstore">门店id</param>
        /// <param name="IdSalesPromotionDTO">促销id</param>
        /// <param name="PromotionType">促销类型</param>
        private void AddPromotionLimit(RetailDetailDTO item, int Idstore, int IdSalesPromotionDTO, string PromotionType)
        {
            // Each call gets its own session and executes a single insert, so a sale with n
            // qualifying lines issues n separate statements.
            DBSession session = DBSessionFactory.getDBSession();

            // One row is built per retail line: the line quantity, store, inventory, promotion,
            // the retail line's own ID (stored in the idSalesPromotionDetailDTO column), the
            // current time with milliseconds, and the promotion type as an int. GetUsedQuantity
            // sums SaleQuantity over these rows, so the quantity written here is what counts
            // against the total and daily gift limits.
            string sql = string.Format(@"INSERT INTO [PR_SalesPromotion_LimitSale]
                                                                       ([SaleQuantity] 
                                                                       ,[idstore]
                                                                       ,[idinventory]
                                                                       ,[idSalesPromotionDTO] 
                                                                        ,idSalesPromotionDetailDTO
                                                                       ,[createdtime]
                                                                       ,[promotiontype])
                                                                 VALUES
                                                                       ({0} 
                                                                       ,{1}
                                                                       ,{2}
                                                                       ,{3}
                                                                       ,{4}
                                                                       ,{5} 
                                                                       ,{6})", item.Quantity, Idstore, SafeConvert.SafeInt(item.Idinventory, 0), IdSalesPromotionDTO, SafeConvert.SafeInt(item.ID, 0), TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTimeWithMillisecond), SafeConvert.SafeInt(PromotionType, 0));
            // The row is written as soon as it is built. The method returns nothing and does no
            // existence check, so calling it twice for the same line records the quantity twice.
            session.executeNonQuery(sql);
        }

        /// <summary>
        /// 回写促销单usequantity
        /// </summary>
        /// <param name="dto"></param>
        public void UpdatePromotionUsedTimes(RetailDTO dto)
        {
            // An account-level option gates the whole method. When the option is off, only a log
            // line is written and no counter changes.
            var isOpen = SCMOption.GetBoolAccValue("RE", "UpdatePromotionUsedTimes");
            if (!isOpen)
            {
                LogContext.NewPOSLog.Info($"retail code {dto.Code} updatePromotionUsedTimes = {isOpen}");
                return;
            }
            // The same info line is logged in both branches, so the log shows the option value for
            // every sale.
            LogContext.NewPOSLog.Info($"retail code {dto.Code} updatePromotionUsedTimes = {isOpen}");
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            LogContext.NewPOSLog.Warn("回写零售单【" + dto.ID + "】的促销次数");
            // This is the same early exit as in UpdatePromotionLimited. A sale without promotion
            // rows needs no database session.
            if (dto.RetailDetails.All(w => w.PromotionDetails.Count == 0))
            {
                LogContext.NewPOSLog.Warn("update promotion used times end beause no promotion, retail code = " + dto.Code);
                return;
            }
            // Ids are collected from every promotion row of every line, and repeats are kept. For
            // example, two lines under promotion 7 and one under promotion 9 give [7, 7, 9].
            var idSalesPromotionDTOs = new List<object>();
            dto.RetailDetails.ForEach(w =>
            {
                if (w.PromotionDetails.Count == 0)
                    return;
                w.PromotionDetails.ForEach(p =>
                {

                    // Rows without a promotion id are skipped. If every row lacks one, the count
                    // check below ends the method.
                    if (p.IdSalesPromotionDTO == null)
                        return;
                    idSalesPromotionDTOs.Add(p.IdSalesPromotionDTO);
                });
            });

            if (idSalesPromotionDTOs.Count == 0)
            {
                LogContext.NewPOSLog.Warn("update promotion used times end beause no promotion details, retail code = " + dto.Code);
                return;
            }
            DBSession session = DBSessionFactory.getDBSession();
            // Because IN tests set membership, repeated ids do not add twice. The list [7, 7, 9]
            // becomes "in ( 7,7,9 )", and promotions 7 and 9 each gain exactly 1, so usequantity
            // counts sales rather than lines. An id that cannot be converted becomes 0.
            var updatePromotionSql = "update PR_SalesPromotion set usequantity=usequantity+1 where id in ( " + String.Join(",", idSalesPromotionDTOs.Select(id => SafeConvert.SafeInt(id, 0))) + " )";
            LogContext.NewPOSLog.Warn("update promotion used times sql=" + updatePromotionSql + ", retail code = " + dto.Code);
            session.executeNonQuery(updatePromotionSql);

            // The elapsed time comes from the local stopwatch started above, not from the shared
            // stopwatch field.
            LogPerformance.Info("update promotion used times end retail code " + dto.Code, stopWatch);
        }

        /// <summary>
        /// 是否存在唯一促销
        /// </summary>
        /// <param name="matchDTOs"></param>
        /// <param name="inventoryDto"></param>
        /// <param name="storeInfo"></param>
        /// <returns></returns>
        public bool HasSinglePromotion(List<SalesPromotionDTO> matchDTOs, InventoryDTO inventoryDto, StoreDTO storeInfo)
        {
            // Null or empty input returns false before any filtering takes place.
            if (matchDTOs == null || matchDTOs.Count == 0)
                return false;

            //单品优惠类型的活动过滤门店
            matchDTOs = this.PromotionStoreFilter(matchDTOs, storeInfo);

            //单品优惠类型的活动过滤商品
            if (matchDTOs != null && matchDTOs.Count > 0)
                matchDTOs = this.PromotionObjFilter(matchDTOs, inventoryDto,true);

            // The result is true when at least one promotion survives both filters. The store
            // filter runs without priority, so every matching store scope counts; the goods filter
            // runs with priority, which only narrows which matches are returned, not whether any
            // exist.
            if (matchDTOs != null && matchDTOs.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 单品类型促销活动基础筛选(比如当前时间、是否启用等)
        /// </summary>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionSingleFilter(int idmember)
        {
            // GetWeekDay returns a column name such as "ismonday". The where clause below uses it
            // as a column that must equal 1.
            var weekStr = this.GetWeekDay();
            var dateStr = DateTime.Now.ToShortDateString();
            // The query keeps promotions in voucher state 189 whose type is one of three codes,
            // whose weekday column for today is set, and whose date range includes today. The date
            // is compared as text in the current culture's short date format.
            string whereCondition = string.Format(@" voucherstate=189 and  promotiontype in ('1615','1616','1620') and  {0}=1  AND begindate<='{1}'  AND enddate >= '{1}' ", weekStr, dateStr);
            // A positive member id requires the member's own type to appear in the promotion's
            // member types. Any other value requires member type 1.
            if (idmember > 0)
                whereCondition = whereCondition + string.Format(@"AND EXISTS(SELECT *  FROM PR_SalesPromotion_MemberType WHERE idSalesPromotionDTO=[SalesPromotionDTO].id  AND EXISTS(SELECT * FROM AA_DR_MemberNew WHERE id = {0} AND idmembertype = PR_SalesPromotion_MemberType.idmembertype))", idmember);
            else
                whereCondition = whereCondition + @"AND EXISTS(SELECT *  FROM PR_SalesPromotion_MemberType WHERE idSalesPromotionDTO=[SalesPromotionDTO].id  AND idmembertype=1)";

            List<SalesPromotionDTO> matchDTOs = this.FindList(this.GetSelectPRFieldStr(), whereCondition).Cast<SalesPromotionDTO>().ToList();
            if (matchDTOs == null)
                return matchDTOs;

            // Promotions that begin today but whose begin time is still ahead are removed, and so
            // are promotions that end today whose end time has passed. Example: begin date today,
            // begin time 18:00, now 09:30, so the promotion is removed. A time value that cannot
            // be converted falls back to now, compares equal, and the promotion is kept.
            matchDTOs.RemoveAll(c => (c.BeginDate.ToShortDateString() == dateStr && DateTime.Compare(SafeConvert.SafeDateTime(c.BeginTime, DateTime.Now), DateTime.Now) > 0)
                || (c.EndDate.ToShortDateString() == dateStr && DateTime.Compare(SafeConvert.SafeDateTime(c.EndTime, DateTime.Now), DateTime.Now) < 0));//过滤掉开始时间不成立和在结束时间之后
            return matchDTOs;
        }
        /// <summary>
        /// 基本促销活动基础筛选(比如当前时间、是否启用等)
        /// </summary>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionBasicFilter(string promotiontype, int idmemberType)
        {
            var weekStr = this.GetWeekDay();
            var dateStr = DateTime.Now.ToShortDateString();
            // The key combines type, today's date string and member type. A new day therefore
            // reads and fills a different entry, and one day's list is never served on the next
            // day.
            string memcachKey = string.Format(@"RE_NewRetail_Promotion_{0}_{1}_{2}", promotiontype, dateStr, idmemberType);
            LogContext.PromotionLog.Warn("PromotionBasicFilter generate cachekey:" + memcachKey);
            var cacheResult = iCacheService.GetCache<object>(memcachKey, DataType.Object, CacheLevel.VeryHigh);
            // A cache hit skips the query. A cached value that is not a promotion list yields an
            // empty list, without a database fallback.
            if (cacheResult != null)
            {
                var matchDTOs1 = cacheResult as List<SalesPromotionDTO>;
                if (matchDTOs1 == null)
                    return new List<SalesPromotionDTO>();
                // The time filter runs on every read, so a list cached in the morning is narrowed
                // again by the current time each time it is read.
                return this.PromotionForTimeFilter(matchDTOs1);
            }
            // An unconvertible type becomes 0. Unlike PromotionSingleFilter, this query matches
            // exactly one type.
            string whereCondition = string.Format(@" voucherstate=189 and  promotiontype={0} and  {1}=1  AND begindate<='{2}'  AND enddate >= '{2}' ", SafeConvert.SafeInt(promotiontype, 0), weekStr, dateStr);
            // Here a positive value is treated as a member type id and matched directly.
            // PromotionSingleFilter instead takes a member id and looks up that member's type.
            if (idmemberType > 0)
                whereCondition = whereCondition + string.Format(@"AND EXISTS(SELECT *  FROM PR_SalesPromotion_MemberType WHERE idSalesPromotionDTO=[SalesPromotionDTO].id  AND  idmembertype={0})", idmemberType);
            else
                whereCondition = whereCondition + @"AND EXISTS(SELECT *  FROM PR_SalesPromotion_MemberType WHERE idSalesPromotionDTO=[SalesPromotionDTO].id  AND idmembertype=1)";
            // The shared stopwatch is restarted, so the log line below reports only the FindList
            // call.
            stopwatch.Restart();
            List<SalesPromotionDTO> matchDTOs = this.FindList(this.GetSelectPRFieldStr(), whereCondition).Cast<SalesPromotionDTO>().ToList();
            LogPerformance.Info("GetSingleDiscount--->FindList", stopwatch);
            if (matchDTOs == null)
                return matchDTOs;
            // Lists that are too large are not cached and are queried again on every call. Cached
            // entries expire after one hour.
            if (IsCanPushCache(matchDTOs))
                iCacheService.SetCache(memcachKey, matchDTOs, CacheLevel.VeryHigh, DataType.Object, DateTime.Now.AddHours(1));
            // The filtered result is built from clones, so the list just stored in the cache keeps
            // its full content.
            return this.PromotionForTimeFilter(matchDTOs);
        }

        /// <summary>
        /// 根据促销时间筛选数据
        /// </summary>
        /// <param name="promotionList"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionForTimeFilter(List<SalesPromotionDTO> promotionList)
        {
            // Removal works on a new list of cloned items, so the list passed in, which may be the
            // cached one, keeps all of its promotions for later calls.
            List<SalesPromotionDTO> newPromotionList = new List<SalesPromotionDTO>();
            promotionList.ForEach(item =>
            {
                newPromotionList.Add((SalesPromotionDTO)item.Clone());
            });

            string dateStr = DateTime.Now.ToShortDateString();
            // This is the same begin-time and end-time rule as in PromotionSingleFilter, applied
            // to the cloned list.
            newPromotionList.RemoveAll(c => (c.BeginDate.ToShortDateString() == dateStr && DateTime.Compare(SafeConvert.SafeDateTime(c.BeginTime, DateTime.Now), DateTime.Now) > 0)
               || (c.EndDate.ToShortDateString() == dateStr && DateTime.Compare(SafeConvert.SafeDateTime(c.EndTime, DateTime.Now), DateTime.Now) < 0));//过滤掉开始时间不成立和在结束时间之后
            return newPromotionList;
        }

        /// <summary>
        /// 所有非单品促销活动基础筛选(比如当前时间、是否启用等)
        /// </summary>
        /// <returns></returns>
        public List<SalesPromotionDTO> AllPromotionBasicFilter(int idMemberType)
        {
            var dateStr = DateTime.Now.ToShortDateString();
            // A member type of 0 or less is normalized to 1 before the key is built, so the key
            // and the query below agree. For example, -1 and 0 both read and write the entry for
            // type 1.
            if (idMemberType <= 0)
                idMemberType = 1;
            string memcachKey = string.Format(@"RE_NewRetail_AllPromotion_{0}_{1}", dateStr, idMemberType);
            LogContext.PromotionLog.Warn("AllPromotionBasicFilter generate cachekey:" + memcachKey);
            // This uses the same cache read pattern as PromotionBasicFilter: a hit skips the
            // query, and a value that is not a promotion list gives an empty list.
            var cacheResult = iCacheService.GetCache<object>(memcachKey, DataType.Object, CacheLevel.VeryHigh);
            if (cacheResult != null)
            {
                var matchDTOs1 = cacheResult as List<SalesPromotionDTO>;
                if (matchDTOs1 == null)
                    return new List<SalesPromotionDTO>();
                return this.PromotionForTimeFilter(matchDTOs1);
            }
            var weekStr = this.GetWeekDay();
            // Only type "1615" is excluded, so every other type for today and this weekday is
            // loaded at once.
            string whereCondition = string.Format(@" voucherstate=189 and  promotiontype<>{0} and    {1}=1  AND begindate<='{2}'  AND enddate >= '{2}' ", "1615", weekStr, dateStr);
            // Unlike the other two loaders, there is no else branch, because the member type is
            // already at least 1 here.
            whereCondition = whereCondition + string.Format(@"AND EXISTS(SELECT *  FROM PR_SalesPromotion_MemberType WHERE idSalesPromotionDTO=[SalesPromotionDTO].id  AND   idmembertype={0})", idMemberType);

            stopwatch.Restart();
            List<SalesPromotionDTO> matchDTOs = this.FindList(this.GetSelectPRFieldStr(), whereCondition).Cast<SalesPromotionDTO>().ToList();
            LogPerformance.Info("AllPromotionBasicFilter--->FindList", stopwatch);
            // This loader returns an empty list rather than null when nothing is found.
            if (matchDTOs == null)
                return new List<SalesPromotionDTO>();
            // Entries from this loader live for two hours, against one hour for
            // PromotionBasicFilter.
            if (IsCanPushCache(matchDTOs))
                iCacheService.SetCache(memcachKey, matchDTOs, CacheLevel.VeryHigh, DataType.Object, DateTime.Now.AddHours(2));
            return this.PromotionForTimeFilter(matchDTOs);
        }


        /// <summary>
        /// 同步促销明细的赠送商品
        /// </summary>
        /// <param name="matchDTOs"></param>
        public void SyncSalesPromotionMult(List<SalesPromotionDTO> matchDTOs)
        {
            // An empty list returns before a query with an empty IN clause can be built.
            if (!matchDTOs.Any())
                return;
            string whereStr;
            whereStr = "idSalesPromotionDTO  in ({0}) ";
            NewDTOPersister dtoPersister = new NewDTOPersister();

            OqlCommand oql = new OqlCommand();
            // All promotion IDs go into one IN clause, so a single search fetches the gift rows
            // for every promotion.
            oql.WhereOql = string.Format(whereStr, String.Join(",", matchDTOs.Select(c => c.ID)));
            // The select list names fields of SalesPromotionMultDetailDTO, including nested
            // inventory and unit fields. Only the fields listed here are filled on the returned
            // rows.
            oql.SelectOql = string.Format("{0}.Idinventory,{0}.LimitedGiftQuantity,{0}.DayLimitedGiftQuantity,{0}.RetailPrice,{0}.AdditionalPrice,{0}.DiscountRate,{0}.DiscountAmount,{0}.CorpBrand,{0}.Inid,{0}.Idunit,{0}.IdsalesPromotionDTO,{0}.IdsalesPromotionDetailDTO,{0}.IdinventoryClass,{0}.LimitedGiftQuantity,{0}.InventoryBarCode,{0}.DayLimitedGiftQuantity,{0}.Batch,{0}.DueDate,{0}.DueDays,{0}.DueDaysRate,{0}.Inventory.ID,{0}.Inventory.Name,{0}.Inventory.Code,{0}.Inventory.IsBatch,{0}.Unit.ID,{0}.Unit.Name", "SalesPromotionMultDetailDTO");
            stopwatch.Restart();
            // The matching against promotion details is done in memory below, not with one query
            // per promotion.
            var multDetailDTOs = dtoPersister.Search(new SalesPromotionMultDetailDTO(), oql).Cast<SalesPromotionMultDetailDTO>().ToList();
            LogPerformance.Info("SyncSalesPromotionMult---> dtoPersister.Search", stopwatch);
            foreach (var matchDTO in matchDTOs)
            {
                // When the search finds nothing, details keep whatever MultDetails they already
                // had. Otherwise every detail of every promotion is reassigned, possibly to an
                // empty list.
                if (multDetailDTOs.Any())
                {
                    foreach (SalesPromotionDetailDTO detail in matchDTO.Details)
                    {
                        // Rows are matched to a detail by comparing IdsalesPromotionDetailDTO with
                        // the detail ID, both converted to int with 0 as the fallback.
                        detail.MultDetails = multDetailDTOs.Where(c => SafeConvert.SafeInt(c.IdsalesPromotionDetailDTO, 0) == SafeConvert.SafeInt(detail.ID, 0)).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// 同步赠送商品详情（主商品和装潢配置数据）
        /// </summary>
        /// <param name="multDetailDTOs"></param>
        private void SyncPromotionMultInventory(List<SalesPromotionMultDetailDTO> multDetailDTOs)
        {
            NewDTOPersister dtoPersister = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            // The IN list is built from the Idinventory of each gift row passed in. An empty list
            // produces an empty IN clause.
            oql.WhereOql = string.Format("idinventory  in ({0}) ", String.Join(",", multDetailDTOs.Select(c => c.Idinventory)));
            oql.SelectOql = string.Format("{0}.Id,{0}.code,{0}.name", "InventoryDTO");
            stopwatch.Restart();
            // Only id, code and name are requested for each inventory, and the call is timed with
            // the shared stopwatch.
            var inventoryDtos = dtoPersister.Search(new InventoryDTO(), oql).Cast<InventoryDTO>().ToList();
            LogPerformance.Info("SyncPromotionMultInventory", stopwatch);
        }

        /// <summary>
        /// 单品返利类型过滤
        /// </summary>
        /// <param name="retailDetailDTOs"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> SingleCashBackRetailFilter(List<RetailDetailDTO> retailDetailDTOs)
        {
            // Lines with no promotion rows, or only rows of other types, are kept in their
            // original order. A line is dropped if any of its rows is type "1616".
            List<RetailDetailDTO> newRetailDetailDTOs = new List<RetailDetailDTO>();
            foreach (var item in retailDetailDTOs)
            {
                if (item.PromotionDetails != null)
                {
                    if (item.PromotionDetails.Any(c => c.PromotionType.Id == "1616"))
                    {
                        continue;
                    }
                }
                newRetailDetailDTOs.Add(item);
            }
            return newRetailDetailDTOs;
        }

        /// <summary>
        /// 单品赠送过滤
        /// </summary>
        /// <param name="retailDetailDTOs"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> SingleFullGiftRetailFilter(List<RetailDetailDTO> retailDetailDTOs)
        {
            // This follows the same pattern as SingleCashBackRetailFilter but drops lines carrying
            // a "1620" row.
            List<RetailDetailDTO> newRetailDetailDTOs = new List<RetailDetailDTO>();
            foreach (var item in retailDetailDTOs)
            {
                if (item.PromotionDetails != null)
                {
                    if (item.PromotionDetails.Any(c => c.PromotionType.Id == "1620"))
                    {
                        continue;
                    }
                }
                newRetailDetailDTOs.Add(item);
            }
            return newRetailDetailDTOs;
        }

        /// <summary>
        /// 部分满赠类型过滤
        /// </summary>
        /// <param name="retailDetailDTOs"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> PartCashBackRetailFilter(List<RetailDetailDTO> retailDetailDTOs)
        {
            // This follows the same pattern but drops lines carrying a "1618" row.
            List<RetailDetailDTO> newRetailDetailDTOs = new List<RetailDetailDTO>();
            foreach (var item in retailDetailDTOs)
            {
                if (item.PromotionDetails != null)
                {
                    if (item.PromotionDetails.Any(c => c.PromotionType.Id == "1618"))
                    {
                        continue;
                    }
                }
                newRetailDetailDTOs.Add(item);
            }
            return newRetailDetailDTOs;
        }

        /// <summary>
        /// 部分满赠过滤
        /// </summary>
        /// <param name="retailDetailDTOs"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> PartFullGiftRetailFilter(List<RetailDetailDTO> retailDetailDTOs)
        {
            // This follows the same pattern but drops lines carrying a "1622" row.
            List<RetailDetailDTO> newRetailDetailDTOs = new List<RetailDetailDTO>();
            foreach (var item in retailDetailDTOs)
            {
                if (item.PromotionDetails != null)
                {
                    if (item.PromotionDetails.Any(c => c.PromotionType.Id == "1622"))
                    {
                        continue;
                    }
                }
                newRetailDetailDTOs.Add(item);
            }
            return newRetailDetailDTOs;
        }


        /// <summary>
        /// 整单返利单据过滤
        /// </summary>
        /// <param name="retailDetailDTOs"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> WholeCashBackRetailFilter(List<RetailDetailDTO> retailDetailDTOs)
        {
            // This follows the same pattern but drops lines carrying a "1617" row.
            List<RetailDetailDTO> newRetailDetailDTOs = new List<RetailDetailDTO>();
            foreach (var item in retailDetailDTOs)
            {
                if (item.PromotionDetails != null)
                {
                    if (item.PromotionDetails.Any(c => c.PromotionType.Id == "1617"))
                    {
                        continue;
                    }
                }
                newRetailDetailDTOs.Add(item);
            }
            return newRetailDetailDTOs;
        }



        /// <summary>
        /// 门店类型促销活动过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="storeDTO"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionStoreFilter(List<SalesPromotionDTO> promotionDTOs,StoreDTO storeDTO,bool hasPriority = false)
        {
            // Store scopes are tried from the narrowest outward: specific store, then store type,
            // department and district, then all stores. Each branch tests a different
            // PromotionStore id, so no promotion is added twice.
            List<SalesPromotionDTO> newPromotionDTOs = new List<SalesPromotionDTO>();
            if (promotionDTOs == null || !promotionDTOs.Any())
                return new List<SalesPromotionDTO>();
            //指定门店
            newPromotionDTOs.AddRange(promotionDTOs.Where(c => c.PromotionStore.Id == "2162" && c.Stores.Any(store => (SafeConvert.SafeInt(store.Idstore, 0)) == SafeConvert.SafeInt(storeDTO.ID,0))).ToList());
            // With priority on, a direct store match wins and no broader scope is considered.
            if (hasPriority && newPromotionDTOs.Any())
                return newPromotionDTOs;
            //指定台店类型
            newPromotionDTOs.AddRange(promotionDTOs.Where(c => c.PromotionStore.Id == "2163" && c.Stores.Any(xx => xx.StoreType!=null && xx.StoreType.Id == storeDTO.StoreType.Id)).ToList());

            //指定部门            
            newPromotionDTOs.AddRange(this.PromotionStoreFilterByDepartment(promotionDTOs,storeDTO));

            //指定地区                      
            newPromotionDTOs.AddRange(this.PromotionStoreFilterByDistrict(promotionDTOs,storeDTO));      
            // With priority on, any type, department or district match stops here, so "2166"
            // promotions are reached only when nothing narrower matched.
            if (hasPriority && newPromotionDTOs.Count > 0)
                return newPromotionDTOs;
            //所有门店
            newPromotionDTOs.AddRange(promotionDTOs.Where(c => c.PromotionStore.Id == "2166").ToList());

            return newPromotionDTOs;            
        }
        /// <summary>
        /// 门店类型促销-过滤指定部门
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="storeDTO"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionStoreFilterByDepartment(List<SalesPromotionDTO> promotionDTOs, StoreDTO storeDTO)
        {
            // A promotion's department matches when it is the store's own department or one of its
            // ancestors. For example, store department "3_7_12" matches promotion department
            // "3_7", but "3_71" does not match "3_7", because IsMatchInid requires the "_"
            // separator after the prefix.
            List<SalesPromotionDTO> deptPromotionDTOs = promotionDTOs.Where(c => c.PromotionStore.Id == "2164" && c.Stores.Any(xx => xx.IdDepartment != null && storeDTO.Department != null && this.IsMatchInid(storeDTO.Department.InId, xx.Department.InId))).ToList();
            return this.GetLastDepthByDepartment(deptPromotionDTOs, storeDTO);
        }
        private List<SalesPromotionDTO> GetLastDepthByDepartment(List<SalesPromotionDTO> promotionDTOs, StoreDTO storeDTO)
        {
            if (promotionDTOs.Any())
            {
                // The search starts at the store department's depth and walks up one level at a
                // time, returning the first level that has matches. With a store at depth 3 and
                // promotions set at depths 1 and 2, only the depth-2 promotions come back. A depth
                // of 0 or less returns an empty list.
                int depth = storeDTO.Department.Depth;
                List<SalesPromotionDTO> deptPromotionDTOs = null;
                while (depth > 0)
                {
                    deptPromotionDTOs = promotionDTOs.Where(c => c.Stores.Any(xx => xx.IdDepartment != null && storeDTO.Department != null && xx.Department.Depth == depth && this.IsMatchInid(storeDTO.Department.InId, xx.Department.InId))).ToList();
                    if (deptPromotionDTOs.Any())
                    {
                        return deptPromotionDTOs;
                    }
                    depth--;
                }
            }  
            return new List<SalesPromotionDTO>();
        }

        /// <summary>
        /// 门店类型促销-过滤指定地区
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="storeDTO"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionStoreFilterByDistrict(List<SalesPromotionDTO> promotionDTOs, StoreDTO storeDTO)
        {
            // This is the district counterpart of the department filter, using the same InId
            // prefix rule against the store's district.
            List<SalesPromotionDTO> distPromotionDTOs = promotionDTOs.Where(c => c.PromotionStore.Id == "2165" && c.Stores.Any(xx => xx.IdDistrict != null && storeDTO.District != null && this.IsMatchInid(storeDTO.District.InId, xx.District.InId))).ToList();
            return this.GetLastDepthByDistrict(distPromotionDTOs, storeDTO);
        }

        private List<SalesPromotionDTO> GetLastDepthByDistrict(List<SalesPromotionDTO> promotionDTOs , StoreDTO storeDTO)
        {
            if (promotionDTOs.Any())
            {
                // It walks up from the store district's depth exactly as GetLastDepthByDepartment
                // does, so only the most specific matching district level is returned.
                int depth = storeDTO.District.Depth;
                List<SalesPromotionDTO> distPromotionDTOs = null;
                while (depth > 0)
                {
                    distPromotionDTOs = promotionDTOs.Where(c => c.Stores.Any(xx => xx.IdDistrict != null && storeDTO.District != null && xx.District.Depth == depth && this.IsMatchInid(storeDTO.District.InId, xx.District.InId))).ToList();
                    if (distPromotionDTOs.Any())
                    {
                        return distPromotionDTOs;
                    }
                    depth--;
                }
            }
            return new List<SalesPromotionDTO>();
        }

        /// <summary>
        /// 商品对象类型促销活动过滤
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="inventoryDto"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionObjFilter(List<SalesPromotionDTO> promotionDTOs, InventoryDTO inventoryDto, bool hasPriority = false)
        {
            // Goods scopes are tried from the narrowest outward: specific item, then inventory
            // class, then brand. Each scope id is distinct, so a promotion is added at most once.
            List<SalesPromotionDTO> newPromotionDTOs = new List<SalesPromotionDTO>();
            if (promotionDTOs == null || promotionDTOs.Count == 0)
                return new List<SalesPromotionDTO>();
            //指定商品对象
            newPromotionDTOs.AddRange(promotionDTOs.Where(c => c.PromotionObject.Id == "1625" && c.Details.Any(xx => SafeConvert.SafeInt(xx.Idinventory, 0) == SafeConvert.SafeInt(inventoryDto.ID, 0) && SafeConvert.SafeInt(xx.Idunit, 0) == SafeConvert.SafeInt(inventoryDto.Idunit, 0))).ToList());
            if (hasPriority && newPromotionDTOs.Any())
                return newPromotionDTOs;

            // With priority on, the class step returns only the deepest matching class level. A
            // class match then stops the cascade before brands are checked.
            newPromotionDTOs.AddRange(this.PromotionObjFilterByClass(promotionDTOs, inventoryDto,hasPriority));
            if (hasPriority && newPromotionDTOs.Any())
                return newPromotionDTOs;

            //指定品牌   
            newPromotionDTOs.AddRange(promotionDTOs.Where(c => c.PromotionObject.Id == "1627" && c.Details.Any(xx => xx.CorpBrand!=null && inventoryDto.ProductInfo!=null && xx.CorpBrand.Id== inventoryDto.ProductInfo.Id)).ToList());
            return newPromotionDTOs;              
        }

        /// <summary>
        /// 商品类型促销过滤指定商品类
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="inventoryDto"></param>
        /// <returns></returns>
        private List<SalesPromotionDTO> PromotionObjFilterByClass(List<SalesPromotionDTO> promotionDTOs, InventoryDTO inventoryDto, bool hasPriority = false)
        {
            // A class match uses the same prefix rule as departments: the item's class InId must
            // equal the detail's Inid or descend from it.
            List<SalesPromotionDTO> matchDTOs = promotionDTOs.Where(c => c.PromotionObject.Id == "1626" && c.Details.Any(xx => inventoryDto.InventoryClass != null && xx.Inid!=null && this.IsMatchInid(inventoryDto.InventoryClass.InId, xx.Inid))).ToList();
            if (matchDTOs.Any())
            {
                // Without priority, every matching class level is returned together.
                if (hasPriority)
                    return this.GetLastDepthByClass(matchDTOs, inventoryDto);
                else
                    return matchDTOs;
            }
            return new List<SalesPromotionDTO>();
        }

        private List<SalesPromotionDTO> GetLastDepthByClass(List<SalesPromotionDTO> promotionDTOs, InventoryDTO inventoryDto)
        {
            // This walks from the item's class depth down to 1 using each detail's
            // InventoryClass.Depth, so the most specific class promotion wins. That is why
            // GetSelectPRFieldStr loads InventoryClass.Depth for details.
            int depth = inventoryDto.InventoryClass.Depth;
            List<SalesPromotionDTO> matchDTOs = null;          
            while (depth > 0)
            {
                matchDTOs = promotionDTOs.Where(c => c.Details.Any(xx => xx.Inid != null && xx.InventoryClass.Depth == depth && inventoryDto.InventoryClass != null && this.IsMatchInid(inventoryDto.InventoryClass.InId, xx.Inid))).ToList();
                if (matchDTOs.Any())
                {
                    return matchDTOs;
                }
                depth--;
            }            
            return new List<SalesPromotionDTO>();
        }

        /// <summary>
        /// 获取当前周几
        /// </summary>
        /// <returns></returns>
        public string GetWeekDay()
        {
            // The array is ordered like DayOfWeek, with Sunday at 0 and Saturday at 6, so the
            // numeric enum value indexes it directly. The names must match the promotion table's
            // weekday columns used in the where clauses.
            string[] weekStrArr = new string[7] { "issunday", "ismonday", "istuesday", "iswednesday", "isthursday", "isfriday", "issaturday" };
            return weekStrArr[Convert.ToInt16(DateTime.Now.DayOfWeek)];
        }

        /// <summary>
        /// 根据折扣条件过滤数据
        /// </summary>
        /// <param name="promotionDTOs"></param>
        /// <param name="detailDTO"></param>
        /// <returns></returns>
        public List<SalesPromotionDTO> PromotionDiscountFilter(List<SalesPromotionDTO> promotionDTOs, RetailDetailDTO detailDTO)
        {
            // A promotion is kept when its threshold is at most the line's discount rate, and both
            // default to 100. For example, with a threshold of 80, a line rate of 90 keeps the
            // promotion and 70 drops it. A promotion without a threshold is kept only when the
            // line rate is missing or at least 100.
            promotionDTOs = promotionDTOs.Where(c => SafeConvert.SafeDecimal(c.AboveDiscountEffect, 100) <= SafeConvert.SafeDecimal(detailDTO.DiscountRate, 100)).ToList();
            return promotionDTOs;
        }

        /// <summary>
        /// One qualifying line is enough to keep a promotion. For example, a rate of 90 with a
        /// member rate of 90 gives 81, which passes a threshold of 80 but fails one of 85.
        /// </summary>
        public List<SalesPromotionDTO> PromotionDiscountFilter(List<SalesPromotionDTO> promotionDTOs, IList<RetailDetailDTO> detailDTOs)
        {
            // This compares the product of the line discount rate and the member discount rate
            // against the threshold, defaulting each to 100. The product is divided by 100 so it
            // stays on the same percent scale as the threshold.
            promotionDTOs = promotionDTOs.Where(c => detailDTOs.Any(xx => SafeConvert.SafeDecimal(xx.DiscountRate, 100) * SafeConvert.SafeDecimal(xx.MemberDiscountRate, 100) / 100 >= SafeConvert.SafeDecimal(c.AboveDiscountEffect, 100))).ToList();
            return promotionDTOs;
        }



        /// <summary>
        /// 根据折扣条件过滤单据
        /// </summary>
        /// <param name="retailDetails"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> GetDiscountEffectFilter(List<RetailDetailDTO> retailDetails,SalesPromotionDTO salesPromotion)
        {
            // Lines marked IsPresent are always dropped. The others stay when their rate reaches
            // the threshold, and both values default to 100.
            return retailDetails.Where(c => !c.IsPresent && SafeConvert.SafeDecimal(c.DiscountRate, 100) >= SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect, 100)).ToList();
        }

        /// <summary>
        /// Callers in this class pass the threshold with a default of 0 rather than 100, so a
        /// promotion without a threshold keeps every non-gift line.
        /// </summary>
        public List<RetailDetailDTO> GetDiscountEffectFilter(IList<RetailDetailDTO> detailDTOs, decimal aboveDiscountEffect)
        {
            return detailDTOs.Where(c => !c.IsPresent && SafeConvert.SafeDecimal(c.DiscountRate, 100) >= aboveDiscountEffect).ToList();
        }


        /// <summary>
        /// 获取指定促销单已经销售数量
        /// </summary>
        /// <param name="idStore"></param>
        /// <param name="idinventory"></param>
        /// <param name="idsalesPromotionDTO"></param>
        /// <param name="isDay"></param>
        /// <returns></returns>
        public decimal GetUsedQuantity(string idStore, string idinventory, string idsalesPromotionDTO, bool isDay = false)
        {
            // This sums the SaleQuantity rows written by AddPromotionLimit for one store, item and
            // promotion, across all days. Ids are converted to int with 0 as the fallback.
            string sql = string.Format(@" select SUM(SaleQuantity)  from PR_SalesPromotion_LimitSale where idstore={0} and idinventory={1} and idSalesPromotionDTO={2}", SafeConvert.SafeInt(idStore, 0), SafeConvert.SafeInt(idinventory, 0), SafeConvert.SafeInt(idsalesPromotionDTO, 0));
            if (isDay)
            {
                // The daily variant adds a createdtime bound at the start of today, so only rows
                // written today are counted.
                sql = string.Format(@"  select SUM(SaleQuantity)  from PR_SalesPromotion_LimitSale where idstore={0} and idinventory={1} and idSalesPromotionDTO={2} and  createdtime>='{3}' ", SafeConvert.SafeInt(idStore, 0), SafeConvert.SafeInt(idinventory, 0), SafeConvert.SafeInt(idsalesPromotionDTO, 0), DateTime.Now.ToString("yyyy-MM-dd"));
            }
            object decimalResult = DBSessionFactory.getDBSession().findValue(sql);
            // When no rows match, SUM yields NULL, and 0 is the fallback passed for a result that
            // does not convert.
            return SafeConvert.SafeDecimal(decimalResult, 0);
        }

        /// <summary>
        /// 计算部分满赠赠送条件数量
        /// </summary>
        /// <param name="detailDTOs"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetPartQuantity(IList<RetailDetailDTO> detailDTOs, SalesPromotionDTO salesPromotion)
        {
            // The quantity is summed only over lines that pass GetPartObjFilter's threshold, type
            // and goods-scope checks.
            List<RetailDetailDTO> retailDetails = this.GetPartObjFilter(detailDTOs, salesPromotion);
            if (retailDetails != null)
            {
                return retailDetails.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            }
            return 0;
        }

        /// <summary>
        /// 计算部分满赠赠送条件的金额
        /// </summary>
        /// <param name="detailDTOs"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetPartAmount(IList<RetailDetailDTO> detailDTOs, SalesPromotionDTO salesPromotion)
        {
            // This mirrors GetPartQuantity but sums TaxAmount, with 0 for values that do not
            // convert.
            List<RetailDetailDTO> retailDetails = this.GetPartObjFilter(detailDTOs, salesPromotion);
            if (retailDetails != null)
            {
                return retailDetails.Sum(c => SafeConvert.SafeDecimal(c.TaxAmount, 0));
            }
            return 0;
        }

        /// <summary>
        /// 获取满赠满购满减商品对象满足条件的商品集合
        /// </summary>
        /// <param name="detailDTOs"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public List<RetailDetailDTO> GetPartObjFilter(IList<RetailDetailDTO> detailDTOs, SalesPromotionDTO salesPromotion)
        {
            // The lines go through three steps: the discount threshold, then a type-specific
            // exclusion, then the promotion's goods scope. If the promotion's object scope is none
            // of the three known ids, the result is empty.
            List<RetailDetailDTO> spDetails = new List<RetailDetailDTO>();
            List<RetailDetailDTO> filterDTOs = this.GetDiscountEffectFilter(detailDTOs, SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect,0));
            if (filterDTOs == null || filterDTOs.Count == 0)
                return spDetails;           
            // For type "1618", lines that already carry a "1616" row are dropped before the goods
            // scope is checked.
            if (salesPromotion.PromotionType.Id == "1618") //部分返利过滤
            {
                filterDTOs = this.SingleCashBackRetailFilter(filterDTOs);
                if (filterDTOs == null || filterDTOs.Count == 0)
                    return spDetails;
            }

            if (salesPromotion.PromotionObject.Id == "1625")//指定商品类型
            {
                // Item scope needs both the inventory id and the unit to match a promotion detail,
                // as in PromotionObjFilter.
                spDetails = filterDTOs.Where(c => salesPromotion.Details.Any(xx => SafeConvert.SafeInt(xx.Idinventory, 0) == SafeConvert.SafeInt(c.Idinventory, 0) && SafeConvert.SafeInt(xx.Idunit, 0) == SafeConvert.SafeInt(c.Idunit, 0))).ToList();
            }

            if (salesPromotion.PromotionObject.Id == "1626")//商品分类
            {
                // Class scope uses each line's inventory class InId with the prefix rule, so lines
                // in a subclass of a detail's class also qualify.
                spDetails = filterDTOs.Where(c => salesPromotion.Details.Any(xx => this.IsMatchInid(SafeConvert.SafeString(c.Inventory.InventoryClass.InId, ""), xx.Inid))).ToList();
            }

            if (salesPromotion.PromotionObject.Id == "1627")//商品品牌
            {
                // Brand scope skips lines whose inventory has no ProductInfo.
                spDetails = filterDTOs.Where(c => c.Inventory.ProductInfo!=null && salesPromotion.Details.Any(xx => xx.CorpBrand.Id == c.Inventory.ProductInfo.Id)).ToList();
            }
            return spDetails;
        }

        /// <summary>
        /// 获取同时支持多个促销类型商品对象满足条件的总金额(金额)
        /// </summary>
        /// <param name="detailDTOs"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetTotalAmount(List<RetailDetailDTO> detailDTOs, SalesPromotionDTO salesPromotion)
        {
            // Unlike GetPartAmount, no goods scope is applied here: every non-gift line that
            // passes the threshold counts toward the amount.
            var filterDTOs = this.GetDiscountEffectFilter(detailDTOs, SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect,0));
            if (filterDTOs != null && filterDTOs.Count > 0)
            {
                return filterDTOs.Sum(c => SafeConvert.SafeDecimal(c.TaxAmount, 0));
            }
            return 0;
        }

        /// <summary>
        /// 获取同时支持多个促销类型商品对象满足条件的总数量(数量)
        /// </summary>
        /// <param name="detailDTOs"></param>
        /// <param name="salesPromotion"></param>
        /// <returns></returns>
        public decimal GetTotalQuantity(List<RetailDetailDTO> detailDTOs, SalesPromotionDTO salesPromotion)
        {
            // This is the quantity counterpart of GetTotalAmount, using the same threshold filter
            // and no goods scope.
            var filterDTOs = this.GetDiscountEffectFilter(detailDTOs, SafeConvert.SafeDecimal(salesPromotion.AboveDiscountEffect,0));
            if (filterDTOs != null && filterDTOs.Count > 0)
            {
                return filterDTOs.Sum(c => SafeConvert.SafeDecimal(c.Quantity, 0));
            }
            return 0;
        }


        /// <summary>
        /// 获取商品类数据权限
        /// </summary>
        /// <param name="idInventoryStr"></param>
        /// <returns></returns>
        public List<string> GetInventoryAuthData(string idInventoryStr)
        {
            // Blank input returns an empty list without a query being sent.
            List<string> newIds = new List<string>();
            if (string.IsNullOrWhiteSpace(idInventoryStr))
                return newIds;
            // The ids are normalized through ToIdList, disabled items are excluded, and the
            // inventory data-permission clause from SCMAuth is appended. The result holds only the
            // ids that pass all three checks.
            string sql = string.Format(@" select  id from AA_Inventory  as InventoryDTO  Where InventoryDTO.Disabled=0 and  InventoryDTO.id in ({0}) and {1} ", ToIdList(idInventoryStr), SCMAuth.GetInventoryAuth());

            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {               
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Ids are returned as strings in the order the database returns the rows.
                    newIds.Add(SafeConvert.SafeString(dt.Rows[i]["id"], ""));
                }              
            }
            return newIds;
        }


        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <returns></returns>
        public List<FreeItem> GetAllFreeItems()
        {
            // Only custom-use enum rows whose names start with "enumfreeitem" are read.
            string sql = @"select NAME,Title from eap_Enum where Name like 'enumfreeitem%' and Customuse = 1";
            DBSession session = DBSessionFactory.getDBSession();           
            List<FreeItem> freeItems = new List<FreeItem>();
            DataTable dt = session.findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                FreeItem model = null;
                for (int index = 0; index < dt.Rows.Count; index++)
                {
                    // The name is rewritten to match the lookup in GetFreeItems. For example,
                    // "enumfreeitem3" becomes "freeitem3", then "Freeitem3", then "FreeItem3".
                    // Every lowercase f and i in the remaining name is uppercased.
                    model = new FreeItem()
                    {
                        Name = SafeConvert.SafeString(dt.Rows[index]["NAME"], "").Replace("enum", "").Replace("f", "F").Replace("i", "I"),
                        Title = SafeConvert.SafeString(dt.Rows[index]["Title"], "")
                    };
                    freeItems.Add(model);
                }
            }
            return freeItems;
        }
        /// <summary>
        /// 获取商品自定义项集合
        /// </summary>
        /// <param name="idInventoryStr"></param>
        /// <returns></returns>
        public List<FreeItem> GetFreeItems(string idInventoryStr, List<FreeItem> freeItems)
        {
            List<FreeItem> items = new List<FreeItem>();          
            // MAX aggregates across all listed items, so a flag set on any one of them switches
            // the matching entry on for the whole set.
            string sql = string.Format(@"SELECT  MAX(Userfreeitem0) freeitem0, MAX(Userfreeitem1) freeitem1,MAX(Userfreeitem2) freeitem2,MAX(Userfreeitem3) freeitem3, MAX(Userfreeitem4) 
              freeitem4,MAX(Userfreeitem5) freeitem5,MAX(Userfreeitem6) freeitem6, MAX(Userfreeitem7) freeitem7,MAX(Userfreeitem8) freeitem8,MAX(Userfreeitem9)freeitem9, MAX(isbatch) isbatch,MAX(isQualityPeriod) isQualityPeriod, MAX(IsSerialNumber) IsSerialNumber  FROM AA_Inventory WHERE id IN({0})", ToIdList(idInventoryStr));
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            FreeItem model = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Custom item entries are taken from the list supplied by the caller, normally the
                // output of GetAllFreeItems.
                if (freeItems.Any())
                {
                    // Columns freeitem0 to freeitem9 are checked in order. Each positive flag adds
                    // the supplied entry whose Name is "FreeItem" followed by the same digit.
                    for (int i = 0; i < 10; i++)
                    {
                        //支持自定义项                           
                        if (SafeConvert.SafeInt(dt.Rows[0]["freeitem" + i.ToString()], 0) > 0)
                        {
                            model = freeItems.FirstOrDefault(c => c.Name == "FreeItem" + i.ToString());
                            items.Add(model);
                        }
                    }
                }
                // Batch, quality period and serial number entries are built here rather than read
                // from the enum table. A set quality-period flag adds two entries, for production
                // date and expiry date.
                if (SafeConvert.SafeInt(dt.Rows[0]["isbatch"], 0) > 0)
                {
                    model = new FreeItem() { Name = "Batch", Title = "批次" };
                    items.Add(model);
                }
                if (SafeConvert.SafeInt(dt.Rows[0]["isQualityPeriod"], 0) > 0)
                {
                    model = new FreeItem() { Name = "ProductionDate", Title = "生产日期" };
                    items.Add(model);

                    model = new FreeItem() { Name = "ExpiryDate", Title = "失效日期" };
                    items.Add(model);
                }   
                if (SafeConvert.SafeInt(dt.Rows[0]["IsSerialNumber"], 0) > 0)
                {
                    model = new FreeItem() { Name = "SerialNumber", Title = "序列号" };
                    items.Add(model);
                }                    
            }
            return items;
        }


        /// <summary>
        /// 清空促销计算返回-主表促销相关明细数据
        /// </summary>
        /// <returns></returns>
        public void ClearPromotionData(RetailPromotionReturnDTO returnDTO)
        {            
            // Each main detail's nested gift rows, inventory and dynamic properties are replaced
            // with fresh empty objects, so the returned DTO no longer carries that data. Null
            // collections are skipped.
            if (returnDTO.Details != null)
            {
                foreach (SalesPromotionDetailDTO item in returnDTO.Details)
                {
                    item.MultDetails = new List<SalesPromotionMultDetailDTO>();
                    item.Inventory = new InventoryDTO();
                    item.DynamicPropertyKeys = new ArrayList();
                    item.DynamicPropertyValues = new ArrayList();
                }
            }
            if (returnDTO.SubsDetails != null)
            {
                // Substitute details are cleared the same way, except that they have no
                // MultDetails to reset.
                foreach (SalesPromotionSubsDetailDTO item in returnDTO.SubsDetails)
                {

                    item.Inventory = new InventoryDTO();
                    item.DynamicPropertyKeys = new ArrayList();
                    item.DynamicPropertyValues = new ArrayList();
                }
            }
        }


        public   decimal GetLimitedGiftQuantity(decimal? limitedGiftQuantity, decimal? dayLimitedGiftQuantity,string idInventory,string promotionId,string idStore)
        {
            decimal quantity1 = 0, quantity = 0;
            // When both limits are set, the smaller of the total and daily remaining quantities
            // is returned. For example, a total limit of 10 with 4 used and a
            // daily limit of 3 with 1 used today returns 2. With no limit set, the result is 0.
            if (SafeConvert.SafeDecimal(limitedGiftQuantity, 0) > 0)
            {
                // This counts the total used across all days, from the rows written by
                // AddPromotionLimit.
                quantity = this.GetUsedQuantity(idStore, idInventory, promotionId);
                quantity1 = SafeConvert.SafeDecimal(limitedGiftQuantity, 0) - quantity;
            }

            if (SafeConvert.SafeDecimal(dayLimitedGiftQuantity, 0) > 0)
            {
                // The same variable is reused for today's usage only. The result can drop below
                // zero when the recorded use exceeds a limit; for example, a limit of 5 with 7
                // used gives -2.
                quantity = this.GetUsedQuantity(idStore, idInventory, promotionId, true);
                if (SafeConvert.SafeDecimal(limitedGiftQuantity, 0) > 0)
                    quantity1 = Math.Min(quantity1, SafeConvert.SafeDecimal(dayLimitedGiftQuantity, 0) - quantity);
                else
                    quantity1 = SafeConvert.SafeDecimal(dayLimitedGiftQuantity, 0) - quantity;
            }
            return quantity1;
        }


        /// <summary>
        /// 获取满足活动条件的零售单详情集合
        /// </summary>
        /// <param name="retailDetails"></param>
        /// <param name="promotionType">活动类型</param>
        /// <returns></returns>
        public List<RetailDetailDTO> GetRetailDetailsFilter(List<RetailDetailDTO> retailDetails,string promotionType)
        {
            // Type "1618" and "1622" drop lines carrying any of "1616", "1620", "1618" or "1622".
            // Type "1621" drops lines carrying "1620", "1622" or "1617". Type "1617" and any other
            // type return the input list instance itself, not a copy.
            List<RetailDetailDTO> newRetailDetails = new List<RetailDetailDTO>();
            switch (promotionType)
            {                
                case "1618"://部分返利
                case "1622":
                    newRetailDetails = this.SingleCashBackRetailFilter(retailDetails);
                    newRetailDetails = this.SingleFullGiftRetailFilter(newRetailDetails);
                    newRetailDetails = this.PartCashBackRetailFilter(newRetailDetails);
                    newRetailDetails = this.PartFullGiftRetailFilter(newRetailDetails);
                    break;
                case "1617"://整单返利
                    newRetailDetails = retailDetails;
                    break;
                case "1621"://满额返利
                    newRetailDetails = this.SingleFullGiftRetailFilter(retailDetails);
                    newRetailDetails = this.PartFullGiftRetailFilter(newRetailDetails);
                    newRetailDetails = this.WholeCashBackRetailFilter(newRetailDetails);
                    break;
                default:
                    newRetailDetails = retailDetails;
                    break;
            }
            return newRetailDetails;
        }

        private string GetSelectPRFieldStr()
        {
            // These main-table fields are passed to FindList by the three promotion loaders. A
            // field left out here is not filled on the loaded DTOs.
            string prFieldStr = "PromotionStore,PromotionCustomer,TrussCondition,IsMultipleGift,IsUseIntegralAndCash,IsUseStorage,AboveDiscountEffect,IsMeetCondition,PromotionProperty,IsCarriedForwardOut,IsCarriedForwardIn,IsModifiedCode,CreatedTime,idmarketingOrgan,Week,IsMemberIntegral,IsOriginalPrice,QuantityMeet,AmountMeet,GiftItem,UseQuantity,EffectDate,PromotionDetails,Memo,VoucherDate,MadeDate,Maker,Auditor,AuditedDate,MakerId,AuditorId,ID,Code,Name,PromotionType,BeginDate,EndDate,BeginTime,EndTime,IsMonday,IsTuesday,IsWednesday,IsThursday,IsFriday,IsSaturday,IsSunday,MemberType,PromotionObject,DiscountWay,CashBackWay,OverallDiscountRate,MeetCondition,IsMemberDiscount,BasePrice,PromotionTitle,IsPRBatch";

            string[] detailsFields = new string[] {   "InventoryBarCode", "PieceMeet",  "LimitedSaleQuantity",
               "DayLimitedSaleQuantity", "TrussQuantity","PromotionDesc","idunit" ,"Code", "Name",
                "CorpBrand", "RetailPrice", "MemberPrice", "DiscountRate", "DiscountAmount", "DiscountPrice", "RestrictionQuantity","QuantityMeet","AmountMeet","GiftItem", "Inid", "CreatedTime", "ID", "idsalesPromotionDTO", "idinventoryClass",
                "idinventory","InvSCost","LatestCost","AvagCost","Batch","DueDate", "DueDays",  "DueDaysRate", "Inventory.Name","Inventory.ID","Inventory.Code", "Inventory.IsBatch", "Inventory.ProductInfo", "Inventory.IsQualityPeriod", "InventoryClass.Name", "InventoryClass.Code",
                "InventoryClass.InId", "InventoryClass.ID", "InventoryClass.Depth","Unit.ID","Unit.Name","Unit.Code"
                                            };

            string detailsFieldStr = "";
            // Each detail field gets the prefix "Details." and the results are joined with commas,
            // giving "Details.InventoryBarCode,Details.PieceMeet,…".
            foreach (string item in detailsFields)
            {
                if (string.IsNullOrWhiteSpace(detailsFieldStr))
                {
                    detailsFieldStr = "Details." + item;
                }
                else
                {
                    detailsFieldStr = detailsFieldStr + ",Details." + item;
                }
            }

            // The store fields include Department and District InId and Depth, which the
            // department and district filters read. Dropping any of them would break those
            // filters.
            string storesFieldStr = "Stores.Code,Stores.Name,Stores.ID,Stores.idstore,Stores.StoreType,Stores.idDepartment,Stores.idDistrict,Stores.idSalesPromotionDTO,Stores.Department.InId,Stores.Department.Depth,Stores.District.InId,Stores.District.Depth";



            string[] subsDetailsFields = new string[] {   "InventoryBarCode", "PieceMeet",  "LimitedGiftQuantity",
               "DayLimitedGiftQuantity",   "PromotionDesc", "Code", "Name",
                "RetailPrice", "AdditionalPrice",  "QuantityMeet","AmountMeet","DiscountRate", "DiscountAmount",  "CreatedTime", "idinventory",
                "idunit","ID", "idsalesPromotionDTO", "Batch","DueDate", "DueDays",  "DueDaysRate", "Inventory.Name","Inventory.ID","Inventory.Code", "Inventory.IsBatch", "Inventory.ProductInfo", "Inventory.IsQualityPeriod","Unit.ID","Unit.Name","Unit.Code"
                                            };

            string subsDetailsFieldStr = "";
            // Substitute detail fields are prefixed with "SubsDetails." in the same way.
            foreach (string item in subsDetailsFields)
            {
                if (string.IsNullOrWhiteSpace(subsDetailsFieldStr))
                {
                    subsDetailsFieldStr = "SubsDetails." + item;
                }
                else
                {
                    subsDetailsFieldStr = subsDetailsFieldStr + ",SubsDetails." + item;
                }
            }

            // The final list joins the main fields, then Details, SubsDetails and Stores,
            // separated by commas.
            return prFieldStr + "," + detailsFieldStr + "," + subsDetailsFieldStr + "," + storesFieldStr;
        }

        private static string ToIdList(string idStr)
        {
            // The input is split on commas, spaces and single quotes are trimmed, empty entries
            // are dropped, and each entry becomes an int, with 0 as the fallback. For example,
            // "'12', 7,,x" becomes "12,7,0".
            return string.Join(",", (idStr ?? "").Split(',')
                .Select(id => id.Trim().Trim('\''))
                .Where(id => id.Length > 0)
                .Select(id => SafeConvert.SafeInt(id, 0)));
        }

        public bool IsMatchInid(string inid, object matchInid)
        {
            // A match means equal, or a descendant joined by "_". For example, "3_7_12" matches
            // "3_7" and "3_7" matches itself, but "3_71" does not match "3_7". A null matchInid
            // becomes "", which matches only an empty inid or one starting with "_".
            return inid == SafeConvert.SafeString(matchInid, "") || inid.StartsWith(SafeConvert.SafeString(matchInid, "") + "_");
        }

        public bool IsCanPushCache(List<SalesPromotionDTO> matchDTOs)
        {
            if (matchDTOs == null) {
                return false;
            }
            // A list of 10 or more promotions is refused for caching.
            if (matchDTOs.Count >= LIMIT_PROMOTION_QTY) {
                 LogContext.PromotionLog.Warn("IsCanPushCache limit_promotion_qty:" + matchDTOs.Count.ToString());
                return false;
            }
            // Detail rows are summed across all promotions, with a null collection counting as
            // zero. For example, 9 promotions with 12 details each make 108, which reaches the
            // limit of 100, so the list is not cached.
            int detailQtysum = matchDTOs.Sum(item => item.Details == null ? 0 : item.Details.Count);
            if (detailQtysum >= LIMIT_DETAIL_QTY) {
                 LogContext.PromotionLog.Warn("IsCanPushCache  Details  limit_detail_qty:" + detailQtysum.ToString());
                return false;
            }
            // Substitute detail rows have their own separate limit of 100.
            int subDetailsQtySum = matchDTOs.Sum(item => item.SubsDetails == null ? 0 : item.SubsDetails.Count);
            if (subDetailsQtySum >= LIMIT_DETAIL_QTY) {
                 LogContext.PromotionLog.Warn("IsCanPushCache  SubsDetails  limit_detail_qty:" + subDetailsQtySum.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// The cache service is fetched once for each instance and used by both cached loaders.
        /// </summary>
        private readonly ICacheService iCacheService = ServiceFactory.getService<ICacheService>();
        /// <summary>
        /// Several methods share this stopwatch and restart it before each timed step, so each
        /// performance log covers only that step.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// This is the promotion count at or above which a loaded list is not cached.
        /// </summary>
        private readonly int LIMIT_PROMOTION_QTY = 10;

        /// <summary>
        /// This is the limit on detail rows, and separately on substitute rows, at or above which a
        /// loaded list is not cached.
        /// </summary>
        private readonly int LIMIT_DETAIL_QTY = 100;
    }
}
