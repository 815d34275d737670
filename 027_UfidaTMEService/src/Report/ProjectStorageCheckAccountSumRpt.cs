/*
 * Builds a times-card summary over ME_MemberProjectStorage_TimesCardDetail rows, giving per group
 * a prior balance, storage, returns, consumption and a closing balance. GetReportSql renders the
 * base select and where three times through BuildeSqlSelect and BuildeSqlWhere: Middle for
 * in-period movements, Open for the balance before the begin date, and End for the balance up to
 * the end date. Each variant zeroes the columns it does not own. The three are joined with UNION
 * ALL and summed again by an outer query, so each group gets one row. LimitMemberRange can narrow
 * the rows to members that have consumption records, and GetQueryStatusWhereSql rewrites
 * querystatus conditions into expiration-date checks. ExecuteAssociate builds drill-down SQL using
 * the same where rewriting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.ME.Service.Report
{
    class ProjectStorageCheckAccountSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// These values are compared with TimesCardDetail.VoucherType; they are cast to int and
        /// formatted straight into the generated CASE and EXISTS expressions.
        /// </summary>
        public enum ProjectStorageVoucherType
        {
            /// <summary>
            /// 计次
            /// </summary>
            PeriodTimes = 56748,
            /// <summary>
            /// 储值
            /// </summary>
            StorageTimes = 56749,
            /// <summary>
            /// 消耗
            /// </summary>
            CostTimes = 56750
        }


        /// <summary>
        /// The three branches come from the same SelectSql with only aggregate expressions swapped,
        /// so their column lists line up for UNION ALL. For example, a group with storage 100,
        /// prior balance 50 and closing balance 150 yields three rows: (100,…,0,0), (0,…,50,0) and
        /// (0,…,0,150). The outer SUM folds these into (100,…,50,150).
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            string selectSql = sqlResult.SelectSql;
            string groupSql = sqlResult.GroupBySql;

            Dictionary<MarketingOrganSearchFields, string> marketingOrganDict = new Dictionary<MarketingOrganSearchFields, string>
            {
                {MarketingOrganSearchFields.ID, "MarketingOrgan.ID"},
                {MarketingOrganSearchFields.ContainChild,"ContainChild"},
                {MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
            };

            SearchPlanItemCollection searchPlanItems = sqlContext.SearchPlanInfo.SearchPlanItems;
            // Only a BeginValue of exactly "1" turns the member limit off; a missing item or any
            // other value keeps it.
            bool IsAllMember = false;
            //是否所有会员，否则只计算发生过储值或消耗的会员
            if (searchPlanItems["IsAllMember"] != null && searchPlanItems["IsAllMember"].BeginValue == "1")
            {
                IsAllMember = true;
            }

            // Each branch starts with " select " and receives identical join text, so only its
            // select expressions and where conditions differ.
            StringBuilder MiddlesqlBuil = new StringBuilder(" select ");
            StringBuilder OpensqlBuil = new StringBuilder(" select ");
            StringBuilder EndsqlBuil = new StringBuilder(" select ");

            //中间部分 储值/消耗/上期余额
            MiddlesqlBuil.Append(BuildeSqlSelect(sqlResult.SelectSql, "Middle", sqlResult));
            //开头部分 上期余额
            OpensqlBuil.Append(BuildeSqlSelect(sqlResult.SelectSql, "Open", sqlResult));
            //末尾部分 本期余额
            EndsqlBuil.Append(BuildeSqlSelect(sqlResult.SelectSql, "End", sqlResult));

            //拼接From Sql
            string join = sqlResult.JoinSql;

            MiddlesqlBuil.Append(join);
            OpensqlBuil.Append(join);
            EndsqlBuil.Append(join);

            //拼接Where Sql
            MiddlesqlBuil.Append(BuildeSqlWhere(sqlResult, marketingOrganDict, IsAllMember, "Middle"));
            // Each branch gets its own date window and member limit, plus the same organization
            // and data-authority filters.
            OpensqlBuil.Append(BuildeSqlWhere(sqlResult, marketingOrganDict, IsAllMember, "Open"));
            EndsqlBuil.Append(BuildeSqlWhere(sqlResult, marketingOrganDict, IsAllMember, "End"));

            //分组信息
            MiddlesqlBuil.Append(" group by " + sqlResult.GroupBySql + " ");
            // All three branches group by the same columns, so each contributes at most one row
            // per group to the outer roll-up.
            OpensqlBuil.Append(" group by " + sqlResult.GroupBySql + " ");
            EndsqlBuil.Append(" group by " + sqlResult.GroupBySql + " ");

            //排序信息
            string orderSql = BuildeSqlOrder(sqlResult).ToLower().Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev");

            //处理掉.的影响
            selectSql = selectSql.ToLower()
                .Replace("sum( projectstorageamount ) as projectstorageamount", "sum( ISNULL(projectstorageamount,0) ) as projectstorageamount")
                .Replace("sum( projectstoragecount ) as projectstoragecount", "sum( ISNULL(projectstoragecount,0) ) as projectstoragecount")
                .Replace("sum( projectstoragereturnamount ) as projectstoragereturnamount", "sum( ISNULL(projectstoragereturnamount,0) ) as projectstoragereturnamount")
                .Replace("sum( projectstoragereturncount ) as projectstoragereturncount", "sum( ISNULL(projectstoragereturncount,0) ) as projectstoragereturncount")
                .Replace("sum( projectstoragecostamout ) as projectstoragecostamout", "sum( ISNULL(projectstoragecostamout,0) ) as projectstoragecostamout")
                .Replace("sum( projectstoragecostcount ) as projectstoragecostcount", "sum( ISNULL(projectstoragecostcount,0) ) as projectstoragecostcount")
                .Replace("sum( periodamount ) as periodamount", "sum( ISNULL(periodamount,0) ) as periodamount")
                .Replace("sum( periodcount ) as periodcount", "sum( ISNULL(periodcount,0) ) as periodcount")
                .Replace("sum( endamout ) as endamout", "sum( ISNULL(endamout,0) ) as endamout")
                .Replace("sum( endcount ) as endcount", "sum( ISNULL(endcount,0) ) as endcount")
                .Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev");
            // The outer query reads from the derived table T, so the outer select, group and order
            // text are lowercased, and "marketingorgan." prefixes and the level column name are
            // rewritten. The outer sums wrap each column in ISNULL, so a group whose branch values
            // are all NULL shows 0 instead of NULL.
            groupSql = groupSql.ToLower().Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev");

            string noMaxMinMaxMinSql = MiddlesqlBuil.ToString();
            // UNION ALL keeps duplicate rows; with UNION, two branches that returned identical
            // values for a group would collapse into one, and the outer sum would lose one of
            // them.
            noMaxMinMaxMinSql = MiddlesqlBuil.ToString() + " UNION ALL " + OpensqlBuil.ToString() + " UNION ALL " + EndsqlBuil.ToString() + " ";
            //得到统计Sql。
            string allSelectSql = "SELECT " + selectSql.Replace(".", "_") + " FROM (" + noMaxMinMaxMinSql + ") AS T " + (groupSql != String.Empty
                    ? " Group BY " + groupSql.Replace(".", "_") : String.Empty) + " " + orderSql.Replace(".", "_");
            // The querystatus rewrite runs on the fully assembled text, so Regex.Replace updates
            // every branch at once. The branch where text is already lowercase, which the
            // case-sensitive pattern requires.
            allSelectSql = GetQueryStatusWhereSql(allSelectSql, sqlContext);

            // The buffered copy is saved before the N' restoration on the next line, so it keeps
            // the lowercase form.
            sqlResult.SqlBufferDict.Add("BAP_ReportSqlTemplateForFilter", allSelectSql.ToString());
            // Lowercasing turned every N' Unicode literal prefix into n'; this turns each n' in
            // the returned text back into N'.
            allSelectSql = allSelectSql.Replace("n'", "N'");
            return allSelectSql;
        }

        /// <summary>
        /// Each Replace matches only the exact lowercase form "sum( x ) as x"; a pattern that does
        /// not occur leaves the text unchanged. In Middle, StorageTimes rows are split by sign:
        /// Amount 200 with Times 10 counts as storage 200/10, while Amount -50 counts as return
        /// -50. CostTimes rows feed consumption through UsedAmount and UsedTimes, and the balance
        /// columns are 0.
        /// </summary>
        private string BuildeSqlSelect(string selectSql, string dataType,
            ReportSqlResult sqlResult)
        {
            SearchPlanItemCollection searchPlanItems = sqlContext.SearchPlanInfo.SearchPlanItems;
            selectSql = new StringBuilder(selectSql).ToString();
            switch (dataType)
            {
                case "Middle":
                    selectSql = selectSql.ToLower()
                        .Replace("sum( projectstorageamount ) as projectstorageamount", string.Format("sum(case when TimesCardDetail.VoucherType={0} then case when ISNULL(TimesCardDetail.Amount,0)>0 then TimesCardDetail.Amount else 0 end else 0 end ) as projectstorageamount", (int)ProjectStorageVoucherType.StorageTimes))
                        .Replace("sum( projectstoragecount ) as projectstoragecount", string.Format("sum(case when TimesCardDetail.VoucherType={0} then case when ISNULL(TimesCardDetail.Times,0)>0 then TimesCardDetail.Times else 0 end else 0 end) as projectstoragecount", (int)ProjectStorageVoucherType.StorageTimes))
                        .Replace("sum( projectstoragereturnamount ) as projectstoragereturnamount", string.Format("sum(case when TimesCardDetail.VoucherType={0} then case when ISNULL(TimesCardDetail.Amount,0)<0 then TimesCardDetail.Amount else 0 end else 0 end) as projectstoragereturnamount", (int)ProjectStorageVoucherType.StorageTimes))
                        .Replace("sum( projectstoragereturncount ) as projectstoragereturncount", string.Format("sum(case when TimesCardDetail.VoucherType={0} then case when ISNULL(TimesCardDetail.Times,0)<0 then TimesCardDetail.Times else 0 end else 0 end) as projectstoragereturncount", (int)ProjectStorageVoucherType.StorageTimes))
                        .Replace("sum( projectstoragecostamout ) as projectstoragecostamout", string.Format("sum(case when TimesCardDetail.VoucherType={0} then TimesCardDetail.UsedAmount else 0 end) as projectstoragecostamout", (int)ProjectStorageVoucherType.CostTimes))
                        .Replace("sum( projectstoragecostcount ) as projectstoragecostcount", string.Format("sum(case when TimesCardDetail.VoucherType={0} then TimesCardDetail.UsedTimes else 0 end) as projectstoragecostcount", (int)ProjectStorageVoucherType.CostTimes))
                        .Replace("sum( periodamount ) as periodamount", "0 as periodamount")
                        .Replace("sum( periodcount ) as periodcount", "0 as periodcount")
                        .Replace("sum( endamout ) as endamout", "0  as endamout")
                        .Replace("sum( endcount ) as endcount", "0 as endcount");
                    break;
                case "Open":
                    selectSql = selectSql.ToLower()
                    .Replace("sum( projectstorageamount ) as projectstorageamount", "0 as projectstorageamount")
                    .Replace("sum( projectstoragecount ) as projectstoragecount", "0 as projectstoragecount")
                    .Replace("sum( projectstoragereturnamount ) as projectstoragereturnamount", "0 as projectstoragereturnamount")
                    .Replace("sum( projectstoragereturncount ) as projectstoragereturncount", "0 as projectstoragereturncount")
                    .Replace("sum( projectstoragecostamout ) as projectstoragecostamout", "0 as projectstoragecostamout")
                    .Replace("sum( projectstoragecostcount ) as projectstoragecostcount", "0 as projectstoragecostcount")
                    .Replace("sum( endamout ) as endamout", "0  as endamout")
                    .Replace("sum( endcount ) as endcount", "0 as endcount");

                    // With no begin date there is no earlier period to net, so the prior balance
                    // is the plain sum of PeriodTimes rows. With a begin date, every row before
                    // that date contributes Amount minus UsedAmount; for example, 300 − 120 = 180.
                    if (searchPlanItems["TimesCardDetail.VoucherDate"] == null
                        || (searchPlanItems["TimesCardDetail.VoucherDate"] != null
                        && searchPlanItems["TimesCardDetail.VoucherDate"].BeginValue == String.Empty))
                    {
                        selectSql = selectSql.ToLower()
                        .Replace("sum( periodamount ) as periodamount", string.Format("SUM(case when TimesCardDetail.VoucherType={0} then TimesCardDetail.Amount else 0 end) as periodamount", (int)ProjectStorageVoucherType.PeriodTimes))
                        .Replace("sum( periodcount ) as periodcount", string.Format("SUM(case when TimesCardDetail.VoucherType={0} then TimesCardDetail.Times else 0 end) as periodcount", (int)ProjectStorageVoucherType.PeriodTimes));
                    }
                    else
                    {
                        selectSql = selectSql.ToLower()
                        .Replace("sum( periodamount ) as periodamount", "SUM(ISNULL(TimesCardDetail.Amount,0)-ISNULL(UsedAmount,0)) as periodamount")
                        .Replace("sum( periodcount ) as periodcount", "SUM(ISNULL(TimesCardDetail.Times,0)-ISNULL(UsedTimes,0)) as periodcount");
                    }
                    break;
                case "End":
                    // End owns only the closing balance: Amount minus UsedAmount (and Times minus
                    // UsedTimes) over every row the End where clause keeps, with NULLs counted as
                    // 0.
                    selectSql = selectSql.ToLower()
                    .Replace("sum( projectstorageamount ) as projectstorageamount", "0 as projectstorageamount")
                    .Replace("sum( projectstoragecount ) as projectstoragecount", "0 as projectstoragecount")
                    .Replace("sum( projectstoragereturnamount ) as projectstoragereturnamount", "0 as projectstoragereturnamount")
                    .Replace("sum( projectstoragereturncount ) as projectstoragereturncount", "0 as projectstoragereturncount")
                    .Replace("sum( projectstoragecostamout ) as projectstoragecostamout", "0 as projectstoragecostamout")
                    .Replace("sum( projectstoragecostcount ) as projectstoragecostcount", "0 as projectstoragecostcount")
                    .Replace("sum( periodamount ) as periodamount", "0 as periodamount")
                    .Replace("sum( periodcount ) as periodcount", "0 as periodcount")
                    .Replace("sum( endamout ) as endamout", "SUM(ISNULL(TimesCardDetail.Amount,0)-ISNULL(UsedAmount,0))  as endamout")
                    .Replace("sum( endcount ) as endcount", "SUM(ISNULL(TimesCardDetail.Times,0)-ISNULL(UsedTimes,0)) as endcount");
                    break;
                default:
                    break;
            }
            return selectSql;
        }

        /// <summary>
        /// Reads the begin and end values from the VoucherDate search item, ignoring empty strings,
        /// and lowercases the base where text. Open and End replace the base date predicates with
        /// 1=1, then add their own bound; these replacements only take effect when the base text
        /// uses exactly that lowercase form. For example, with begin date B,
        /// "timescarddetail.voucherdate&gt;=convert(datetime,'B 00:00:00',120)" becomes "1=1".
        /// </summary>
        private string BuildeSqlWhere(ReportSqlResult sqlResult, Dictionary<MarketingOrganSearchFields, string> dictionary,
            bool IsAllMember, string dataType)
        {
            SearchPlanItemCollection searchPlanItems = sqlContext.SearchPlanInfo.SearchPlanItems;
            string BeginDate = string.Empty;
            string EndDate = string.Empty;
            if (searchPlanItems["TimesCardDetail.VoucherDate"] != null)
            {
                if (searchPlanItems["TimesCardDetail.VoucherDate"].BeginValue != String.Empty)
                {
                    BeginDate = searchPlanItems["TimesCardDetail.VoucherDate"].BeginValue;
                }
                if (searchPlanItems["TimesCardDetail.VoucherDate"].EndValue != String.Empty)
                {
                    EndDate = searchPlanItems["TimesCardDetail.VoucherDate"].EndValue;
                }
            }

            StringBuilder sql = new StringBuilder();
            string WhereSql = sqlResult.WhereSql.ToLower();
            switch (dataType)
            {
                case "Middle":
                    WhereSql = LimitMemberRange(IsAllMember, BeginDate, EndDate, WhereSql);
                    break;
                case "Open":
                    if (!string.IsNullOrEmpty(BeginDate))
                    {
                        WhereSql = WhereSql.Replace("timescarddetail.voucherdate>=convert(datetime,'" + BeginDate + " 00:00:00',120)", "1=1");
                    }
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        WhereSql = WhereSql.Replace("timescarddetail.voucherdate<=convert(datetime,'" + EndDate + " 23:59:59',120)", "1=1");
                    }
                    //时间小于开头时间||时间为Null
                    if (!string.IsNullOrEmpty(BeginDate))
                    {
                        // Open keeps rows dated before the start of the begin day, or rows with no
                        // date. Without a begin date no bound is added and every row counts.
                        WhereSql = " " + WhereSql + " AND ( TimesCardDetail.VoucherDate < convert(datetime, '" + EscapeSqlLiteral(BeginDate) + " 00:00:00', 120) OR TimesCardDetail.VoucherDate IS NULL) ";
                    }
                    WhereSql = LimitMemberRange(IsAllMember, BeginDate, EndDate, WhereSql);
                    break;
                case "End":
                    if (!string.IsNullOrEmpty(BeginDate))
                    {
                        WhereSql = WhereSql.Replace("timescarddetail.voucherdate>=convert(datetime,'" + BeginDate + " 00:00:00',120)", "1=1");
                    }
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        WhereSql = WhereSql.Replace("timescarddetail.voucherdate<=convert(datetime,'" + EndDate + " 23:59:59',120)", "1=1");
                    }
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        // End keeps rows up to 23:59:59 on the end day, or undated rows; without
                        // an end date no bound is added.
                        WhereSql = " " + WhereSql + "  AND ( TimesCardDetail.VoucherDate <= convert(datetime, '" + EscapeSqlLiteral(EndDate) + " 23:59:59', 120) OR TimesCardDetail.VoucherDate IS NULL) ";
                    }
                    WhereSql = LimitMemberRange(IsAllMember, BeginDate, EndDate, WhereSql);
                    break;
                default:
                    break;
            }

            sql.Append(WhereSql);
            // Organization filtering here uses TimesCardDetail.idmarketingorgan and applies to all
            // three branches alike.
            sql.Append(ReportSqlBuilder.GetSearchWhereSQL(dictionary, sqlContext.SearchPlanInfo, "TimesCardDetail.idmarketingorgan"));
            sql.Append(sqlResult.DataAuthSql);
            return sql.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// When IsAllMember is false, appends an EXISTS that requires the row's member to have at
        /// least one CostTimes row, limited to the begin/end window when those are set. When
        /// IsAllMember is true, the text is returned unchanged. Given an empty string, it returns
        /// just the " AND EXISTS …" fragment, which ExecuteAssociate appends after its where text.
        /// </summary>
        private string LimitMemberRange(bool IsAllMember, string BeginDate, string EndDate, string sqlWhere)
        {
            if (!IsAllMember)
            {
                StringBuilder rangeSql = new StringBuilder();
                if (!string.IsNullOrEmpty(BeginDate))
                {
                    rangeSql.Append(" AND TimesCardDetailCost.voucherdate>=convert(datetime,'" + EscapeSqlLiteral(BeginDate) + " 00:00:00',120) ");
                }
                if (!string.IsNullOrEmpty(EndDate))
                {
                    rangeSql.Append(" AND TimesCardDetailCost.voucherdate <=convert(datetime,'" + EscapeSqlLiteral(EndDate) + " 23:59:59',120) ");
                }
                sqlWhere = string.Format(" {0}  AND EXISTS (SELECT TimesCardDetailCost.idMember FROM ME_MemberProjectStorage_TimesCardDetail AS TimesCardDetailCost WHERE TimesCardDetailCost.VoucherType={1} AND TimesCardDetailCost.idMember=timescarddetail.idMember {2})", sqlWhere, (int)ProjectStorageVoucherType.CostTimes, rangeSql);
            }
            return sqlWhere;
        }

        /// <summary>
        /// Returns the base order by, or an empty string during a filter search; the caller
        /// lowercases and renames it for the outer query.
        /// </summary>
        private string BuildeSqlOrder(ReportSqlResult sqlResult)
        {
            StringBuilder sql = new StringBuilder();
            if (queryContext.FilterContext == null || !queryContext.FilterContext.IsFilterSearch)
                sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        /// <summary>
        /// Starts from the base context, then replaces SpecialFields with an empty dictionary, so
        /// this report defines no computed fields. It also stores the result back in the inherited
        /// sqlContext field.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = base.InitReportSqlContext(c);
            sqlContext.DataAuthFieldMapping = new Dictionary<string, string>();
            sqlContext.SpecialFields = new Dictionary<string, string>();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// Acts only when a VoucherDate search item exists; otherwise querystatus conditions stay
        /// as they are. "querystatus='01'" (spaces allowed around =) becomes an EXISTS on a
        /// StorageTimes row of the same times card that expires after the end day. '02' becomes one
        /// that expires on or before it. Without an end date, both become 1=1. The pattern is
        /// case-sensitive, so callers pass lowercased text.
        /// </summary>
        protected string GetQueryStatusWhereSql(string WhereSql, ReportSqlContext reportSqlContext)
        {
            SearchPlanItemCollection searchPlanItems = reportSqlContext.SearchPlanInfo.SearchPlanItems;
            string EndDate = string.Empty;
            if (searchPlanItems["TimesCardDetail.VoucherDate"] != null)
            {
                EndDate = searchPlanItems["TimesCardDetail.VoucherDate"].EndValue;
                Regex r = new Regex(@"querystatus\s*=\s*'01'");
                if (r.Match(WhereSql).Success)
                {
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        string qerySql = string.Format(
                               @" exists(SELECT TimesCardDetailStored.IdTimesCard FROM  ME_MemberProjectStorage_TimesCardDetail AS TimesCardDetailStored
                                WHERE TimesCardDetailStored.VoucherType = {0} and TimesCardDetailStored.ExpirationDate > convert(datetime, '{1} 23:59:59', 120)
                                AND TimesCardDetailStored.IdTimesCard = TimesCardDetail.IdTimesCard ) ", 
                                (int)ProjectStorageVoucherType.StorageTimes, EscapeSqlLiteral(EndDate));

                        WhereSql = r.Replace(WhereSql, qerySql);
                    }
                    else
                    {
                        WhereSql = r.Replace(WhereSql, "1=1");
                    }
                }

                r = new Regex(@"querystatus\s*=\s*'02'");
                if (r.Match(WhereSql).Success)
                {
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        string qerySql = string.Format(
                                   @" exists(SELECT TimesCardDetailStored.IdTimesCard FROM  ME_MemberProjectStorage_TimesCardDetail AS TimesCardDetailStored
                                WHERE TimesCardDetailStored.VoucherType = {0} and TimesCardDetailStored.ExpirationDate <= convert(datetime,'{1} 23:59:59',120)
                                AND TimesCardDetailStored.IdTimesCard = TimesCardDetail.IdTimesCard ) ",
                                (int)ProjectStorageVoucherType.StorageTimes, EscapeSqlLiteral(EndDate));
                        WhereSql = r.Replace(WhereSql, qerySql);
                    }
                    else
                    {
                        WhereSql = r.Replace(WhereSql, "1=1");
                    }
                }

            }
            return WhereSql;
        }

        /// <summary>
        /// Data-authority dimensions map to TimesCardDetail columns; store rights are given as two
        /// comma-separated columns.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>()
            {
                { "MemberDTO", "TimesCardDetail.idmember" },
                { "UserDTO", "TimesCardDetail.idmaker" },
                { "StoreDTO", "TimesCardDetail.idStore,Member.idStore" },
            };
        }

        /// <summary>
        /// The query string must contain ReportName, since Equals is called on it directly. The
        /// where text is lowercased before the querystatus rewrite so the regex can match.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            ReportSqlContext reportSqlContext = base.InitReportSqlContextForAssociate(c);
            string whereSql = ReportSqlBuilder.GetWhereSql(reportSqlContext);
            whereSql = GetQueryStatusWhereSql(whereSql.ToLower(), reportSqlContext);
            string detailIDSql = string.Empty;

            // The project details report gets detail-line IDs and, unless IsAllMember is set, the
            // same consumption-member limit as the summary. Any other report gets distinct voucher
            // codes.
            if (reportSqlContext.QueryString["ReportName"].Equals("ME_StoredValueOfProjectDetailsRpt", StringComparison.OrdinalIgnoreCase))
            {
                SearchPlanItemCollection searchPlanItems = reportSqlContext.SearchPlanItems;
                bool IsAllMember = false;
                string middlesqlBuild = string.Empty;
                //是否所有会员，否则只计算发生过储值或消耗的会员
                if (searchPlanItems["IsAllMember"] != null && searchPlanItems["IsAllMember"].BeginValue == "1")
                {
                    IsAllMember = true;
                }
                //是否所有会员，否则只计算发生过储值或消耗的会员
                if (!IsAllMember)
                {
                    string BeginDate = string.Empty;
                    string EndDate = string.Empty;
                    if (searchPlanItems["TimesCardDetail.VoucherDate"] != null)
                    {
                        if (searchPlanItems["TimesCardDetail.VoucherDate"].BeginValue != String.Empty)
                        {
                            BeginDate = searchPlanItems["TimesCardDetail.VoucherDate"].BeginValue;
                        }
                        if (searchPlanItems["TimesCardDetail.VoucherDate"].EndValue != String.Empty)
                        {
                            EndDate = searchPlanItems["TimesCardDetail.VoucherDate"].EndValue;
                        }
                    }
                    // IsAllMember is false here, so LimitMemberRange always returns the EXISTS
                    // fragment.
                    middlesqlBuild = LimitMemberRange(IsAllMember, BeginDate, EndDate, "");
                }
                detailIDSql = string.Format(
                @" select TimesCardDetail.IdProjectStorageVoucherProjectDetailDTO from  ME_MemberProjectStorage_TimesCardDetail TimesCardDetail {0} {1}",
                whereSql, middlesqlBuild);
            }
            else
            {
                // No member limit is added on this path; only the rewritten where text filters the
                // voucher codes.
                detailIDSql = string.Format(
            @" select distinct TimesCardDetail.VoucherCode from  ME_MemberProjectStorage_TimesCardDetail TimesCardDetail  {0}",
            whereSql);
            }

            return new ReportAssociateResult()
            {
                DetailIDSql = detailIDSql
            };
        }
    }
}
