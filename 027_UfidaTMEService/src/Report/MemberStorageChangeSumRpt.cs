/*
 * Builds the SQL for a member stored-value change summary report on top of the sum-report
 * template, and the drill-down SQL that maps a summary cell to detail line ids. InitColumn decides
 * which opening, ending and discount columns are visible from the NewRetail account option and the
 * chosen grouping. GetReportSql rewrites the framework's select, join, where and group fragments
 * by string replacement into up to four sub-queries: period movements, opening balance, ending
 * balance and member opening storage. These are combined with UNION ALL and re-aggregated by an
 * outer query over derived table T. BuildeSqlSelect, BuildeSqlWhere, BuildeSqlGroup and
 * LimitMemberRange each build one clause per sub-query kind, and all of them rely on the
 * framework's fragments having the exact lowercase text they search for. ExecuteAssociate picks a
 * detail-id query by target report name and storage type.
 */
using System;
using System.Collections.Generic;
using Ufida.T.DR.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 会员储值变动汇总表
    /// </summary>
    public class MemberStorageChangeSumRpt : SumReportTemplateBase, IReportAssociate
    {

        /// <summary>
        /// Fills a column-name to visibility map before the base class builds the columns, so
        /// base.InitColumn runs last and sees the updated flags. Each of the five keys is added
        /// exactly once on every path, so Dictionary.Add never meets a duplicate key.
        /// </summary>
        protected override void InitColumn()
        {
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            // The NewRetail option counts as enabled only when its value is exactly the string
            // "1". Any other value hides the new-retail columns.
            AccInformationDTO acc = service.GetAccountInfo("SM", "NewRetail");
            bool isNewRetailEnable = "1" == acc.Value;
            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution);
            Dictionary<string, bool> lewColumns = new Dictionary<string, bool>();
            if (isNewRetailEnable)
            {
                // The four opening and ending discount and net columns become visible only when
                // new retail is on and the report is grouped by member code or member type id.
                // GetReportSql makes a similar member or member-type grouping check before it
                // unions in the balance sub-queries.
                if (groupColumnInfoCollection.IsExistGroup("Member.code") || groupColumnInfoCollection.IsExistGroup("MemberType.id"))
                {
                    //按会员或会员类型分组时显示期初、期末储值折扣额及净额
                    lewColumns.Add("endstoragediscount", true);
                    lewColumns.Add("endnetstorage", true);
                    lewColumns.Add("openstoragediscount", true);
                    lewColumns.Add("opennetstorage", true);
                }
                else
                {
                    // Without member grouping the balance columns are set to false rather than
                    // left out, so the report service receives a flag for all five columns on
                    // every path.
                    lewColumns.Add("endstoragediscount", false);
                    lewColumns.Add("endnetstorage", false);
                    lewColumns.Add("openstoragediscount", false);
                    lewColumns.Add("opennetstorage", false);
                }
            }
            else
            {
                lewColumns.Add("endstoragediscount", false);
                lewColumns.Add("endnetstorage", false);
                lewColumns.Add("openstoragediscount", false);
                lewColumns.Add("opennetstorage", false);
            }

            // The retail storage discount column depends only on the NewRetail option, not on the
            // grouping.
            if (isNewRetailEnable)
            {
                lewColumns.Add("retailstoragediscount", true);
            }
            else
            {
                lewColumns.Add("retailstoragediscount", false);
            }
            // The same map is passed twice: once to set whether each column may be displayed at
            // all, and once to set whether it is displayed.
            reportService.SetCanDisplayForTableCol(sqlContext.ReportSolution, lewColumns);
            reportService.SetDisplayForTableCol(sqlContext.ReportSolution, lewColumns);
            base.InitColumn();
        }

        /// <summary>
        /// Builds the query context through the base class, then passes it through
        /// ProcessSqlContext. ReportAssociate calls the same hook, so the normal path and the
        /// drill-down path treat their contexts alike.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            SumReportSqlContext sqlContext = base.InitReportSqlContext(queryContext);
            ProcessSqlContext(sqlContext);
            return sqlContext;
        }

        private void ProcessSqlContext(SumReportSqlContext reportSqlContext)
        {
        }

        /// <summary>
        /// Assembles the final report SQL. Each branch's select, join, where and group clauses are
        /// built separately and then wrapped in an outer SELECT ... FROM (...) AS T that sums again
        /// over the union. The outer select and group lists come from the framework's own select
        /// and group text, renamed so that they refer to T's columns.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            string selectSql = sqlResult.SelectSql;
            string groupBySql = sqlResult.GroupBySql;
            //市场组织参数
            Dictionary<MarketingOrganSearchFields, string> dictionary = new Dictionary<MarketingOrganSearchFields, string>();
            // Maps marketing-organ search fields to the search-plan item names the helper reads:
            // the organ id item and the include-children and only-children flags. ExecuteAssociate
            // rebuilds the same map.
            dictionary.Add(MarketingOrganSearchFields.Code, "MarketingOrgan.ID");
            //市场组织多参-包含下级
            dictionary.Add(MarketingOrganSearchFields.IncludeSubordinate, "ContainChild");
            //市场组织多参-仍仅查询下级
            dictionary.Add(MarketingOrganSearchFields.OnlySearchSubordinate, "OnlySearchChild");

            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution);
            SearchPlanItemCollection searchPlans = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems;
            bool IsAllMember = false;
            // IsAllMember becomes true only when the IsAllMember search item has the begin value
            // "1" and the report is grouped by member type id or member code. When it is true,
            // members with no storage rows are kept and LimitMemberRange adds no activity filter.
            if (searchPlans["IsAllMember"] != null && searchPlans["IsAllMember"].BeginValue == "1")
            {
                if (groupColumnInfoCollection.IsExistGroupByColuName("MemberType_id") || groupColumnInfoCollection.IsExistGroupByColuName("Member_code"))
                {
                    IsAllMember = true;
                }
            }
            // Each of the four builders receives the same clauses in the same order: select, join,
            // where, group. All four selects are rewritten from the same select text, so the UNION
            // ALL branches line up column for column.
            StringBuilder sqlOpen = new StringBuilder(" select ");
            StringBuilder sqlEnd = new StringBuilder(" select ");
            StringBuilder sqlMiddle = new StringBuilder(" select ");
            StringBuilder sqlMember = new StringBuilder(" select ");
            sqlMiddle.Append(BuildeSqlSelect(sqlResult.SelectSql, "Middle"));
            sqlOpen.Append(BuildeSqlSelect(sqlResult.SelectSql, "Open"));
            sqlEnd.Append(BuildeSqlSelect(sqlResult.SelectSql, "End"));
            sqlMember.Append(BuildeSqlSelect(sqlResult.SelectSql, "Member"));

            // The Middle, Open and End branches share the framework's join. The Member branch uses
            // its own join, built on the member table.
            string SqlMidleJoin = sqlResult.JoinSql;
            if (IsAllMember)
            {
                // The whole join is lowercased because the match text is lowercase. Turning the
                // member join into a right join keeps members that have no storage detail rows, so
                // they can still appear with zero movements. If the join lacks this exact phrase
                // with its trailing space, nothing changes.
                SqlMidleJoin = SqlMidleJoin.ToLower().Replace("left join aa_dr_member ", "right join aa_dr_member ");
            }
            sqlMiddle.Append(SqlMidleJoin);
            sqlOpen.Append(SqlMidleJoin);
            sqlEnd.Append(SqlMidleJoin);
            // The Member branch reads members directly instead of storage detail rows.
            sqlMember.Append(BuildeMemberSqlJoin(sqlResult));
            sqlMiddle.Append(BuildeSqlWhere(sqlResult, dictionary, IsAllMember, "Middle"));
            sqlOpen.Append(BuildeSqlWhere(sqlResult, dictionary, IsAllMember, "Open"));
            sqlEnd.Append(BuildeSqlWhere(sqlResult, dictionary, IsAllMember, "End"));
            sqlMember.Append(BuildeSqlWhere(sqlResult, dictionary, IsAllMember, "Member"));
            // Group lists are built per branch because the Member branch drops the store columns.
            sqlMiddle.Append(BuildeSqlGroup(sqlResult, "Middle"));
            sqlOpen.Append(BuildeSqlGroup(sqlResult, "Open"));
            sqlEnd.Append(BuildeSqlGroup(sqlResult, "End"));
            sqlMember.Append(BuildeSqlGroup(sqlResult, "Member"));
            // Order columns are renamed to the names used outside T. The marketingorgan. prefix is
            // dropped, marketingorganname_lev becomes marketingorgan_name_lev, and any remaining
            // dot becomes an underscore, so member.code becomes member_code. The text comes from
            // BuildeSqlOrder and may be empty.
            string orderSql = BuildeSqlOrder(sqlResult).ToLower().Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev").Replace(".", "_");
            // The outer select sums the union's columns again. Each one is wrapped in ISNULL
            // because a Middle CASE column sums to NULL when no row of its type exists. The two
            // net columns are not summed from the inner net columns but recomputed as period
            // amount minus opening discount, and balance minus ending discount; for example, 90
            // and 15 give 75.
            selectSql = selectSql.ToLower()
                .Replace("sum( cashstorage ) as cashstorage", "sum( ISNULL(cashstorage,0) ) as cashstorage")
                .Replace("sum( storagegive ) as storagegive", "sum( ISNULL(storagegive,0) ) as storagegive")
                .Replace("sum( integralforstorage ) as integralforstorage", "sum( ISNULL(integralforstorage,0) ) as Integralforstorage")
                .Replace("sum( storagecost ) as storagecost", "sum( ISNULL(storagecost,0) ) as storagecost")
                .Replace("sum( storagecancel ) as storagecancel", "sum( ISNULL(storagecancel,0) ) as storagecancel")
                .Replace("sum( givechangeforstorage ) as givechangeforstorage", "sum( ISNULL(givechangeforstorage,0) ) as givechangeforstorage")
                .Replace("sum( retailstoragediscount ) as retailstoragediscount", "sum( ISNULL(retailstoragediscount,0) ) as retailstoragediscount")
                .Replace("sum( refundtostorage ) as refundtostorage", "sum( ISNULL(refundtostorage,0) ) as refundtostorage")
                .Replace("sum( periodamount ) as periodamount", "sum( ISNULL(periodamount,0) ) as periodamount")
                 .Replace("sum( openstoragediscount ) as openstoragediscount", "sum( ISNULL(openstoragediscount,0) ) as openstoragediscount")
                 .Replace("sum( opennetstorage ) as opennetstorage", "sum( ISNULL(periodamount,0)- ISNULL(openstoragediscount,0) ) as opennetstorage")
                .Replace("sum( balanceamount ) as balanceamount", "sum( ISNULL(balanceamount,0) ) as balanceamount")
                .Replace("sum( endstoragediscount ) as endstoragediscount", "sum( ISNULL(endstoragediscount,0) ) as endstoragediscount")
                .Replace("sum( endnetstorage ) as endnetstorage", "sum(ISNULL(balanceamount,0)- ISNULL(endstoragediscount,0)  ) as endnetstorage")
                .Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev");
            // The outer GROUP BY gets the same renaming as the select, so its names match the
            // columns of T.
            groupBySql = groupBySql.ToLower().Replace("marketingorgan.", "").Replace("marketingorganname_lev", "marketingorgan_name_lev");
            // Without member or member-type grouping only the Middle branch is used. The opening
            // and ending columns then come only from its constant zeros.
            string sql = sqlMiddle.ToString();
            if (groupColumnInfoCollection.IsExistGroupByColuName("MemberType_id") || groupColumnInfoCollection.IsExistGroupByColuName("Member_code"))
            {
                // With member or member-type grouping, the four branches are stacked with UNION
                // ALL. Each row carries real values only in the columns its branch computes, and
                // the outer aggregation merges them into one row per group.
                sql = sqlMiddle.ToString() + " UNION ALL " + sqlOpen.ToString() + " UNION ALL " + sqlEnd.ToString() + " UNION ALL " + sqlMember.ToString();
            }
            // Lowercasing the combined SQL lets this replacement find the #MemberStorageDetails#
            // markers written by LimitMemberRange. They are turned into the MemberStorageDetails
            // alias declared inside its EXISTS subquery.
            sql = sql.ToLower().Replace("#memberstoragedetails#.createdate", "memberstoragedetails.createdate");
            
            // Outside derived table T, columns are addressed by their underscore names, so dots in
            // the select and group lists become underscores. An empty group list adds no GROUP BY
            // clause, and orderSql is appended last.
            string finalSql = "SELECT " + selectSql.Replace(".", "_") + " FROM (" + sql + ") AS T "+ (groupBySql != string.Empty ? " Group BY " + groupBySql.Replace(".", "_") : string.Empty) + orderSql;
            //保存筛选模板sql
            sqlResult.SqlBufferDict.Add("BAP_ReportSqlTemplateForFilter", finalSql);
            // The earlier ToLower calls turned the N'...' Unicode string prefix into n'. This step
            // puts the uppercase prefix back in the returned SQL.
            finalSql = finalSql.Replace("n'", "N'");
            return finalSql;
        }


        /// <summary>
        /// 会员数据的关联语句
        /// </summary>
        /// <returns></returns>
        private static StringBuilder BuildeMemberSqlJoin(ReportSqlResult sqlResult)
        {
            // The member branch joins only member-side tables, not Store or storage details. To
            // match, BuildeSqlSelect nulls the store columns and BuildeSqlGroup removes the store
            // group columns. The aliases Member, OpenCardStore and MemberType are the ones the
            // member where clause refers to.
            StringBuilder sbJoinSql = new StringBuilder(" FROM AA_DR_Member Member ");
            //开卡门店
            sbJoinSql.Append(" LEFT JOIN AA_DR_Store OpenCardStore ON OpenCardStore.id=Member.idstore ");
            //类型
            sbJoinSql.Append(" LEFT JOIN AA_DR_MemberType MemberType ON Member.idmembertype=MemberType.id ");
            // The marketing organ is joined through the member's own organ id, so in this branch
            // the organ columns describe the member rather than a storage row.
            sbJoinSql.Append(" LEFT JOIN AA_MarketingOrgan_Ext AS marketingorgan ON member.idmarketingOrgan = marketingorgan.id ");
            return sbJoinSql;
        }

        /// <summary>
        /// Turns the framework's summed select into the select for one union branch. The Contains
        /// checks are case-sensitive; when these exact spellings are absent, the balance columns
        /// are appended so that every branch carries them. Every replacement matches lowercase text
        /// with single spaces inside the parentheses, such as sum( cashstorage ) as cashstorage.
        /// Any other spacing leaves a plain sum in place.
        /// </summary>
        private string BuildeSqlSelect(string selectSql, string dataType)
        {
            StringBuilder sqlS = new StringBuilder(selectSql);
            if (!selectSql.Contains("BalanceAmount"))
            {
                sqlS.Append(",sum( BalanceAmount ) as BalanceAmount");
            }
            if (!selectSql.Contains("endstoragediscount"))
            {
                sqlS.Append(",sum( endstoragediscount ) as endstoragediscount");
            }
            if (!selectSql.Contains("periodAmount"))
            {
                sqlS.Append(",sum( periodAmount ) as periodAmount");
            }
            if (!selectSql.Contains("openstoragediscount"))
            {
                sqlS.Append(",sum( openstoragediscount ) as openstoragediscount");
            }
            selectSql = sqlS.ToString();
            switch (dataType)
            {
                case "Middle":
                    // The Middle branch carries the period movements. Each movement column sums
                    // storage only for its storagetype code, and the balance columns are constant
                    // 0. Storage gift also adds the discountAmount of cash storage rows (2121),
                    // and retail storage discount sums the discountAmount of consumption rows
                    // (2124). A row whose type matches no column contributes NULL, which SUM
                    // ignores.
                    selectSql = selectSql.ToLower()
                  .Replace("sum( cashstorage ) as cashstorage", "sum(case when storagetype=2121 then (ISNULL(storage,0)) else null end) as cashstorage")//现金储值
                  .Replace("sum( storagegive ) as storagegive", "sum(case when storagetype=2122 then (ISNULL(storage,0)) when storagetype=2121 then (isnull(discountAmount,0)) else null end) as storagegive")//储值赠送
                  .Replace("sum( integralforstorage ) as integralforstorage", "sum(case when storagetype=2123 then (ISNULL(storage,0)) else null end) as Integralforstorage")
                    //积分转储值
                  .Replace("sum( storagecost ) as storagecost", "sum(case when storagetype=2124 then (ISNULL(storage,0)) else null end) as storagecost")//储值消费
                  .Replace("sum( storagecancel ) as storagecancel", "sum(case when storagetype=2125 then (ISNULL(storage,0)) else null end) as storagecancel")//储值销卡
                  .Replace("sum( givechangeforstorage ) as givechangeforstorage", "sum(case when storagetype=2126 then (ISNULL(storage,0)) else null end) as givechangeforstorage")
                    //找零转储值
                  .Replace("sum( refundtostorage ) as refundtostorage", "sum(case when storagetype=51319 then (ISNULL(storage,0)) else null end) as refundtostorage")
                    //退款转储值
                  .Replace("sum( retailstoragediscount ) as retailstoragediscount", "sum(case when storagetype=2124 then (ISNULL(discountAmount,0)) else null end) as retailstoragediscount")
                    //零售储值抵消金额
                  .Replace("sum( periodamount ) as periodamount", "0 as periodAmount")
                     //本期金额
                   .Replace("sum( openstoragediscount ) as openstoragediscount", "0 as openstoragediscount")
                    //期初储值折扣额
                  .Replace("sum( opennetstorage ) as opennetstorage", "0 as opennetstorage")//期初储值净额
                    .Replace("sum( balanceamount ) as balanceamount", "0 as BalanceAmount")
                    //结存金额
                  .Replace("sum( endstoragediscount ) as endstoragediscount", "0  as endstoragediscount")
                    //期末储值折扣额
                  .Replace("sum( endnetstorage ) as endnetstorage", "0 as endnetstorage");//期末储值净额
                    break;
                case "Open":
                    // The Open branch zeroes the movement columns and computes opening balances as
                    // signed sums over the rows BuildeSqlWhere keeps, which are those dated before
                    // the start date. For example, a 2121 row with storage 100 and discount 20
                    // adds 120, and a 2124 row with storage 30 adds -30, so periodAmount is 90.
                    // The discount column adds 20 and subtracts that 2124 row's discount, say 5,
                    // giving 15. opennetstorage is then 75. The -- comments inside these verbatim
                    // strings end at their line breaks, so joining the lines would comment out the
                    // rest of the expression.
                    selectSql = selectSql.ToLower().Replace("sum( cashstorage ) as cashstorage", "0 as cashstorage")
                          .Replace("sum( storagegive ) as storagegive", "0 as storagegive")
                          .Replace("sum( integralforstorage ) as integralforstorage", "0 as Integralforstorage")
                          .Replace("sum( storagecost ) as storagecost", "0 as storagecost")
                          .Replace("sum( storagecancel ) as storagecancel", "0 as storagecancel")
                          .Replace("sum( givechangeforstorage ) as givechangeforstorage", "0 as givechangeforstorage")
                          .Replace("sum( refundtostorage ) as refundtostorage", "0 as refundtostorage")
                          .Replace("sum( retailstoragediscount ) as retailstoragediscount", "0 as retailstoragediscount")
                          .Replace("sum( periodamount ) as periodamount", @"(SUM(CASE MemberStorageDetails.storagetype 
                                                                                WHEN 2121 THEN(ISNULL(MemberStorageDetails.storage, 0) + ISNULL(MemberStorageDetails.discountAmount, 0))--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值注销
                                                                                WHEN 2126 THEN ISNULL(MemberStorageDetails.storage, 0)--找零转储值
                                                                                WHEN 51319 THEN ISNULL(MemberStorageDetails.storage, 0)--退款转储值
                                                                               END)) as periodAmount")
                        .Replace("sum( openstoragediscount ) as openstoragediscount", @"(SUM(CASE MemberStorageDetails.storagetype 
                                                                                            WHEN 2121 THEN ISNULL(MemberStorageDetails.discountAmount, 0)--现金储值
                                                                                            WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                            WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                            WHEN 2124 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值消费
                                                                                            WHEN 2125 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值注销
                                                                                            WHEN 2126 THEN 0--找零转储值
                                                                                            WHEN 51319 THEN 0--退款转储值
                                                                                           END)) as openstoragediscount")
                        .Replace("sum( opennetstorage ) as opennetstorage", @"((SUM(CASE MemberStorageDetails.storagetype 
                                                                                WHEN 2121 THEN(ISNULL(MemberStorageDetails.storage, 0) + ISNULL(MemberStorageDetails.discountAmount, 0))--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值注销
                                                                                WHEN 2126 THEN ISNULL(MemberStorageDetails.storage, 0)--找零转储值
                                                                                WHEN 51319 THEN ISNULL(MemberStorageDetails.storage, 0)--退款转储值
                                                                               END))-
                                                                                (SUM(CASE MemberStorageDetails.storagetype
                                                                                WHEN 2121 THEN ISNULL(MemberStorageDetails.discountAmount, 0)--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值注销
                                                                                WHEN 2126 THEN 0--找零转储值
                                                                                WHEN 51319 THEN 0--退款转储值
                                                                               END))) as opennetstorage")
                        .Replace("sum( balanceamount ) as balanceamount", "0 as BalanceAmount")
                        .Replace("sum( endstoragediscount ) as endstoragediscount", "0  as endstoragediscount")
                        .Replace("sum( endnetstorage ) as endnetstorage", "0 as endnetstorage");
                    break;
                case "End":
                    // The End branch uses the same signed formulas as Open but writes them into
                    // the balance, ending discount and ending net columns. Only the date filter
                    // from BuildeSqlWhere differs: it covers every row up to the end date. Storage
                    // types not listed in the CASE yield NULL and add nothing.
                    selectSql = selectSql.ToLower()
                          .Replace("sum( cashstorage ) as cashstorage", "0 as cashstorage")
                          .Replace("sum( storagegive ) as storagegive", "0 as storagegive")
                          .Replace("sum( integralforstorage ) as integralforstorage", "0 as Integralforstorage")
                          .Replace("sum( storagecost ) as storagecost", "0 as storagecost")
                          .Replace("sum( storagecancel ) as storagecancel", "0 as storagecancel")
                          .Replace("sum( givechangeforstorage ) as givechangeforstorage", "0 as givechangeforstorage")
                          .Replace("sum( refundtostorage ) as refundtostorage", "0 as refundtostorage")
                          .Replace("sum( retailstoragediscount ) as retailstoragediscount", "0 as retailstoragediscount")
                          .Replace("sum( periodamount ) as periodamount", "0 as periodAmount")
                           .Replace("sum( openstoragediscount ) as openstoragediscount", "0 as openstoragediscount")
                           .Replace("sum( opennetstorage ) as opennetstorage", "0 as opennetstorage")
                           .Replace("sum( balanceamount ) as balanceamount", @"(SUM(CASE MemberStorageDetails.storagetype 
                                                                                WHEN 2121 THEN(ISNULL(MemberStorageDetails.storage, 0) + ISNULL(MemberStorageDetails.discountAmount, 0))--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值注销
                                                                                WHEN 2126 THEN ISNULL(MemberStorageDetails.storage, 0)--找零转储值
                                                                                WHEN 51319 THEN ISNULL(MemberStorageDetails.storage, 0)--退款转储值
                                                                               END)) as BalanceAmount")
                        .Replace("sum( endstoragediscount ) as endstoragediscount", @"(SUM(CASE MemberStorageDetails.storagetype 
                                                                                        WHEN 2121 THEN ISNULL(MemberStorageDetails.discountAmount, 0)--现金储值
                                                                                        WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                        WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                        WHEN 2124 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值消费
                                                                                        WHEN 2125 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值注销
                                                                                        WHEN 2126 THEN 0--找零转储值
                                                                                        WHEN 51319 THEN 0--退款转储值
                                                                                       END))  as endstoragediscount")
                        .Replace("sum( endnetstorage ) as endnetstorage", @"((SUM(CASE MemberStorageDetails.storagetype 
                                                                                WHEN 2121 THEN(ISNULL(MemberStorageDetails.storage, 0) + ISNULL(MemberStorageDetails.discountAmount, 0))--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.storage, 0)--储值注销
                                                                                WHEN 2126 THEN ISNULL(MemberStorageDetails.storage, 0)--找零转储值
                                                                                WHEN 51319 THEN ISNULL(MemberStorageDetails.storage, 0)--退款转储值
                                                                               END))-
                                                                                (SUM(CASE MemberStorageDetails.storagetype 
                                                                                WHEN 2121 THEN ISNULL(MemberStorageDetails.discountAmount, 0)--现金储值
                                                                                WHEN 2122 THEN ISNULL(MemberStorageDetails.storage, 0)--储值赠送
                                                                                WHEN 2123 THEN ISNULL(MemberStorageDetails.storage, 0)--积分转储值
                                                                                WHEN 2124 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值消费
                                                                                WHEN 2125 THEN - ISNULL(MemberStorageDetails.discountAmount, 0)--储值注销
                                                                                WHEN 2126 THEN 0--找零转储值
                                                                                WHEN 51319 THEN 0--退款转储值
                                                                               END))) as endnetstorage");
                    break;
                case "Member":
                    // The Member branch takes opening storage and its discount from the member
                    // table itself and puts the same amounts into both the opening and the ending
                    // columns, so a member's recorded opening value counts toward both balances.
                    // Store id, name and code become NULL because this branch does not join Store.
                    // These replacements only match the exact expressions given here.
                    selectSql = selectSql.ToLower()
                          .Replace("sum( cashstorage ) as cashstorage", "0 as cashstorage")
                          .Replace("sum( storagegive ) as storagegive", "0 as storagegive")
                          .Replace("sum( integralforstorage ) as integralforstorage", "0 as Integralforstorage")
                          .Replace("sum( storagecost ) as storagecost", "0 as storagecost")
                          .Replace("sum( storagecancel ) as storagecancel", "0 as storagecancel")
                          .Replace("sum( givechangeforstorage ) as givechangeforstorage", "0 as givechangeforstorage")
                          .Replace("sum( refundtostorage ) as refundtostorage", "0 as refundtostorage")
                          .Replace("sum( retailstoragediscount ) as retailstoragediscount", "0 as retailstoragediscount")
                          .Replace("sum( periodamount ) as periodamount", "(SUM(ISNULL(Member.openstorage,0))) as periodAmount")
                          .Replace("sum( openstoragediscount ) as openstoragediscount", "(SUM(ISNULL(Member.OpenStorageDiscount,0))) as openstoragediscount")
                          .Replace("sum( opennetstorage ) as opennetstorage", "(SUM((ISNULL(Member.openstorage,0)-ISNULL(Member.OpenStorageDiscount,0)))) as opennetstorage")
                          .Replace("sum( balanceamount ) as balanceamount", "(SUM(ISNULL(Member.openstorage,0))) as BalanceAmount")
                          .Replace("sum( endstoragediscount ) as endstoragediscount", "(SUM(ISNULL(Member.OpenStorageDiscount,0)))  as endstoragediscount")
                          .Replace("sum( endnetstorage ) as endnetstorage", "(SUM((ISNULL(Member.openstorage,0)-ISNULL(Member.OpenStorageDiscount,0)))) as endnetstorage")
                          .Replace("store.id as store_id", "NULL as store_id")
                          .Replace("(case when len(store.name)>0 then store.name else null end) as store_name", "NULL as store_name")
                          .Replace("(case when len(store.code)>0 then store.code else null end) as store_code", "NULL as store_code")
                          ;
                    break;
            }
            return selectSql;
        }

        /// <summary>
        /// Builds the where clause for one union branch from the framework's where text and the
        /// search plan. Middle keeps the period filter as it is. Open and End replace it with a
        /// one-sided date bound. Member writes its own clause from the member search items. Every
        /// branch except Member then gets the marketing-organ filter and the framework's data
        /// authority SQL; Member gets row authority from GetMemberAuthSql.
        /// </summary>
        private string BuildeSqlWhere(ReportSqlResult sqlResult, Dictionary<MarketingOrganSearchFields, string> dictionary, bool IsAllMember, string dataType)
        {
            SearchPlanItemCollection searchPlans = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems;
            string BeginDate = string.Empty;
            string EndDate = string.Empty;
            // Dates are read from the createdate search item only when it exists. An empty begin
            // or end value leaves that side empty, and the Open and End branches then fall back to
            // their defaults.
            if (searchPlans["MemberStorageDetails.createdate"] != null)
            {
                if (searchPlans["MemberStorageDetails.createdate"].BeginValue != string.Empty)
                {
                    BeginDate = searchPlans["MemberStorageDetails.createdate"].BeginValue;
                }
                if (searchPlans["MemberStorageDetails.createdate"].EndValue != string.Empty)
                {
                    EndDate = searchPlans["MemberStorageDetails.createdate"].EndValue;
                }
            }
            StringBuilder whereSql = new StringBuilder();
            // When a member state filter is present, semicolons in the where text become commas.
            // The result is written back into sqlResult, so later branches and calls see the
            // changed text.
            if (sqlResult.WhereSql.ToLower().IndexOf("member.memberstate") > -1)
            {
                sqlResult.WhereSql = sqlResult.WhereSql.Replace(";", ",");
            }
            // Lowercasing lets the Replace calls below find the framework's date conditions, which
            // they match in lowercase with no spaces around the operators.
            string TempWhere = sqlResult.WhereSql.ToLower();
            switch (dataType)
            {
                case "Middle":
                    break;
                case "Open":
                    if (!string.IsNullOrEmpty(BeginDate))
                    {
                        // The period's lower bound is replaced by 1=1 so that the branch can apply
                        // its own bound. The search text must match the framework's condition
                        // exactly, including the 00:00:00 time and style 120, or the period bound
                        // stays in force.
                        TempWhere = TempWhere.Replace("memberstoragedetails.createdate>=convert(datetime,'" + BeginDate + " 00:00:00',120)", "1=1");
                    }
                    if (!string.IsNullOrEmpty(EndDate))
                    {
                        TempWhere = TempWhere.Replace("memberstoragedetails.createdate<=convert(datetime,'" + EndDate + " 23:59:59',120)", "1=1");
                    }
                    string StartDateTime = BeginDate;
                    if (string.IsNullOrEmpty(BeginDate))
                    {
                        // With no begin date, the opening balance is limited to rows before
                        // 1970-01-01 plus rows without a create date.
                        StartDateTime = "1970-01-01";
                    }
                    // Opening rows are those strictly before 00:00:00 of the begin date, or those
                    // with no create date at all. Quotes in the date are doubled before it is
                    // embedded.
                    TempWhere = " " + TempWhere + " AND ( memberstoragedetails.createdate < convert(datetime, '" + StartDateTime.Replace("'", "''") + " 00:00:00', 120) OR memberstoragedetails.createdate IS NULL) ";
                    // LimitMemberRange then keeps only members with storage activity inside the
                    // chosen period, unless IsAllMember is set. The dates passed are the original
                    // period, not the opening bound.
                    TempWhere = LimitMemberRange(IsAllMember, BeginDate, EndDate, TempWhere);
                    break;
                case "End":
                    {
                        if (!string.IsNullOrEmpty(BeginDate))
                        {
                            TempWhere = TempWhere.Replace("memberstoragedetails.createdate>=convert(datetime,'" + BeginDate + " 00:00:00',120)", "1=1");
                        }
                        if (!string.IsNullOrEmpty(EndDate))
                        {
                            TempWhere = TempWhere.Replace("memberstoragedetails.createdate<=convert(datetime,'" + EndDate + " 23:59:59',120)", "1=1");
                        }
                        string EndDateTime = EndDate;
                        if (string.IsNullOrEmpty(EndDate))
                        {
                            // With no end date, the ending balance runs to the end of the current
                            // server day.
                            EndDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        // Ending rows are all rows up to 23:59:59 of the end date, plus rows
                        // without a create date. There is no lower bound, so the balance includes
                        // all earlier history.
                        TempWhere = " " + TempWhere + "  AND ( memberstoragedetails.createdate <= convert(datetime, '" + EndDateTime.Replace("'", "''") + " 23:59:59', 120) OR memberstoragedetails.createdate IS NULL) ";
                        TempWhere = LimitMemberRange(IsAllMember, BeginDate, EndDate, TempWhere);
                        break;
                    }
                case "Member":
                    {
                        // The Member branch does not use the framework's where text. It builds a
                        // clause against the Member, MemberType and OpenCardStore aliases from
                        // BuildeMemberSqlJoin, and the leading 1=1 lets each filter be appended
                        // with AND.
                        StringBuilder TempMember = new StringBuilder(" WHERE 1=1 ");
                        if (searchPlans["Member.Code"] != null)
                        {
                            if (!string.IsNullOrEmpty(searchPlans["Member.Code"].BeginValue))
                            {
                                // Member code is filtered as a string range, each side only when
                                // it is supplied. Single quotes are doubled before the value is
                                // embedded.
                                TempMember.Append(" AND (Member.code>='" + searchPlans["Member.Code"].BeginValue.Replace("'", "''") + "') ");
                            }
                            if (!string.IsNullOrEmpty(searchPlans["Member.Code"].EndValue))
                            {
                                TempMember.Append(" AND (Member.code<='" + searchPlans["Member.Code"].EndValue.Replace("'", "''") + "') ");
                            }
                        }
                        if (searchPlans["Member.cardcode"] != null && !string.IsNullOrEmpty(searchPlans["Member.cardcode"].RealValue))
                        {
                            // Card code uses a contains match and declares / as the LIKE escape
                            // character. Only quotes are doubled in the value.
                            TempMember.Append(" AND (Member.cardcode like '%" + searchPlans["Member.cardcode"].RealValue.Replace("'", "''") + "%' escape '/') ");
                        }
                        if (searchPlans["MemberType.ID"] != null && !String.IsNullOrEmpty(searchPlans["MemberType.ID"].RealValue))
                        {
                            // Multi-value items are turned into an N'...' list by ToInList before
                            // they go into IN.
                            TempMember.Append(" AND (MemberType.ID IN (" + ToInList(searchPlans["MemberType.ID"].RealValue) + ")) ");
                        }
                        if (searchPlans["Member.memberstate"] != null && !String.IsNullOrEmpty(searchPlans["Member.memberstate"].RealValue))
                        {
                            TempMember.Append(" AND (Member.memberstate IN (" + ToInList(searchPlans["Member.memberstate"].RealValue) + ")) ");
                        }
                        if (searchPlans["OpenCardStore.Code"] != null && !string.IsNullOrEmpty(searchPlans["OpenCardStore.Code"].RealValue))
                        {
                            TempMember.Append(" AND (OpenCardStore.code IN (" + ToInList(searchPlans["OpenCardStore.Code"].RealValue) + ")) ");
                        }
                        TempWhere = TempMember.ToString();
                        TempWhere = LimitMemberRange(IsAllMember, BeginDate, EndDate, TempWhere);
                        break;
                    }
            }
            // When the report is grouped by member type, rows whose member type id is 1 are
            // excluded from every branch.
            if (TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution).IsExistGroupByColuName("MemberType_id"))
            {
                TempWhere = " " + TempWhere + " AND (memberType.id!=1) ";
            }
            whereSql.Append(TempWhere);
            // The Member branch gets member row authority in place of the marketing-organ and data
            // authority SQL, which are tied to the storage details alias.
            if (dataType == "Member")
            {
                whereSql.Append(GetMemberAuthSql(TempWhere));
            }
            else
            {
                // The marketing-organ filter is bound to the organ id on MemberStorageDetails
                // rows.
                whereSql.Append(ReportSqlBuilder.GetSearchWhereSQL(dictionary, ((ReportSqlContext)sqlContext).SearchPlanInfo, "MemberStorageDetails.idmarketingorgan"));
                whereSql.Append(sqlResult.DataAuthSql);
            }
            return whereSql.ToString();
        }

        /// <summary>
        /// Splits on every comma, so a comma inside a quoted value also splits it. Each item is
        /// trimmed, an N prefix and enclosing quotes are removed, and doubled quotes are undone;
        /// the value is then requoted as an N'...' literal with its quotes doubled. For example,
        /// N'A', 'B''C', D becomes N'A',N'B''C',N'D'. An empty input yields N''.
        /// </summary>
        private static string ToInList(string values)
        {
            List<string> items = new List<string>();
            foreach (string item in values.Split(','))
            {
                string value = item.Trim();
                // The Length > 2 check means a value of just N' is not altered by this step. Only
                // the N is dropped, leaving the quoted value for the next step.
                if (value.Length > 2 && value.StartsWith("N'", StringComparison.OrdinalIgnoreCase))
                {
                    value = value.Substring(1);
                }
                if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                {
                    value = value.Substring(1, value.Length - 2).Replace("''", "'");
                }
                items.Add("N'" + value.Replace("'", "''") + "'");
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Asks the row authority service for the current user's restrictions on the partner,
        /// person and member id fields. The result is lowercased first, because the rename that
        /// follows matches lowercase memberdto., and it then targets the Member alias of the member
        /// branch. Returns an empty string when there is no restriction, otherwise a clause that
        /// starts with AND.
        /// </summary>
        private string GetMemberAuthSql(string whereOql)
        {
            Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService service = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService>();
            IList<string> showFieldList = new List<string>();
            showFieldList.Add("PartnerDTO:MemberDTO.idpartner");
            showFieldList.Add("PersonDTO:MemberDTO.idperson");
            showFieldList.Add("MemberDTO:MemberDTO.id");
            string dataAuthSql = service.GetDataAuth(CurrentUserID, showFieldList).ToLower().Replace("memberdto.", "member.");
            if (!string.IsNullOrEmpty(dataAuthSql))
            {
                dataAuthSql = "AND " + dataAuthSql + " ";
            }
            return dataAuthSql;
        }

        /// <summary>
        /// Returns the logged-in user's id from the current context. It throws SessionException
        /// when the user is not logged in.
        /// </summary>
        private string CurrentUserID
        {
            get
            {
                UserInfo info = TPContext.Current.User as UserInfo;
                if (info.IsLogin)
                {
                    return info.UserID;
                }
                throw new SessionException();
            }
        }

        /// <summary>
        /// When IsAllMember is false, appends an EXISTS test so that only members with at least one
        /// storage detail row in the search period remain. Each date side is added only when
        /// supplied, so with no dates any detail row qualifies. The condition uses the
        /// #MemberStorageDetails# marker, which GetReportSql later turns into the subquery alias.
        /// The surrounding query must expose a Member alias.
        /// </summary>
        private string LimitMemberRange(bool IsAllMember, string BeginDate, string EndDate, string sqlWhere)
        {
            if (!IsAllMember)
            {
                StringBuilder whereSql = new StringBuilder();
                if (!string.IsNullOrEmpty(BeginDate))
                {
                    whereSql.Append(" AND #MemberStorageDetails#.createdate>=convert(datetime,'" + BeginDate.Replace("'", "''") + " 00:00:00',120) ");
                }
                if (!string.IsNullOrEmpty(EndDate))
                {
                    whereSql.Append(" AND #MemberStorageDetails#.createdate <=convert(datetime,'" + EndDate.Replace("'", "''") + " 23:59:59',120) ");
                }
                sqlWhere = string.Format(" {0}  AND EXISTS (SELECT 1 FROM AA_DR_MemberStorageDetails AS MemberStorageDetails WHERE Member.id = MemberStorageDetails.idmember {1})", sqlWhere, whereSql);
            }
            return sqlWhere;
        }

        private string BuildeSqlOrder(ReportSqlResult sqlResult)
        {
            StringBuilder returnSql = new StringBuilder();
            // Ordering is skipped while filter searching. This ORDER BY is applied once, to the
            // outer select over the derived table T.
            if ((queryContext.FilterContext == null) || (!queryContext.FilterContext.IsFilterSearch))
            {
                // The framework's ORDER BY text is used as it is here; GetReportSql renames its
                // columns to match T.
                returnSql.Append(sqlResult.OrderBySql);
            }
            return returnSql.ToString();
        }

        /// <summary>
        /// 构造Group语句 后缀处理
        /// </summary>
        private string BuildeSqlGroup(ReportSqlResult sqlResult, string dataType)
        {
            StringBuilder returnSQl = new StringBuilder();
            // A GROUP BY is produced only for sum reports with a non-empty framework group list.
            // Otherwise the branch gets none.
            if (sqlContext.ReportType == ReportType.Sum && !string.IsNullOrEmpty(sqlResult.GroupBySql))
            {
                string groupBySql = sqlResult.GroupBySql;
                // When the member table is joined and member id is not yet grouped, Member.ID is
                // added so that each branch aggregates per member before the outer query merges
                // the rows. GroupChanged on the shared report helper records that the grouping was
                // widened. The join test is case-sensitive and needs the surrounding spaces.
                if (sqlResult.JoinSql.Contains(" AA_DR_Member ") && !sqlResult.GroupBySql.ToLower().Contains("member.id"))
                {
                    groupBySql += ",Member.ID";
                    sqlContext.ReportHelper.GroupChanged = true;
                }
                //会员数据不关联门店，移除 Store. 开头的分组列
                if (dataType == "Member")
                {
                    List<string> strListTemp = new List<string>();
                    // Group columns are lowercased and split on commas, and any that start with
                    // store. are dropped to match the store columns nulled in BuildeSqlSelect. The
                    // list that remains stays lowercase.
                    string[] strArray = groupBySql.ToLower().Split(',');
                    foreach (string strTemp in strArray)
                    {
                        if (!strTemp.StartsWith("store."))
                        {
                            strListTemp.Add(strTemp);
                        }
                    }
                    groupBySql = string.Join(",", strListTemp);
                }
                returnSQl.Append(" group by " + groupBySql + " ");

            }
            return returnSQl.ToString();
        }

        /// <summary>
        /// 将门店自定义项的过滤条件替换为 1=1
        /// </summary>
        /// <returns></returns>
        private string GetUserDefineWhereSql(IList<string> listUserDefField, string sql)
        {
            // For each store custom field name, builds the where text the framework emits for the
            // Store.<field> search item and replaces that exact text with 1=1. A field without a
            // search item, or with empty condition text, leaves the SQL unchanged.
            foreach (string field in listUserDefField)
            {
                string tempStr = ((ReportSqlContext)sqlContext).SearchPlanItems["Store." + field] != null ? ReportSqlBuilder.GetSqlWhereByItemInfo(((ReportSqlContext)sqlContext).SearchPlanItems["Store." + field]) : string.Empty;
                sql = tempStr != string.Empty ? sql.Replace(tempStr, "1=1") : sql;
            }
            return sql;
        }

        /// <summary>
        /// Produces the drill-down query that returns detail line ids for a summary cell. The
        /// target report comes from the reportname query value, and the storage type from
        /// storagetype. The marketing-organ filter is built for the alias Maker and then renamed to
        /// each detail query's table. If reportname matches none of the three cases, DetailIDSql is
        /// an empty string.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext queryContext)
        {
            Dictionary<MarketingOrganSearchFields, string> dictionary = new Dictionary<MarketingOrganSearchFields, string>();
            dictionary.Add(MarketingOrganSearchFields.Code, "MarketingOrgan.ID");
            dictionary.Add(MarketingOrganSearchFields.IncludeSubordinate, "ContainChild");
            dictionary.Add(MarketingOrganSearchFields.OnlySearchSubordinate, "OnlySearchChild");
            SumReportSqlContext sqlContext = ReportAssociate(queryContext);
            string whereSql = ReportSqlBuilder.GetSearchWhereSQL(dictionary, sqlContext.SearchPlanInfo, "Maker.idmarketingorgan");
            string singleSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // Semicolons become commas when a member state filter is present, as in
            // BuildeSqlWhere.
            if (singleSql.ToLower().IndexOf("member.memberstate") > -1)
            {
                singleSql = singleSql.Replace(";", ",");
            }
            string result = string.Empty;
            string storageType = sqlContext.QueryString["storagetype"] == null ? string.Empty : sqlContext.QueryString["storagetype"].ToString();
            // For member storage details, the summary's join condition on
            // MemberStorageDetails.idmember is redirected to the detail line table, because this
            // query starts from ME_MemberStorageDetail_b.
            if (sqlContext.QueryString["reportname"].ToLower() == "me_memberstoragedetailrpt")
            {
                //会员赠卡单
                if (storageType == "2122")
                {
                    singleSql = singleSql.Replace("MemberStorageDetails.idmember=Member.ID", "ME_MemberStorageDetail_b.idmember=Member.ID");

                    if (whereSql != string.Empty)
                    {
                        singleSql += whereSql.Replace("Maker", "ME_MemberStorage");
                    }
                    // For storage gift (2122), only lines with a non-null thispresentamount are
                    // returned. The else branch returns every line matched through the voucher
                    // code join.
                    result = "select ME_MemberStorageDetail_b.id from ME_MemberStorageDetail_b left join ME_MemberStorage on ME_MemberStorageDetail_b.idMemberStorageDTO =ME_MemberStorage.id  left join AA_DR_MemberStorageDetails as MemberStorageDetails on MemberStorageDetails.vouchercode=ME_MemberStorage.code " + singleSql + "  and ME_MemberStorageDetail_b.thispresentamount is not null ";
                }
                else
                {
                    singleSql = singleSql.Replace("MemberStorageDetails.idmember=Member.ID", "ME_MemberStorageDetail_b.idmember=Member.ID");

                    if (whereSql != string.Empty)
                    {
                        singleSql += whereSql.Replace("Maker", "ME_MemberStorage");
                    }
                    result = "select ME_MemberStorageDetail_b.id from ME_MemberStorageDetail_b left join ME_MemberStorage on ME_MemberStorageDetail_b.idMemberStorageDTO =ME_MemberStorage.id  left join AA_DR_MemberStorageDetails as MemberStorageDetails on MemberStorageDetails.vouchercode=ME_MemberStorage.code " + singleSql;
                }
            }
            //积分转储值收银单
            if (sqlContext.QueryString["reportname"].ToLower() == "me_integralforstoragedetailrpt")
            {
                if (whereSql != string.Empty)
                {
                    singleSql += whereSql.Replace("Maker", "MemberStorageDetails");
                }
                // For points-to-storage details, the storage type is looked up at query time as
                // the DR_StorageType enum item with code 0003 rather than given as a fixed code.
                // Lines are matched on both voucher code and member.
                result = " select ME_IntegralForStorage_b.id from AA_DR_MemberStorageDetails MemberStorageDetails " +
                    " left join ME_IntegralForStorage on MemberStorageDetails.vouchercode=ME_IntegralForStorage.code " +
                    " left join ME_IntegralForStorage_b on ME_IntegralForStorage.id=ME_IntegralForStorage_b.idIntegralForStorageDTO  " +
                    singleSql +
                    " and MemberStorageDetails.storagetype=(select id from eap_EnumItem where idEnum=(select id from eap_Enum where name='DR_StorageType') and code='0003') " +
                    " and MemberStorageDetails.idmember=ME_IntegralForStorage_b.idmember ";
            }



            if (sqlContext.QueryString["reportname"].ToLower() == "me_memberretaildetailrpt")
            {
                if (whereSql != string.Empty)
                {
                    singleSql += whereSql.Replace("Maker", "MemberStorageDetails");
                }
                // Retail details return lines only for storage consumption (2124) or
                // change-to-storage (2126). Any other storage type leaves the result empty.
                if (storageType == "2124")
                {
                    result = "select AA_DR_MemberRetail_b.id from AA_DR_MemberStorageDetails as MemberStorageDetails left join AA_DR_MemberRetail on MemberStorageDetails.vouchercode=AA_DR_MemberRetail.code " +
                    "left join AA_DR_MemberRetail_b on AA_DR_MemberRetail.id=AA_DR_MemberRetail_b.idMemberRetailDTO " +
                    singleSql + " and MemberStorageDetails.storagetype in ('2124')";
                }
                if (storageType == "2126")
                {
                    result = "select AA_DR_MemberRetail_b.id from AA_DR_MemberStorageDetails as MemberStorageDetails left join AA_DR_MemberRetail on MemberStorageDetails.vouchercode=AA_DR_MemberRetail.code " +
                    "left join AA_DR_MemberRetail_b on AA_DR_MemberRetail.id=AA_DR_MemberRetail_b.idMemberRetailDTO " +
                    singleSql + " and MemberStorageDetails.storagetype in ('2126')";
                }
            }
            object storeId = sqlContext.QueryString["Store_id"];
            // A Store_id that is present but blank widens the store subquery in the where text so
            // that detail rows with a null idstore are accepted too. The replacement only matches
            // that exact subquery text.
            if (storeId != null && storeId.ToString().Trim() == string.Empty)
            {
                result = result.Replace("select id from aa_dr_store Store where MemberStorageDetails.idstore=Store.id and", " select id from aa_dr_store Store where (MemberStorageDetails.idstore=Store.id or MemberStorageDetails.idstore is null) and");
            }
            return new ReportAssociateResult() { DetailIDSql = result };
        }
        private SumReportSqlContext ReportAssociate(ReportQueryContext queryContext)
        {
            // Prepares the drill-down context through the base associate initializer. It then
            // attaches the left-join and data-authority mappings for the report name and runs the
            // same ProcessSqlContext hook as the normal report path.
            SumReportSqlContext sqlContext = base.InitReportSqlContextForAssociate(queryContext);
            sqlContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(sqlContext.ReportName);
            sqlContext.DataAuthFieldMapping = ReportSqlBuilder.GetDataAuthMapping(sqlContext.ReportName);
            ProcessSqlContext(sqlContext);
            return sqlContext;
        }
        /// <summary>
        /// Obtained once per instance when the report object is created. InitColumn uses it to push
        /// the column visibility flags.
        /// </summary>
        private IReportService reportService = ServiceFactory.getService<Ufida.T.EAP.Report.Interface.IReportService>();
    }
}
