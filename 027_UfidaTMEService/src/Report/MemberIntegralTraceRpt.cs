/*
 * Builds a member integral trace report: for each group of members it returns an opening integral,
 * the integral moved inside a createdate window for each integraltype, and a closing integral.
 * GetReportSql joins three UNION ALL branches built from the framework's generated select, join,
 * where and group-by text. It writes their result into a per-context temporary table, regenerates
 * a sum select through an AccountReportSqlContext, and returns a query that groups that table.
 * InitReportSqlContext runs before it and installs the table mappings whose {0} placeholders
 * GetReportSql later fills with date conditions. ExecuteAssociate serves drill-through, turning
 * the same createdate search item into a detail-id query for three named detail reports.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;


namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// Sum report over member integrals that also implements IReportAssociate, so a report cell can
    /// drill through to detail rows via ExecuteAssociate.
    /// </summary>
    public class MemberIntegralTraceRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Returns the final report SQL. As a side effect it drops and refills a temporary table,
        /// so every call rebuilds that table. Every branch edits sqlResult.SelectSql by exact text
        /// replacement, which only matches when the generated text spells each aggregate as 'sum(
        /// Table.Column )' with those inner spaces; otherwise a replacement silently does nothing.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Ties the marketing organ search item and its include-children and children-only
            // flags to GetSearchWhereSQL, which appends a filter on Member.idmarketingorgan to
            // each of the three branches.
            Dictionary<MarketingOrganSearchFields, string> searchDict = new Dictionary<MarketingOrganSearchFields, string>
                                                       {
                                                           {MarketingOrganSearchFields.Id,"MarketingOrgan.ID"},
                                                           {MarketingOrganSearchFields.ContainChild,"ContainChild"},
                                                           {MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"},
                                                       };

            // Both bounds stay empty when the createdate item is absent or has no value, and each
            // later date condition is built only for the bounds that are set.
            string beginTime = string.Empty;
            string endTime = string.Empty;

            if (sqlContext.SearchPlanInfo.SearchPlanItems["createdate"] != null)
            {
                if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].BeginValue))
                {
                    // Escaped here because the value is pasted directly into join conditions and
                    // formula text below.
                    beginTime = EscapeSqlValue(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].BeginValue);
                }
                if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].EndValue))
                {
                    // Appending 23:59:59 makes the end day inclusive: an end value for day D
                    // becomes 'D 23:59:59', so details created at any time on D pass the <= tests.
                    endTime = EscapeSqlValue(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].EndValue) + " 23:59:59";
                }
            }
            // Branch one, the movements inside the window. The builder already starts with Select,
            // which is why only this branch appends its select text without one.
            StringBuilder sbSql = new StringBuilder("Select ");
            // Zeroing the opening and balance aggregates leaves this branch carrying only the
            // per-type movement sums.
            string integralForOpenSql = sqlResult.SelectSql.Replace("sum( Member.OpenIntegral )", "0").Replace("sum( Member.BalanceIntegral )", "0");
            string integralForOpenJoinOnSql = string.Empty;
            // Chooses the window condition: both bounds give a closed range, a single bound gives
            // a one-sided test, and no bound gives no condition.
            if (!string.IsNullOrEmpty(beginTime) && !string.IsNullOrEmpty(endTime))
            {
                integralForOpenJoinOnSql = @"(createdate>='" + beginTime + "' and createdate<='" + endTime + "')";
            }
            else
            {
                if (!string.IsNullOrEmpty(beginTime))
                {
                    integralForOpenJoinOnSql = @"(createdate>='" + beginTime + "')";
                }
                else if (!string.IsNullOrEmpty(endTime))
                {
                    integralForOpenJoinOnSql = @"(createdate<='" + endTime + "')";
                }
            }
            // JoinSql carries the {0} placeholders of the derived tables from
            // GetFieldsAndLeftTablesMapping. Formatting puts the same ' and (...)' condition into
            // every one of them, or clears the placeholders when no date is set.
            integralForOpenJoinOnSql = string.IsNullOrEmpty(integralForOpenJoinOnSql) ? string.Format(sqlResult.JoinSql, string.Empty) : string.Format(sqlResult.JoinSql, " and " + integralForOpenJoinOnSql);

            sbSql.Append(integralForOpenSql).Append(" ").Append(integralForOpenJoinOnSql).Append(" ").Append(sqlResult.WhereSql).Append(ReportSqlBuilder.GetSearchWhereSQL(searchDict, sqlContext.SearchPlanInfo, "Member.idmarketingorgan")).Append(sqlResult.DataAuthSql).Append(" Group by ").Append(sqlResult.GroupBySql);
            // UNION ALL keeps all three rows a group gets. Each branch zeroes the columns owned by
            // the others, so when the final query sums them, every column's value comes from
            // exactly one branch.
            sbSql.Append("\n UNION ALL \n");

            // Branch two, the opening integral: every movement aggregate and the balance are
            // zeroed, leaving only sum( Member.OpenIntegral ).
            string memberIntegralSqlForBanlance = sqlResult.SelectSql.Replace("sum( MemberRetail.Integral )", "0").
                Replace("sum( MemberStorage.Integral )", "0").
                Replace("sum( MemberAdjust.Integral )", "0").
                Replace("sum( MemberIntegralForGift.Integral )", "0").
                Replace("sum( MemberIntegralSteadCash.Integral )", "0").
                Replace("sum( MemberIntegralForStorage.Integral )", "0").
                Replace("sum( MemberIntegralClear.Integral )", "0").
                Replace("sum( Member.BalanceIntegral )", "0").                
                Replace("sum( ProjectStorage.Integral )", "0");
            // Without a begin bound the stored Member.OpenIntegral stands. With one, it becomes
            // the stored opening plus the MemberRetail, MemberAdjust, MemberStorage and
            // ProjectStorage sums, minus the MemberIntegralForGift, MemberIntegralSteadCash,
            // MemberIntegralForStorage and MemberIntegralClear sums. All of these cover only
            // details created before the begin bound. Example: a stored opening of 100, with 50
            // MemberRetail and 20 MemberIntegralForGift before the bound, gives 100 + 50 - 20 =
            // 130.
            memberIntegralSqlForBanlance = string.IsNullOrEmpty(beginTime) ? memberIntegralSqlForBanlance :
                memberIntegralSqlForBanlance.Replace("sum( Member.OpenIntegral )",
                                                     @"sum(isnull(Member.OpenIntegral,0)) +sum(isnull(MemberRetail.integral,0)) + sum(isnull(MemberAdjust.integral,0)) +sum(isnull(MemberStorage.integral,0))+sum(isnull(ProjectStorage.integral,0))- sum(isnull(MemberIntegralForGift.integral,0))- sum(isnull(MemberIntegralSteadCash.integral,0))- sum(isnull(MemberIntegralForStorage.integral,0))- sum(isnull(MemberIntegralClear.integral,0))");
            string memberIntegralSqlForBanlanceJoinOnSql = string.Empty;
            if (!string.IsNullOrEmpty(beginTime))
            {
                // Strict < so that a detail stamped exactly at the begin bound counts as a window
                // movement in branch one rather than toward the opening here.
                memberIntegralSqlForBanlanceJoinOnSql = @"(createdate<'" + beginTime + "')";
            }
            // Uses the hand-built join text instead of sqlResult.JoinSql, because this branch
            // needs a date condition different from the one branch one placed in JoinSql.
            memberIntegralSqlForBanlanceJoinOnSql = string.IsNullOrEmpty(memberIntegralSqlForBanlanceJoinOnSql) ? GetAllLeftJoin(string.Empty) : GetAllLeftJoin(" and " + memberIntegralSqlForBanlanceJoinOnSql);

            // Reuses the same where, marketing organ, data-permission and group-by pieces as
            // branch one, so all branches yield identical grouping columns and the union lines up.
            sbSql.Append("Select ").Append(memberIntegralSqlForBanlance).Append(" ").Append(memberIntegralSqlForBanlanceJoinOnSql).Append(" ").Append(sqlResult.WhereSql).Append(ReportSqlBuilder.GetSearchWhereSQL(searchDict, sqlContext.SearchPlanInfo, "Member.idmarketingorgan")).Append(sqlResult.DataAuthSql).Append(" Group by ").Append(sqlResult.GroupBySql);
            sbSql.Append("\n UNION ALL \n");

            // Branch three, the closing integral: every movement aggregate and the opening are
            // zeroed, leaving only sum( Member.BalanceIntegral ).
            string memberGatherIntegralSql = sqlResult.SelectSql.Replace("sum( Member.OpenIntegral )", "0").
                Replace("sum( MemberRetail.Integral )", "0").
                Replace("sum( MemberStorage.Integral )", "0").
                Replace("sum( MemberAdjust.Integral )", "0").
                Replace("sum( MemberIntegralForGift.Integral )", "0").
                Replace("sum( MemberIntegralSteadCash.Integral )", "0").
                Replace("sum( MemberIntegralForStorage.Integral )", "0").
                Replace("sum( MemberIntegralClear.Integral )", "0").
                Replace("sum( ProjectStorage.Integral )", "0");
            // Without an end bound the stored Member.BalanceIntegral stands. With one, it is
            // rebuilt with the same formula as the opening, over details created up to and
            // including the end bound.
            memberGatherIntegralSql = string.IsNullOrEmpty(endTime) ? memberGatherIntegralSql : memberGatherIntegralSql.Replace("sum( Member.BalanceIntegral )",
                          @"sum(isnull(Member.OpenIntegral,0)) +sum(isnull(MemberRetail.integral,0)) + sum(isnull(MemberAdjust.integral,0)) +sum(isnull(MemberStorage.integral,0))+sum(isnull(ProjectStorage.integral,0))- sum(isnull(MemberIntegralForGift.integral,0))- sum(isnull(MemberIntegralSteadCash.integral,0))- sum(isnull(MemberIntegralForStorage.integral,0))- sum(isnull(MemberIntegralClear.integral,0))");
            string memberGatherIntegralSqlJoinOnSql = string.Empty;
            if (!string.IsNullOrEmpty(endTime))
            {
                memberGatherIntegralSqlJoinOnSql = @"(createdate<='" + endTime + "')";
            }
            memberGatherIntegralSqlJoinOnSql = string.IsNullOrEmpty(memberGatherIntegralSqlJoinOnSql) ? GetAllLeftJoin(string.Empty) : GetAllLeftJoin(" and " + memberGatherIntegralSqlJoinOnSql);

            sbSql.Append("Select ").Append(memberGatherIntegralSql).Append(" ").Append(memberGatherIntegralSqlJoinOnSql).Append(" ").Append(sqlResult.WhereSql).Append(ReportSqlBuilder.GetSearchWhereSQL(searchDict, sqlContext.SearchPlanInfo, "Member.idmarketingorgan")).Append(sqlResult.DataAuthSql).Append(" Group by ").Append(sqlResult.GroupBySql);
            // Each statement below runs on a session obtained from
            // DBSessionFactory.getUserCtrlTranSession, so the drop and the select-into are issued
            // as separate executions.
            var tempDS = DBSessionFactory.getUserCtrlTranSession();
            // The temp table name is a T_ME_ prefix plus the context's DbTempTableName, so
            // repeated runs for one context overwrite the same table.
            string dbTempTableName = "T_ME_" + ((ReportSqlContext)this.sqlContext).DbTempTableName;
            tempDS = DBSessionFactory.getUserCtrlTranSession();
            // Drops the table only when sysobjects lists it as a user table. On a first run there
            // is nothing to drop and the statement does nothing before SELECT INTO creates the
            // table.
            tempDS.execute(" if exists (select name from sysobjects where id = object_id(N'" + dbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + dbTempTableName);

            tempDS = DBSessionFactory.getUserCtrlTranSession();
            // Wraps the whole union in the derived table t so the filter below can address branch
            // columns by alias.
            string tempWhere = " select * from (" + sbSql.ToString() + ") t ";
            string conditionSql = string.Empty;
            // Sums every integral column the report actually selects, tested against the original
            // SelectSql rather than the edited branch text, with isnull counting missing values as
            // 0. The t.* names used here are the aliases the select list must give those columns.
            conditionSql = (sqlResult.SelectSql.Contains("Member.OpenIntegral") ? "+isnull(t.OpenIntegral,0) " : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberRetail.Integral") ? "+isnull(t.TotalRetailIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberStorage.Integral") ? "+isnull(t.StorageIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("ProjectStorage.Integral") ? "+isnull(t.ProjectStorageIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberAdjust.Integral") ? "+isnull(t.MemberAdjustIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberIntegralForGift.Integral") ? "+isnull(t.IntegralForGiftIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberIntegralSteadCash.Integral") ? "+isnull(t.SteadCashIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberIntegralForStorage.Integral") ? "+isnull(t.MemberIntegralForStorageIntegral,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("MemberIntegralClear.Integral") ? "+isnull(t.IntegralClear,0)" : string.Empty) +
                               (sqlResult.SelectSql.Contains("Member.BalanceIntegral") ? "+isnull(t.BalanceIntegral,0)" : string.Empty);
            if (!string.IsNullOrEmpty(conditionSql))
            {
                // Substring(1) drops the leading plus. With only the opening and balance selected
                // this gives where (isnull(t.OpenIntegral,0) +isnull(t.BalanceIntegral,0))!=0,
                // which discards union rows whose selected columns add up to zero. With no such
                // column selected, no filter is added.
                conditionSql = "where (" + conditionSql.Substring(1) + ")!=0";
                tempWhere = tempWhere + conditionSql;
            }
            // SELECT INTO creates the temp table with the columns of the filtered union, so its
            // column names are the select-list aliases.
            string sql = " select * into " + dbTempTableName + " from (" + tempWhere + ") temptable ";

            // The string returned below reads from the table this statement fills, so the report
            // query depends on this execution having run first.
            tempDS.execute(sql);

            ((ReportSqlContext)sqlContext).SpecialFields.Clear();
            // After clearing the context's special fields, the context is converted to an
            // AccountReportSqlContext and interpreted a second time. This second result supplies
            // the select and group-by that aggregate the temp table instead of the base tables.
            var sumSqlResult = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext));
            StringBuilder sb = new StringBuilder("select ");
            var tempSumSqlSelect = sumSqlResult.SelectSql;
            // When the base select summed MemberIntegralClear.Integral but the regenerated select
            // lacks sum( IntegralClear ), that aggregate is appended so the column still reaches
            // the result.
            if (sqlResult.SelectSql.Contains("MemberIntegralClear.Integral") && !sumSqlResult.SelectSql.Contains("sum( IntegralClear )"))
            {
                tempSumSqlSelect += ",sum( IntegralClear ) as IntegralClear";
            }

            // Grouping the temp table by the group-by columns collapses the three branch rows of
            // each group into one row holding opening, movements and closing.
            sb.Append(tempSumSqlSelect + " from " + dbTempTableName);
            sb.Append(" group by " + sumSqlResult.GroupBySql);
            return sb.ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. A null input returns null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Installs the report table mappings and data-permission mappings on the inherited
        /// sqlContext field, which GetReportSql reads later. The query context c is not read here.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {

            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }
        /// <summary>
        /// Each key is a table alias. Member is the root the query starts from (' from ', flagged
        /// True), and every other entry left joins to Member. Keys compare case-insensitively under
        /// the current culture.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            // Each derived table sums integral per member for one integraltype code (two for
            // MemberRetail), limited to details whose integralstate is null or 189. Each also
            // keeps a {0} placeholder that GetReportSql fills with the createdate condition
            // through sqlResult.JoinSql.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
                       {
                           {
                               "Member", ReportSqlBuilder.GetLeftTableMapping(
                                             " AA_DR_Member ", " from ",
                                             string.Empty,
                                             string.Empty,
                                             "True")
                           },
                           {
                               "MemberType", ReportSqlBuilder.GetLeftTableMapping(
                                                 " AA_DR_MemberType ", " Left join ",
                                                 " Member ",
                                                 " Member.idmembertype = MemberType.id", "false")
                           },
                           {
                               "OpenCardStore", ReportSqlBuilder.GetLeftTableMapping(
                                                    " AA_DR_Store ", " Left join ",
                                                    " Member ",
                                                    " Member.idstore = OpenCardStore.id", "false")
                           },
                           {
                               "MemberRetail", ReportSqlBuilder.GetLeftTableMapping(
                                                   @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype in (1639,2119) and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                   "Member",
                                                   "Member.id= MemberRetail.idmember", "false")
                           },
                           {
                               "MemberAdjust", ReportSqlBuilder.GetLeftTableMapping(
                                                   @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='1640' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                   "Member",
                                                   "Member.id= MemberAdjust.idmember", "false")
                           },
                           {
                               "MemberIntegralForGift", ReportSqlBuilder.GetLeftTableMapping(
                                                            @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='1642' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                            "Member",
                                                            "Member.id= MemberIntegralForGift.idmember", "false")
                           },
                           {
                               "MemberIntegralClear", ReportSqlBuilder.GetLeftTableMapping(
                                                          @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='1641' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                          "Member",
                                                          "Member.id= MemberIntegralClear.idmember", "false")
                           },
                           {
                               "MemberIntegralSteadCash", ReportSqlBuilder.GetLeftTableMapping(
                                                              @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='1692' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                              "Member",
                                                              "Member.id= MemberIntegralSteadCash.idmember", "false")
                           },
                           {
                               "MemberIntegralForStorage", ReportSqlBuilder.GetLeftTableMapping(
                                                           @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='2118' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                               "Member",
                                                               "Member.id= MemberIntegralForStorage.idmember", "false")
                           },                           
                           {
                               "MemberStorage", ReportSqlBuilder.GetLeftTableMapping(
                                                   @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='2120' and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                   "Member",
                                                   "Member.id= MemberStorage.idmember", "false")
                           },
                           {
                               "ProjectStorage", ReportSqlBuilder.GetLeftTableMapping(
                                                   @" (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='56764'  and (integralstate IS NULL OR integralstate=189) {0} group by idmember) ", @" left join ",
                                                   "Member",
                                                   "Member.id= ProjectStorage.idmember", "false")
                           },
                           {
                               "MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping(
                                                            "AA_MarketingOrgan", "left join",
                                                            "Member",
                                                            "MarketingOrgan.id=Member.IdMarketingOrgan", "false")
                           },
                       };


        }

        /// <summary>
        /// Returns a new, empty dictionary on every call.
        /// </summary>
        private Dictionary<string, string> GetSpecialFields()
        {
            return new Dictionary<string, string>
                       {                          
                       };
        }


        /// <summary>
        /// Hand-built from-and-join clause for the same aliases as GetFieldsAndLeftTablesMapping,
        /// letting the opening and closing branches use their own createdate condition. replaceSQL
        /// fills {0} in every derived table, format arguments 1 to 8 supply the integraltype codes,
        /// and the ProjectStorage code is written inline. Unlike the mapping, these derived tables
        /// test integraltype only, and MarketingOrgan joins AA_MarketingOrgan_Ext. Aliases must
        /// stay equal to those in SelectSql, or the replaced aggregates would name unknown tables.
        /// </summary>
        private string GetAllLeftJoin(string replaceSQL)
        {
            return string.Format("  from  AA_DR_Member  as Member\r\n" +
" Left join  AA_DR_MemberType  as MemberType on  Member.idmembertype = MemberType.id \r\n" +
" Left join  AA_DR_Store  as OpenCardStore on  Member.idStore = OpenCardStore.id\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where (integraltype='{1}' or integraltype='{2}') {0} group by idmember)  as MemberRetail on Member.id= MemberRetail.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{3}' {0} group by idmember)  as MemberStorage on Member.id= MemberStorage.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{4}' {0} group by idmember)  as MemberAdjust on Member.id= MemberAdjust.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{5}' {0} group by idmember)  as MemberIntegralForGift on Member.id= MemberIntegralForGift.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{6}' {0} group by idmember)  as MemberIntegralSteadCash on Member.id= MemberIntegralSteadCash.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{7}' {0} group by idmember)  as MemberIntegralForStorage on Member.id= MemberIntegralForStorage.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='{8}' {0} group by idmember)  as MemberIntegralClear on Member.id= MemberIntegralClear.idmember\r\n" +
" left join  (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails where integraltype='56764' {0} group by idmember)  as ProjectStorage on Member.id= ProjectStorage.idmember\r\n" +
"left join AA_MarketingOrgan_Ext as MarketingOrgan on MarketingOrgan.id=Member.IdMarketingOrgan ", replaceSQL, "1639", "2119", "2120", "1640", "1642", "1692", "2118", "1641");
        }

        /// <summary>
        /// Names the column each data-permission dimension is checked against: MemberDTO uses
        /// Member.id and StoreDTO uses Member.idStore.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string> { { "MemberDTO", "Member.id" }, { "StoreDTO", "Member.idStore" } };
        }

        #region 报表穿透

        /// <summary>
        /// Drill-through entry point. Returns SQL selecting the ids of the detail rows behind a
        /// report cell, and passes the raw date bounds in DetailIDSqlOfDict for the target report.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // Used to look up the id of the DocPostStates value '03', which is embedded in the
            // storage detail queries below.
            IEnumService svr = ServiceFactory.getService<IEnumService>();
            ReportSqlContext sqlContext = InitReportSqlContextForAssociate(c);
            // Drill-through uses the smaller link mapping, so its generated where clause can
            // reference only Member, MemberType and MarketingOrgan.
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLinkFieldsAndLeftTablesMapping();
            string whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            string mainEntity = sqlContext.ReportSolution.ReportTemplate.MainEntity;

            // Unlike GetReportSql, the bounds are kept unescaped here. They are escaped only where
            // placed into SQL, and the raw values go into DetailIDSqlOfDict.
            string beginTime = string.Empty;
            string endTime = string.Empty;
            string joinSql = string.Empty;

            if (sqlContext.SearchPlanInfo.SearchPlanItems["createdate"] != null)
            {
                if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].BeginValue))
                {
                    beginTime = sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].BeginValue;
                }
                if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].EndValue))
                {
                    endTime = sqlContext.SearchPlanInfo.SearchPlanItems["createdate"].EndValue + " 23:59:59";
                }
            }
            // joinSql keeps a {0} placeholder for the date column, because each detail report
            // below filters on a different column.
            if (!string.IsNullOrEmpty(beginTime) && !string.IsNullOrEmpty(endTime))
            {
                joinSql = " and ({0}>='" + EscapeSqlValue(beginTime) + "' and {0}<='" + EscapeSqlValue(endTime) + "')";
            }
            else
            {
                if (!string.IsNullOrEmpty(beginTime))
                {
                    joinSql = " and ({0}>='" + EscapeSqlValue(beginTime) + "')";
                }
                else if (!string.IsNullOrEmpty(endTime))
                {
                    joinSql = " and ({0}<='" + EscapeSqlValue(endTime) + "')";
                }
            }
            //因为按变动类型设计的id，所以生成的sql需要更换
            string detailIDSql = string.Format(" select id from {0} {1} {2}", sqlContext.FieldsAndLeftTablesMappingInfo[mainEntity]["RealTable"], mainEntity, whereSql);


            // The three named detail reports replace the default id query, which selects ids from
            // the main entity's real table without any date condition. Each builds its own joins
            // and applies the date window to its own date column; any other report name keeps the
            // default.
            if (sqlContext.QueryString["ReportName"].Equals("ME_IntegralForStorageDetailRpt", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(joinSql))
                {
                    // Fills the placeholder with the voucher date, so ' and ({0}>='x')' becomes '
                    // and (IntegralForStorage.voucherdate>='x')'.
                    joinSql = string.Format(joinSql, "IntegralForStorage.voucherdate");
                }
                sqlContext.FieldsAndLeftTablesMappingInfo = GetLinkFieldsAndLeftTablesMapping();
                string joinWhereSql = ReportSqlBuilder.GetWhereSql(sqlContext) + joinSql;
                // Selects detail-line ids joined to their header, member and member type, keeping
                // only headers whose voucherstate is '189'.
                detailIDSql = "select IntegralForStorageDetailDTO.id from ME_IntegralForStorage_b as IntegralForStorageDetailDTO\r\n" +
                "                left join  ME_IntegralForStorage as IntegralForStorage on IntegralForStorageDetailDTO.idIntegralForStorageDTO=IntegralForStorage.id\r\n" +
                "                left join  AA_DR_Member as Member on IntegralForStorageDetailDTO.idmember=Member.id\r\n" +
                "                left join AA_DR_MemberType as MemberType on MemberType.id=Member.idmemberType " + joinWhereSql + " and IntegralForStorage.voucherstate='189'";
            }
            else if (sqlContext.QueryString["ReportName"].Equals("ME_MemberStorageDetailRpt", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(joinSql))
                {
                    // Member storage details take the window on their audit date.
                    joinSql = string.Format(joinSql, "MemberStorage.auditeddate");
                }
                sqlContext.FieldsAndLeftTablesMappingInfo = GetLinkFieldsAndLeftTablesMapping();
                string joinWhereSql = ReportSqlBuilder.GetWhereSql(sqlContext) + joinSql;
                // The DocPostStates id is resolved at call time and placed beside '637' in the
                // poststate list of the member join condition.
                detailIDSql = "SELECT MemberStorage.id\r\n" +
                "                        FROM   ME_MemberStorage AS MemberStorage\r\n" +
                "                               LEFT JOIN AA_DR_Member AS Member\r\n" +
                "                                 ON MemberStorage.idintegralmember = Member.id and MemberStorage.poststate in('637','" + svr.getEnumValue("DocPostStates", "03").Id + "')\r\n" +
                "                               LEFT JOIN AA_DR_MemberType AS MemberType\r\n" +
                "                                 ON MemberType.id = Member.idmemberType " + joinWhereSql;

            }
            else if (sqlContext.QueryString["ReportName"].Equals("ME_StoredValueOfProjectDetailsRpt", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(joinSql))
                {
                    // Project storage details also take the window on their audit date.
                    joinSql = string.Format(joinSql, "ProjectStorage.auditeddate");
                }
                sqlContext.FieldsAndLeftTablesMappingInfo = GetLinkFieldsAndLeftTablesMapping();
                string joinWhereSql = ReportSqlBuilder.GetWhereSql(sqlContext) + joinSql;
                detailIDSql = "SELECT ProjectStorage.id\r\n" +
                "                        FROM   ME_ProjectStorage AS ProjectStorage\r\n" +
                "                               LEFT JOIN AA_DR_Member AS Member\r\n" +
                "                                 ON ProjectStorage.IdMember = Member.id --and ProjectStorage.poststate in('637','" + svr.getEnumValue("DocPostStates", "03").Id + "')\r\n" +
                "                               LEFT JOIN AA_DR_MemberType AS MemberType\r\n" +
                "                                 ON MemberType.id = Member.idmemberType " + joinWhereSql;

            }
            // DetailIDSqlOfDict starts empty and receives only the bounds that were set; endValue
            // carries the appended 23:59:59.
            var reportAssociateResult = new ReportAssociateResult { DetailIDSql = detailIDSql };
            reportAssociateResult.DetailIDSqlOfDict = new Ufida.T.BAP.Base.DataStructure.SerializableDictionary<string, string>();
            if (!string.IsNullOrEmpty(beginTime))
            {
                reportAssociateResult.DetailIDSqlOfDict.Add("beginValue", beginTime);
            }
            if (!string.IsNullOrEmpty(endTime))
            {
                reportAssociateResult.DetailIDSqlOfDict.Add("endValue", endTime);
            }
            return reportAssociateResult;
        }

        /// <summary>
        /// Link mapping used for drill-through where clauses: Member as the root with MemberType
        /// and MarketingOrgan left joined, without the integral derived tables of the report
        /// mapping.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLinkFieldsAndLeftTablesMapping()
        {
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
                       {
                           {
                               "Member", ReportSqlBuilder.GetLeftTableMapping(
                                             " AA_DR_Member ", " from ",
                                             string.Empty,
                                             string.Empty,
                                             "True")
                           },
                           {
                               "MemberType", ReportSqlBuilder.GetLeftTableMapping(
                                                 " AA_DR_MemberType  ", " left join ",
                                                 "Member",
                                                 "Member.idmembertype=MemberType.id", "false")
                           },
                           {
                               "MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping(
                                                            "AA_MarketingOrgan", "left join",
                                                            "Member",
                                                            "MarketingOrgan.id=Member.IdMarketingOrgan", "false")
                           },
                       };
        }
        #endregion
    }
}
