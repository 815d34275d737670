/*
 * Builds the SQL for a summary report of member integral changes, picking one of two strategies
 * with NotOnlySearchMember. When the grouping or search touches date, store, department, store
 * type or marketing organ, it re-points the shared sqlContext at one source table after another
 * (retail, gift, storage, sale and member storage records) and asks the report interpreter for
 * each part's select, join, where and group by text. It then joins the parts with UNION ALL,
 * copies them into a temp table and returns a grouped select over that table. Otherwise it starts
 * from the member table and left-joins per-member sum subqueries, filling their text placeholders
 * with date, data-auth and marketing organ filters. InitReportSqlContext sets the starting mapping
 * with the same test, ExecuteAssociate builds drill-down detail id SQL, and InitColumn toggles two
 * columns by a matching test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Dal;
using Ufida.T.DR.Base;
using Ufida.T.ME.DTO;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 零售积分变化汇总表
    /// </summary>
    public class IntegralChangeSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Used only by InitColumn to write the display flags of the AdjustIntegral and
        /// ClearIntegral columns into the report solution.
        /// </summary>
        private IReportService reportService = ServiceFactory.getService<IReportService>();
        /// <summary>
        /// Used only by OnlyMember to load the user's current search plan for this report.
        /// </summary>
        private Ufida.T.EAP.QueryExt.Interface.ISearchService searchService = ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();
        /// <summary>
        /// The incoming sqlResult was interpreted from the mapping and special fields set in
        /// InitReportSqlContext, which picks its branch with the same NotOnlySearchMember test used
        /// below. The union branch reuses sqlResult only for its first part and then overwrites
        /// sqlContext's mapping, data-auth mapping and special fields before each later part, so
        /// those changes remain on the context after this method returns.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Maps the three marketing organ search fields to their search item names;
            // ReportSqlBuilder.GetSearchWhereSQL turns the chosen items into a filter on whichever
            // column name is passed to it.
            Dictionary<MarketingOrganSearchFields, string> marketingOrganMapping = new Dictionary<MarketingOrganSearchFields, string>
                {
                    { MarketingOrganSearchFields.IDMarketingOrgan, "MarketingOrgan.ID" },
                    { MarketingOrganSearchFields.ContainChild, "ContainChild" },
                    { MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild" }
                };
            // Department search value, kept only when the Department.ID item exists and its begin
            // value is not empty.
            var searchItemsCol = this.sqlContext.SearchPlanInfo.SearchPlanItems;
            string newDepartmentsVal = string.Empty;
            if (searchItemsCol["Department.ID"] != null && searchItemsCol["Department.ID"].BeginValue != string.Empty)
            {
                newDepartmentsVal = searchItemsCol["Department.ID"].BeginValue;
            }
            string conditionDepartmentsVal = string.Empty;
            // The descendant-department condition is built only when a department value exists and
            // at least one of the Store.code, Store.name or Store.StoreType items is present in
            // the plan. In that case GetWhereSql clears the interpreter's own department predicate
            // in the gift, storage and member storage parts, and this string is appended in its
            // place.
            if (newDepartmentsVal != string.Empty)
            {
                if (this.sqlContext.SearchPlanItems["Store.code"] != null || this.sqlContext.SearchPlanItems["Store.name"] != null || this.sqlContext.SearchPlanItems["Store.StoreType"] != null)
                {
                    // Expands the chosen departments through AA_ParentDepartment to every IDSon
                    // row whose IDParent is in the list. For example, a value of 3,7 becomes "in
                    // ('3','7')" after ToSqlInList.
                    conditionDepartmentsVal = " and Department.ID in (select IDSon from AA_ParentDepartment where IDParent in (" + ToSqlInList(newDepartmentsVal) + ")) ";
                }
            }

            // True when any date, store, department, store type or marketing organ grouping or
            // search value is in use; the union-and-temp-table strategy is needed then.
            if (NotOnlySearchMember(sqlContext))
            {
                //组成查询条件语句
                var marketingOrganSql = new StringBuilder(" ");
                // The organ filter is built once against Header.idmarketingorgan. The gift,
                // storage and member storage parts rewrite it to Maker.idmarketingorgan, because
                // those headers reach their organ through the maker user, while the retail and
                // sale parts use it unchanged.
                marketingOrganSql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganMapping, sqlContext.SearchPlanInfo, "Header.idmarketingorgan"));
                StringBuilder sbMemberAndStore = new StringBuilder("Select ");
                sbMemberAndStore.Append(sqlResult.SelectSql);
                sbMemberAndStore.Append(sqlResult.JoinSql);
                // First part: retail records with a member and consume type '2127'. With
                // isClearDepartment false and isSearchStore true, GetWhereSql moves the department
                // and store predicates to the end of the where text instead of dropping them.
                sbMemberAndStore.Append(GetWhereSql(sqlResult.WhereSql, false, true) + marketingOrganSql.ToString() + @" and Header.idmember is not null 
                         and Header.consumetype='2127' ");
                if (conditionDepartmentsVal != string.Empty)
                {
                    sbMemberAndStore.Append(conditionDepartmentsVal);
                }
                sbMemberAndStore.Append(sqlResult.DataAuthSql);
                sbMemberAndStore.Append(" group by " + sqlResult.GroupBySql);
                // Drops groups where both the integral and SteadCashIntegral sums are zero.
                sbMemberAndStore.Append(" having (sum( isnull(Header.integral,0) )!=0 or sum( isnull(Header.SteadCashIntegral,0) )!=0) ");
                

                #region 赠送部分
                // Gift part. Every part must produce columns in the same order for UNION ALL, so
                // columns that this source does not supply are forced to the literal 0 through
                // special fields.
                sbMemberAndStore.Append("\n UNION ALL \n");
                // The mapping and special fields set here stay on sqlContext for the next
                // interpreter call, which is why every later part resets all three before calling
                // it again.
                sqlContext.FieldsAndLeftTablesMappingInfo = GetGiftFieldsAndLeftTablesMapping();
                sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
                // Clearing first removes the previous part's overrides, so only the four zeroed
                // columns below apply to this interpreter call.
                sqlContext.SpecialFields.Clear();
                sqlContext.SpecialFields.Add("Integral", "0");
                sqlContext.SpecialFields.Add("SteadCashIntegral", "0");
                sqlContext.SpecialFields.Add("StorageIntegral", "0");
                sqlContext.SpecialFields.Add("ForStorageIntegral", "0");
                ReportSqlResult sqlResult1 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
                sbMemberAndStore.Append("select " + sqlResult1.SelectSql);
                sbMemberAndStore.Append(sqlResult1.JoinSql);
                // Maker is joined by hand only when an organ filter was produced and the
                // interpreter did not already join Maker (it joins it only when a selected column
                // needs it). Otherwise the rewritten Maker.idmarketingorgan filter would point at
                // a missing alias.
                if (marketingOrganSql.ToString().Contains("Header.idmarketingorgan") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("Maker"))
                {
                    sbMemberAndStore.Append("  left join (select IdMarketingOrgan,id from eap_user) Maker on Maker.id=Header.makerid ");
                }
                // isClearDepartment true replaces the interpreter's department in-list with 1=1
                // and leaves the store predicates in place; the descendant-department condition
                // below supplies the department filter instead. Only gift records with voucher
                // state '189' are counted.
                sbMemberAndStore.Append(GetWhereSql(sqlResult1.WhereSql, true, false) + marketingOrganSql.ToString().Replace("Header.idmarketingorgan", "Maker.idmarketingorgan") + " and Header.voucherstate='189' ");
                if (conditionDepartmentsVal != string.Empty)
                {
                    sbMemberAndStore.Append(conditionDepartmentsVal);
                }
                sbMemberAndStore.Append(sqlResult1.DataAuthSql);
                sbMemberAndStore.Append(" group by " + sqlResult1.GroupBySql);
                // Keeps only groups whose summed ThisTotalIntegral is non-zero.
                sbMemberAndStore.Append(" having sum( isnull(Header.ThisTotalIntegral,0) )!=0 ");
               
                #endregion

                #region 本期应发积分需要取主表数据
                // Storage part: its Header is a derived table of detail lines joined to their
                // header with voucher state '189', so each row carries the line's
                // forstorageintegral and idmember.
                sbMemberAndStore.Append("\n UNION ALL \n");
                sqlContext.FieldsAndLeftTablesMappingInfo = GetStorageFieldsAndLeftTablesMapping();
                sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
                sqlContext.SpecialFields.Clear();
                sqlContext.SpecialFields.Add("Integral", "0");
                sqlContext.SpecialFields.Add("SteadCashIntegral", "0");
                sqlContext.SpecialFields.Add("ThisTotalIntegral", "0");
                sqlContext.SpecialFields.Add("StorageIntegral", "0");
                ReportSqlResult sqlResult2 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
                sbMemberAndStore.Append("select " + sqlResult2.SelectSql);
                sbMemberAndStore.Append(sqlResult2.JoinSql);
                if (marketingOrganSql.ToString().Contains("Header.idmarketingorgan") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("Maker"))
                {
                    sbMemberAndStore.Append("  left join (select IdMarketingOrgan,id from eap_user) Maker on Maker.id=Header.makerid ");
                }
                sbMemberAndStore.Append(GetWhereSql(sqlResult2.WhereSql, true, false) + marketingOrganSql.ToString().Replace("Header.idmarketingorgan", "Maker.idmarketingorgan"));
                if (conditionDepartmentsVal != string.Empty)
                {
                    sbMemberAndStore.Append(conditionDepartmentsVal);
                }
                sbMemberAndStore.Append(sqlResult2.DataAuthSql);
                sbMemberAndStore.Append(" group by " + sqlResult2.GroupBySql);
                // Keeps only groups whose summed ForStorageIntegral is non-zero.
                sbMemberAndStore.Append("  having sum( isnull(Header.ForStorageIntegral,0) )!=0  ");
                #endregion

                // The sale part goes into its own builder. It is added when no store search item
                // exists, or when store items exist but none has a value. It is skipped when any
                // store value is set, because the sale mapping joins Store and StoreType on 1=2,
                // so its rows have no store and could not satisfy a store filter.
                StringBuilder sbMemberAndStoreSale = new StringBuilder(string.Empty);
                if (ISContainsStore(this.sqlContext))
                {
                    if (!ISContainsStoreVal(this.sqlContext))
                    {
                        sbMemberAndStoreSale.Append("\n UNION ALL \n");
                        sqlContext.FieldsAndLeftTablesMappingInfo = GetSaleFieldsAndLeftTablesMapping();
                        sqlContext.DataAuthFieldMapping = GetDataAuthFieldMappingForSale();
                        sqlContext.SpecialFields.Clear();
                        sqlContext.SpecialFields.Add("SteadCashIntegral", "0");
                        sqlContext.SpecialFields.Add("ThisTotalIntegral", "0");
                        sqlContext.SpecialFields.Add("ForStorageIntegral", "0");
                        sqlContext.SpecialFields.Add("StorageIntegral", "0");
                        // Only Integral is read from the retail row here, and the other four
                        // integral columns are zeroed.
                        sqlContext.SpecialFields.Add("Integral", "Header.integral");
                        ReportSqlResult sqlResult4 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
                        sbMemberAndStoreSale.Append("select " + sqlResult4.SelectSql);
                        sbMemberAndStoreSale.Append(sqlResult4.JoinSql);
                        // isSearchStore false strips the store predicates without re-adding them,
                        // since Store is never matched in this part. Consume type '2128' picks
                        // these rows, and no descendant-department condition is appended because
                        // the sale mapping joins Department straight from Header.iddepartment.
                        sbMemberAndStoreSale.Append(GetWhereSql(sqlResult4.WhereSql, false, false) + marketingOrganSql.ToString() + @" and Header.idmember is not null 
                         and Header.consumetype='2128' ");
                        sbMemberAndStoreSale.Append(sqlResult4.DataAuthSql);
                        // group by and having are appended only when the interpreter produced
                        // group columns, so an empty GroupBySql does not leave a bare "group by".
                        if (!string.IsNullOrEmpty(sqlResult4.GroupBySql))
                        {
                            sbMemberAndStoreSale.Append(" group by " + sqlResult4.GroupBySql);
                            sbMemberAndStoreSale.Append(" having sum( isnull(Header.integral,0) )!=0 ");
                        }
                    }
                }
                else
                {
                    // Same sale part as above, for the case where no store-related search item is
                    // present at all.
                    sbMemberAndStoreSale.Append("\n UNION ALL \n");
                    sqlContext.FieldsAndLeftTablesMappingInfo = GetSaleFieldsAndLeftTablesMapping();
                    sqlContext.DataAuthFieldMapping = GetDataAuthFieldMappingForSale();
                    sqlContext.SpecialFields.Clear();
                    sqlContext.SpecialFields.Add("SteadCashIntegral", "0");
                    sqlContext.SpecialFields.Add("ThisTotalIntegral", "0");
                    sqlContext.SpecialFields.Add("ForStorageIntegral", "0");
                    sqlContext.SpecialFields.Add("StorageIntegral", "0");
                    sqlContext.SpecialFields.Add("Integral", "Header.integral");
                    ReportSqlResult sqlResult22 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
                    sbMemberAndStoreSale.Append("select " + sqlResult22.SelectSql);
                    sbMemberAndStoreSale.Append(sqlResult22.JoinSql);
                    sbMemberAndStoreSale.Append(GetWhereSql(sqlResult22.WhereSql, false, false) + marketingOrganSql.ToString() + @" and Header.idmember is not null 
                         and Header.consumetype='2128' ");
                    sbMemberAndStoreSale.Append(sqlResult22.DataAuthSql);
                    if (!string.IsNullOrEmpty(sqlResult22.GroupBySql))
                    {
                        sbMemberAndStoreSale.Append(" group by " + sqlResult22.GroupBySql);
                        sbMemberAndStoreSale.Append(" having sum( isnull(Header.integral,0) )!=0 ");
                    }
                }
                // Appended after the storage part so it takes the same position in the union in
                // both branches; it adds nothing when the part was skipped.
                sbMemberAndStore.Append(sbMemberAndStoreSale.ToString());

                #region 本期发放积分部分
                // Member storage part. Its mapping joins Member on Header.idintegralmember, and
                // StorageIntegral takes Header.Integral while every other integral column is
                // zeroed.
                sbMemberAndStore.Append("\n UNION ALL \n");
                sqlContext.FieldsAndLeftTablesMappingInfo = GetMemberStorageFieldsAndLeftTablesMapping();
                sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
                sqlContext.SpecialFields.Clear();
                sqlContext.SpecialFields.Add("Integral", "0");
                sqlContext.SpecialFields.Add("SteadCashIntegral", "0");
                sqlContext.SpecialFields.Add("ThisTotalIntegral", "0");
                sqlContext.SpecialFields.Add("StorageIntegral", "Header.Integral");
                sqlContext.SpecialFields.Add("ForStorageIntegral", "0");
                ReportSqlResult sqlResult3 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
                sbMemberAndStore.Append("select " + sqlResult3.SelectSql);
                sbMemberAndStore.Append(sqlResult3.JoinSql);
                if (marketingOrganSql.ToString().Contains("Header.idmarketingorgan") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("Maker"))
                {
                    sbMemberAndStore.Append("  left join (select IdMarketingOrgan,id from eap_user) Maker on Maker.id=Header.makerid ");
                }
                // Requires an integral member and voucher state '189'; the organ filter is again
                // rewritten to the Maker alias.
                sbMemberAndStore.Append(GetWhereSql(sqlResult3.WhereSql, true, false) + marketingOrganSql.ToString().Replace("Header.idmarketingorgan", "Maker.idmarketingorgan") + " and Header.idintegralmember is not null ");
                sbMemberAndStore.Append(" and Header.voucherstate='189' ");
                if (conditionDepartmentsVal != string.Empty)
                {
                    sbMemberAndStore.Append(conditionDepartmentsVal);
                }
                sbMemberAndStore.Append(sqlResult3.DataAuthSql);
                sbMemberAndStore.Append(" group by " + sqlResult3.GroupBySql);
                // Keeps only groups whose summed Integral is non-zero.
                sbMemberAndStore.Append(" having sum( isnull(Header.Integral,0) )!=0 ");
                
                #endregion

                DBSessionFactory.getUserCtrlTranSession();
                // The temp table name is the context's DbTempTableName with the T_ME_ prefix.
                var tempTableName = "T_ME_" + sqlContext.DbTempTableName;
                // Drops a user table left over under the same name, so the select into below can
                // create it again on every run.
                DBSessionFactory.getUserCtrlTranSession().execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + tempTableName);
                // Runs the whole union once and stores its rows, so the returned SQL only has to
                // read the temp table.
                DBSessionFactory.getUserCtrlTranSession().execute(" select * into " + tempTableName + " from (" + sbMemberAndStore.ToString() + ") temptable ");
                sqlContext.SpecialFields.Clear();
                // Special fields are cleared and the context is converted to an account-report
                // context so the interpreter gives select and group by text that names the temp
                // table's columns rather than the source expressions.
                ReportSqlResult sqlResult4ForHaving = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext));
                StringBuilder sbMemberAndStoreNew = new StringBuilder("select ");
                // Regroups the unioned rows by the report's group columns, so a group found in
                // several parts ends up in one row.
                sbMemberAndStoreNew.Append(sqlResult4ForHaving.SelectSql + " from " + tempTableName);
                sbMemberAndStoreNew.Append(" group by " + sqlResult4ForHaving.GroupBySql);
                // Only the outer select is returned; it reads the temp table created above through
                // the user-controlled transaction session.
                return sbMemberAndStoreNew.ToString();
            }
            else 
            {
                // Member-only strategy: the from/join text comes from
                // GetMemberFieldsAndLeftTablesMapping and carries placeholders that are filled
                // below.
                StringBuilder sb = new StringBuilder("Select ");
                sb.Append(sqlResult.SelectSql);
                string fromJoinSql = sqlResult.JoinSql;
                string whereSql = sqlResult.WhereSql;
                // Data-auth fragments for the store and member columns, built with the archive
                // codes '601' and '607'; they replace the sqlidstoreformat and sqlidmemberformat
                // placeholders.
                string joinStoreDataAuthTableFormat = CommonFunctionHelper.GetArchivesAuth("Header.idstore", "601");
                string joinMemberDataAuthTableFormat = CommonFunctionHelper.GetArchivesAuth("Header.idmember", "607");
                // A single space by default, so the date placeholders vanish when no voucher date
                // condition exists.
                string voucherDateFormat = " ";
                string createDateFormat = " ";
                
                //组成查询条件语句
                var marketingOrganSql = ReportSqlBuilder.GetSearchWhereSQL(marketingOrganMapping, sqlContext.SearchPlanInfo, @"Header.idmarketingorgan");
         
                // When the interpreter put a VoucherDate condition in the outer where, the range
                // is moved into the per-member subqueries and removed from the outer query, which
                // is based on the member table.
                if (whereSql.Contains("VoucherDate"))
                {
                    // Default bounds used when the VoucherDate item or one of its ends is missing.
                    string beginVoucherDateVal = "1900/1/1 0:00:00";
                    string endVoucherDateVal = System.DateTime.MaxValue.ToString();
                    if (sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"] != null)
                    {
                        if(!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue))
                        {
                            // A day value d becomes "d 00:00:00", and an end value becomes "d
                            // 23:59:59", so the whole last day is inside the range.
                            beginVoucherDateVal = sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue+" 00:00:00";
                        }
                        if(!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].EndValue))
                        { 
                            endVoucherDateVal = sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].EndValue+" 23:59:59"; 
                        }
                    }
                    // Single quotes are doubled so each bound stays inside its N'...' literal.
                    beginVoucherDateVal = beginVoucherDateVal.Replace("'", "''");
                    endVoucherDateVal = endVoucherDateVal.Replace("'", "''");
                    
                    // Retail, gift, storage and member storage subqueries filter on voucherdate,
                    // while the integral detail subqueries (adjust, clear and for-storage) use
                    // createdate through the sqlcreatedateFormat placeholder. Both use CONVERT
                    // style 120.
                    voucherDateFormat = string.Format(" and Header.voucherdate >= CONVERT(DateTime, N'{0}',120)  AND Header.voucherdate <= CONVERT(DateTime, N'{1}',120)   ", beginVoucherDateVal, endVoucherDateVal);
                    createDateFormat = string.Format(" and Header.createdate >= CONVERT(DateTime, N'{0}',120)  AND Header.createdate <= CONVERT(DateTime, N'{1}',120)  ", beginVoucherDateVal, endVoucherDateVal);
                    // Turns each VoucherDate comparison into a test against a fixed far-future
                    // timestamp that holds for any other bound, and turns "VoucherDate IS NULL"
                    // into 1=1. The date range then applies only inside the subqueries.
                    whereSql = whereSql
                        .Replace("VoucherDate>=", "CONVERT(DateTime, N'9999-12-31 00:00:00',120) != ")
                        .Replace("VoucherDate<=", "CONVERT(DateTime, N'9999-12-31 00:00:00',120) != ")
                        .Replace("VoucherDate IS NULL", "1=1");
                }
                // Every placeholder is replaced, including when its value is just a space, so no
                // placeholder text reaches the database.
                fromJoinSql = fromJoinSql.Replace("sqlvoucherdateFormat", voucherDateFormat).Replace("sqlcreatedateFormat", createDateFormat);

                fromJoinSql = fromJoinSql.Replace("sqlidstoreformat", joinStoreDataAuthTableFormat);
                fromJoinSql = fromJoinSql.Replace("sqlidmemberformat", joinMemberDataAuthTableFormat);
                // The organ filter goes into the subqueries that carry sqlMarketingOrganFormat;
                // the adjust and clear subqueries have no such placeholder, so they are not
                // filtered by organ.
                fromJoinSql = fromJoinSql.Replace("sqlMarketingOrganFormat", marketingOrganSql);
                sb.Append(fromJoinSql);
                sb.Append(whereSql);
                sb.Append(" group by " + sqlResult.GroupBySql);
                // Starts from an always-false 1!=1 so that each selected integral column can add
                // one "or sum != 0" test. A group is kept when any selected integral sum is
                // non-zero.
                string havingClause = "  having  ( 1!=1 ";
                //首先过滤，对应的字段是否选择大于0.00或者可以打印出来，如果有一个存在，则满足查询条件，无需验证
                if (sqlResult.SelectSql.Contains("MemberIntegral.integral"))
                {
                    havingClause += " or Sum(isnull(MemberIntegral.integral,0)) !=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberSteadCashIntegral.SteadCashIntegral"))
                {
                    havingClause += " or Sum(isnull(MemberSteadCashIntegral.SteadCashIntegral,0))!=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberStorageIntegral.integral"))
                {
                    havingClause += " or Sum(isnull(MemberStorageIntegral.integral,0))!=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberThisTotalIntegral.ThisTotalIntegral"))
                {
                    havingClause += " or Sum(isnull(MemberThisTotalIntegral.ThisTotalIntegral,0))!=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberForStorageIntegral.integral"))
                {
                    havingClause += " or Sum(isnull(MemberForStorageIntegral.integral,0))!=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberAdjust.integral"))
                {
                    havingClause += " or Sum(isnull(MemberAdjust.integral,0))!=0 ";
                }
                if (sqlResult.SelectSql.Contains("MemberIntegralClear.integral"))
                {
                    havingClause += " or Sum(isnull(MemberIntegralClear.integral,0))!=0 ";
                }
                havingClause += " ) ";
                // If no integral column was selected, the clause still equals its starting text
                // and is left out, since "having (1!=1)" would drop every row. The comparison
                // depends on the exact spacing of the two pieces joined above.
                if (havingClause != "  having  ( 1!=1  ) ")
                {
                    sb.Append(havingClause);
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Chooses the starting mapping with the same test GetReportSql uses. In the union case the
        /// retail mapping is used and the three columns supplied by other parts are zeroed. In the
        /// member case each integral column is mapped to its per-member sum subquery alias.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            if (NotOnlySearchMember(this.sqlContext))
            {
                sqlContext.FieldsAndLeftTablesMappingInfo = GetRetailFieldsAndLeftTablesMapping();
                sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
                sqlContext.SpecialFields.Add("ThisTotalIntegral", "0");
                sqlContext.SpecialFields.Add("ForStorageIntegral", "0");
                sqlContext.SpecialFields.Add("StorageIntegral", "0");
            }
            else
            {
                sqlContext.FieldsAndLeftTablesMappingInfo = GetMemberFieldsAndLeftTablesMapping();
                sqlContext.SpecialFields.Add("Integral", "MemberIntegral.integral");
                sqlContext.SpecialFields.Add("SteadCashIntegral", "MemberSteadCashIntegral.SteadCashIntegral");
                sqlContext.SpecialFields.Add("ThisTotalIntegral", "MemberThisTotalIntegral.ThisTotalIntegral");
                sqlContext.SpecialFields.Add("AdjustIntegral", "MemberAdjust.integral");
                sqlContext.SpecialFields.Add("ClearIntegral", "MemberIntegralClear.integral");
                sqlContext.SpecialFields.Add("StorageIntegral", "MemberStorageIntegral.integral");
                sqlContext.SpecialFields.Add("ForStorageIntegral", "MemberForStorageIntegral.integral");
            }
            return sqlContext;
        }

        /// <summary>
        /// Splits a comma list, trims spaces and outer single quotes, drops empty entries and
        /// quotes each item with inner quotes doubled. For example, "a, 'b',,c" gives
        /// "'a','b','c'", and x'y gives 'x''y'.
        /// </summary>
        private static string ToSqlInList(string values)
        {
            var items = values.Split(',')
                .Select(v => v.Trim().Trim('\''))
                .Where(v => v.Length > 0)
                .Select(v => "'" + v.Replace("'", "''") + "'");
            return string.Join(",", items);
        }

        /// <summary>
        /// True when any search item whose column name contains the given text has a non-empty
        /// begin or end value. Because it matches substrings, several user-defined store columns
        /// share one check.
        /// </summary>
        private bool SearchPlanItemColUserDef(SearchPlanItemCollection searchPlanItemCols, string userdef)
        {
            foreach (var searchPlanItem in searchPlanItemCols)
            {
                if (searchPlanItem.SearchItem.ColumnName.Contains(userdef) && searchPlanItem.BeginValue != String.Empty)
                {
                    return true;
                }
                if (searchPlanItem.SearchItem.ColumnName.Contains(userdef) && searchPlanItem.EndValue != String.Empty)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false only when none of the five grouping columns is in use, none of the
        /// department, store code, store name, store type, user-defined store or marketing organ
        /// items has a value, and ContainChild is absent or "0". Any single one of these makes it
        /// true.
        /// </summary>
        private bool NotOnlySearchMember(ReportSqlContext sqlContext)
        {
            var groupColCollection = sqlContext.GroupColInfoCollection;
            var searchPlanItemsCol = sqlContext.SearchPlanItems;
            if (!groupColCollection.IsExistGroup("VoucherDate")
                && !groupColCollection.IsExistGroup("IDStore")
                && !groupColCollection.IsExistGroup("IDDepartment")
                && !groupColCollection.IsExistGroup("StoreType_name")
                && !groupColCollection.IsExistGroup("IDMarketingOrgan")
                && (searchPlanItemsCol["Department.ID"] == null || searchPlanItemsCol["Department.ID"].BeginValue == String.Empty)
                && (searchPlanItemsCol["Store.code"] == null || searchPlanItemsCol["Store.code"].BeginValue == String.Empty)
                && (searchPlanItemsCol["Store.code"] == null || searchPlanItemsCol["Store.code"].EndValue == String.Empty)
                && (searchPlanItemsCol["Store.name"] == null || searchPlanItemsCol["Store.name"].BeginValue == String.Empty)
                && !SearchPlanItemColUserDef(searchPlanItemsCol, "Store.priuserdef")
                && (searchPlanItemsCol["Store.StoreType"] == null || searchPlanItemsCol["Store.StoreType"].BeginValue == String.Empty)
                && (searchPlanItemsCol["MarketingOrgan.ID"] == null || searchPlanItemsCol["MarketingOrgan.ID"].BeginValue == String.Empty)
                && (searchPlanItemsCol["ContainChild"] == null || searchPlanItemsCol["ContainChild"].BeginValue == "0")
                )
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike SearchPlanItemColUserDef, this checks only whether a matching column is in the
        /// plan, not whether it has a value.
        /// </summary>
        private bool IsContainsUserdef(SearchPlanItemCollection searchPlanItemCols, string userdef)
        {
            foreach (var searchPlanItem in searchPlanItemCols)
            {
                if (searchPlanItem.SearchItem.ColumnName.Contains(userdef))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when any store-related search item is present in the plan, whether or not it holds
        /// a value.
        /// </summary>
        private bool ISContainsStore(ReportSqlContext sqlContext)
        {
            var searchPlanItemsCol = sqlContext.SearchPlanItems;
            if (searchPlanItemsCol["Store.code"] != null
                || searchPlanItemsCol["Store.StoreType"] != null
                || searchPlanItemsCol["Store.name"] != null
                || IsContainsUserdef(searchPlanItemsCol, "Store.priuserdef")
            )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when a store-related item actually holds a value. It checks both ends of
        /// Store.code, only the begin value of Store.StoreType and Store.name, and both ends of the
        /// user-defined store columns.
        /// </summary>
        private bool ISContainsStoreVal(ReportSqlContext sqlContext)
        {
            var searchPlanItemsCol = sqlContext.SearchPlanItems;
            if (searchPlanItemsCol["Store.code"] != null && searchPlanItemsCol["Store.code"].BeginValue != String.Empty)
            {
                return true;
            }
            if (searchPlanItemsCol["Store.code"] != null && searchPlanItemsCol["Store.code"].EndValue != String.Empty)
            {
                return true;
            }
            if (searchPlanItemsCol["Store.StoreType"] != null && searchPlanItemsCol["Store.StoreType"].BeginValue != String.Empty)
            {
                return true;
            }
            if (searchPlanItemsCol["Store.name"] != null && searchPlanItemsCol["Store.name"].BeginValue != String.Empty)
            {
                return true;
            }
            if (SearchPlanItemColUserDef(searchPlanItemsCol, "Store.priuserdef"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Pulls department and store predicates out of the interpreter's where text. The
        /// department pattern runs lazily from "(Department.ID in" to the first "')))", and the
        /// store pattern runs from "(Store." to the first "')". With isClearDepartment the
        /// department predicates simply become 1=1 and the text is returned. Otherwise the
        /// predicates are replaced in place by 1=1 and added back at the end, and the store ones
        /// are added back only when isSearchStore is set.
        /// </summary>
        private string GetWhereSql(string whereSql, bool isClearDepartment, bool isSearchStore)
        {
            System.Text.RegularExpressions.Regex regexForDepartment = new System.Text.RegularExpressions.Regex(@"\(Department.ID in[\s\S]*?'\)\)\)");
            if (isClearDepartment)
            {
                whereSql = regexForDepartment.Replace(whereSql, "1=1");
                return whereSql; 
            }
            System.Text.RegularExpressions.Regex regexForStore = new System.Text.RegularExpressions.Regex(@"\(Store.[\s\S]*?'\)");
            var matchForDepartment = regexForDepartment.Match(whereSql);
            var matchCollectionForStore = regexForStore.Matches(whereSql);
            string valForDepartment = string.Empty;
            string valForStore = string.Empty;
            //部门
            if(matchForDepartment.Success)
            {
                // The leading "1=1" lets each matched predicate be added with " and ", giving "
                // and (( 1=1 and <match>))" at the end of the where text.
                valForDepartment = " 1=1 " ;
                whereSql = regexForDepartment.Replace(whereSql, "1=1");
                valForDepartment += " and " + matchForDepartment.Value;
            }
            //门店
            if (matchCollectionForStore.Count > 0)
            {
                whereSql = regexForStore.Replace(whereSql, "1=1");
                valForStore = " 1=1 ";
                foreach (var matchmatchCollectionForStore in matchCollectionForStore)
                {
                    valForStore += " and " + matchmatchCollectionForStore.ToString();
                }
            }
            //拼接where子句
            if (!string.IsNullOrEmpty(valForDepartment))
            {
                whereSql += string.Format(" and (({0}))", valForDepartment);
            }
            // With isSearchStore false, the store predicates stay removed: they were already
            // replaced by 1=1 above and are not added back.
            if (!string.IsNullOrEmpty(valForStore)&isSearchStore)
            {
                whereSql += string.Format(" and (({0}))", valForStore);
            }
            return whereSql;
        }
        /// <summary>
        /// 获取零售单报表的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetRetailFieldsAndLeftTablesMapping()
        {
            // Retail mapping, used by InitReportSqlContext in the union case and by
            // ExecuteAssociate. Keys are aliases compared case-insensitively. Header on
            // AA_DR_MemberRetail is the only " from" entry and carries "True", and every other
            // entry names its parent alias and join condition.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Header",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"AA_DR_MemberRetail",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "Store",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"AA_DR_Store",
                          "left join",
                          "Header",
                          @"Store.id=Header.idstore",
                     "false")
                },
                {
                    "StoreType",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"(select * from eap_EnumItem where idEnum='391')",
                          "left join",
                          "Store",
                          "Store.storetype=StoreType.id",
                     "false")
                },
                {
                    "MarketingOrgan", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    "AA_MarketingOrgan",
                    "left join",
                    "Header",
                    "MarketingOrgan.id=Header.IdMarketingOrgan", "false")
                },
                {
                    "Member", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_Member  ",
                    " left join ",
                    "Header",
                    "Header.idmember=Member.id", "false")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "Department", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_Department  ",
                    " left join ",
                    "Store",
                    "Store.iddepartment=Department.id", "false")
                }
            };
        }
        /// <summary>
        /// 获取零售赠送单报表的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetGiftFieldsAndLeftTablesMapping()
        {
            // Gift mapping. It matches the retail one except that Header is ME_IntegralForGift and
            // MarketingOrgan is reached through Maker, the maker user from eap_user, rather than
            // from a column on Header.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Header",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"ME_IntegralForGift",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "Store",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"AA_DR_Store",
                          "left join",
                          "Header",
                          @"Store.id=Header.idstore",
                     "false")
                },
                {
                    "StoreType",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"(select * from eap_EnumItem where idEnum='391')",
                          "left join",
                          "Store",
                          "Store.storetype=StoreType.id",
                     "false")
                },
                {
                    "Maker", 
                    ReportSqlBuilder.GetLeftTableMapping("(select IdMarketingOrgan,id from eap_user)",
                                    "left join",
                                    "Header",
                                    "Header.makerid=Maker.id",
                                    "false")
                },
                {
                    "MarketingOrgan", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    "AA_MarketingOrgan",
                    "left join",
                    "Maker",
                    "MarketingOrgan.id=Maker.IdMarketingOrgan", "false")
                },
                {
                    "Member", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_Member  ",
                    " left join ",
                    "Header",
                    "Header.idmember=Member.id", "false")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "Department", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_Department  ",
                    " left join ",
                    "Store",
                    "Store.iddepartment=Department.id", "false")
                }
            };
        }
        /// <summary>
        /// 获取会员报表的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetMemberFieldsAndLeftTablesMapping()
        {
            // Member mapping for the member-only strategy. Member is the base table, and each
            // integral kind is a subquery summed per member and left-joined to it. The placeholder
            // words inside are replaced in GetReportSql, and the integraltype literals '1640',
            // '1641' and '2118' select the detail rows for the adjust, clear and for-storage sums.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Member",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"AA_DR_Member",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "MemberIntegral", 
                    ReportSqlBuilder.GetLeftTableMapping(
                     @"(select SUM(integral) as integral,idmember from dbo.AA_DR_MemberRetail as Header  where 1=1 sqlvoucherdateFormat sqlidstoreformat sqlMarketingOrganFormat sqlidmemberformat group by idmember )",
                     " left join ",
                     "Member",
                     "Member.id= MemberIntegral.idmember", "false")
                },
                {
                    "MemberSteadCashIntegral", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " (select SUM(SteadCashIntegral) as SteadCashIntegral,idmember from dbo.AA_DR_MemberRetail as Header where 1=1 sqlvoucherdateFormat sqlidstoreformat sqlMarketingOrganFormat  sqlidmemberformat group by idmember ) ",
                    " left join ",
                    "Member",
                    "Member.id= MemberSteadCashIntegral.idmember", "false")
                },
                {
                    "MemberThisTotalIntegral", 
                    ReportSqlBuilder.GetLeftTableMapping(
                  " (select SUM(ThisTotalIntegral) as ThisTotalIntegral,idmember from dbo.ME_IntegralForGift as Header where 1=1 sqlvoucherdateFormat sqlidstoreformat sqlMarketingOrganFormat sqlidmemberformat group by idmember ) ",
                    " left join ",
                   "Member",
                   "Member.id= MemberThisTotalIntegral.idmember", "false")
                },
                {
                    "MemberAdjust", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails as Header where integraltype='1640' sqlcreatedateFormat sqlidmemberformat   group by idmember) ",
                    " left join ",
                   "Member",
                   "Member.id= MemberAdjust.idmember ", "false")
                },
                {
                    "MemberIntegralClear", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails as Header where integraltype='1641' sqlcreatedateFormat sqlidmemberformat   group by idmember) ",
                            " left join ",
                   "Member",
                   "Member.id= MemberIntegralClear.idmember  ", "false")
                },
                {
                    "MemberStorageIntegral", 
                    ReportSqlBuilder.GetLeftTableMapping(
                     @"(select SUM(integral) as integral,idintegralmember from ME_MemberStorage as Header where 1=1 sqlvoucherdateFormat sqlidstoreformat sqlidmemberformat sqlMarketingOrganFormat  and Header.voucherstate='189'  group by idintegralmember)",
                     " left join ",
                     "Member",
                     "Member.id= MemberStorageIntegral.idintegralmember", "false")
                },
                {
                    "MemberForStorageIntegral", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " (select SUM(integral) as integral,idmember from dbo.AA_DR_MemberIntegralDetails as Header where integraltype='2118' sqlcreatedateFormat sqlMarketingOrganFormat sqlidmemberformat group by idmember) ",
                    " left join ",
                    "Member",
                    "Member.id= MemberForStorageIntegral.idmember", "false")
                }
            };
        }
        /// <summary>
        /// 获取积分发放的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetStorageFieldsAndLeftTablesMapping()
        {
            // Storage mapping. Header is a derived table of detail lines joined to their header,
            // limited to voucher state '189'. It exposes the header columns plus the line's
            // forstorageintegral and idmember.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Header",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"
            (select b.*,a.[forstorageintegral],a.[idmember] 
             from ME_IntegralForStorage_b a inner join ME_IntegralForStorage b on a.idIntegralForStorageDTO=b.id  where b.voucherstate='189' ) ",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "Store",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"AA_DR_Store",
                          "left join",
                          "Header",
                          @"Header.idstore=Store.id",
                     "false")
                },
                {
                    "StoreType",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"(select * from eap_EnumItem where idEnum='391')",
                          "left join",
                          "Store",
                          "Store.storetype=StoreType.id",
                     "false")
                },
                {
                    "Maker", 
                    ReportSqlBuilder.GetLeftTableMapping("(select IdMarketingOrgan,id from eap_user)",
                                    "left join",
                                    "Header",
                                    "Header.makerid=Maker.id",
                                    "false")
                },
                {
                    "MarketingOrgan", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    "AA_MarketingOrgan",
                    "left join",
                    "Maker",
                    "MarketingOrgan.id=Maker.IdMarketingOrgan", "false")
                },
                {
                    "Member", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_Member  ",
                    " left join ",
                    "Header",
                    "Header.idmember=Member.id", "false")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "Department", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_Department  ",
                    " left join ",
                    "Store",
                    "Store.iddepartment=Department.id", "false")
                }
            };
        }
        /// <summary>
        /// 获取积分发放的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetMemberStorageFieldsAndLeftTablesMapping()
        {
            // Member storage mapping. Header is ME_MemberStorage, and Member is joined on
            // Header.idintegralmember instead of idmember.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Header",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"ME_MemberStorage",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "Store",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"AA_DR_Store",
                          "left join",
                          "Header",
                          @"Header.idstore=Store.id",
                     "false")
                },
                {
                    "StoreType",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"(select * from eap_EnumItem where idEnum='391')",
                          "left join",
                          "Store",
                          "Store.storetype=StoreType.id",
                     "false")
                },
                {
                    "Maker", 
                    ReportSqlBuilder.GetLeftTableMapping("(select IdMarketingOrgan,id from eap_user)",
                                    "left join",
                                    "Header",
                                    "Header.makerid=Maker.id",
                                    "false")
                },
                {
                    "MarketingOrgan", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    "AA_MarketingOrgan",
                    "left join",
                    "Maker",
                    "MarketingOrgan.id=Maker.IdMarketingOrgan", "false")
                },
                {
                    "Member", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_Member  ",
                    " left join ",
                    "Header",
                    "Header.idintegralmember=Member.id", "false")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "Department", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_Department  ",
                    " left join ",
                    "Store",
                    "Department.id = Store.iddepartment", "false")
                }
            };
        }
        /// <summary>
        /// 获取消费积分的字段 对应的LeftTable
        /// </summary> 
        protected Dictionary<string, Dictionary<string, string>> GetSaleFieldsAndLeftTablesMapping()
        {
            // Sale mapping. Store and StoreType join on 1=2, so they never match and their columns
            // are always null. Department is joined from Header.iddepartment directly.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                {
                    "Header",
                    ReportSqlBuilder.GetLeftTableMapping(
                    @"AA_DR_MemberRetail",
                    " from",
                    string.Empty,
                    string.Empty,
                    "True")
                },
                {
                    "Store",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"AA_DR_Store",
                          "left join",
                          "Header",
                          @"1=2",
                     "false")
                },
                {
                    "StoreType",
                     ReportSqlBuilder.GetLeftTableMapping(
                          @"(select * from eap_EnumItem where idEnum='391')",
                          "left join",
                          "Store",
                          "1=2",
                     "false")
                },
                {
                    "MarketingOrgan", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    "AA_MarketingOrgan",
                    "left join",
                    "Header",
                    "MarketingOrgan.id=Header.IdMarketingOrgan", "false")
                },
                {
                    "Member", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_Member  ",
                    " left join ",
                    "Header",
                    "Header.idmember=Member.id", "false")
                },
                {
                    "MemberType", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_DR_MemberType  ",
                    " left join ",
                    "Member",
                    "Member.idMemberType=MemberType.id", "false")
                },
                {
                    "Department", 
                    ReportSqlBuilder.GetLeftTableMapping(
                    " AA_Department  ",
                    " left join ",
                    "Header",
                    "Header.iddepartment=Department.id", "false")
                }
            };
        }
        /// <summary>
        /// 获取需要走数据权限控制的表数据。
        /// 修改时需要修改table的名称与id匹配
        /// </summary>
        /// <returns>数据表名称到对应档案的主键的字段名称的映射</returns>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Data-auth mapping from archive DTO name to the Header column it filters; the union
            // parts that can see a store use it.
            return new Dictionary<string, string>
            {
                { "StoreDTO", "Header.idstore" },
                { "MemberDTO", "Header.idmember" }
            };
        }
        /// <summary>
        /// Data-auth mapping for the sale part. It has no store entry because that part never joins
        /// a store.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMappingForSale()
        {
            return new Dictionary<string, string>
            {
                { "MemberDTO", "Header.idmember" }
            };
        }
        /// <summary>
        /// 获取汇总表和明细表关联关系
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // Builds the shared where text from the retail mapping plus the organ filter, then
            // chooses a detail source by the reportname query value (lowercased). Only one name
            // can match, and an unknown name returns an empty DetailIDSql.
            ReportSqlContext context = base.InitReportSqlContextForAssociate(c);
            context.FieldsAndLeftTablesMappingInfo = GetRetailFieldsAndLeftTablesMapping();
            //组成查询条件语句
            string whereSql = ReportSqlBuilder.GetWhereSql(context);
            Dictionary<MarketingOrganSearchFields, string> marketingOrganMapping = new Dictionary<MarketingOrganSearchFields, string>
                {
                    { MarketingOrganSearchFields.IDMarketingOrgan, "MarketingOrgan.ID" },
                    { MarketingOrganSearchFields.ContainChild, "ContainChild" },
                    { MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild" }
                };
            whereSql += ReportSqlBuilder.GetSearchWhereSQL(marketingOrganMapping, context.SearchPlanInfo, "Header.idmarketingorgan");
            string IDSql = string.Empty;
            if (context.QueryString["reportname"].ToLower() == "me_retailintegraldetailrpt")
            {
                IDSql = "select id from AA_DR_MemberRetail as Header " + whereSql + " and Header.idmember is not null ";
            }
            if (context.QueryString["reportname"].ToLower() == "re_retaildetailrpt")
            {
                IDSql = "select id from RE_Retail as Header " + whereSql;
            }
            if (context.QueryString["reportname"].ToLower() == "me_integralsteadcashdetailrpt")
            {
                IDSql = "select id from RE_Retail as Header " + whereSql;
            }
            if (context.QueryString["reportname"].ToLower() == "me_integralforgiftdetailrpt")
            {
                // For gift details, the organ column is rewritten case-insensitively to the joined
                // Maker alias, because the gift header's organ is reached through its maker.
                IDSql = @"select Header.id from ME_IntegralForGift as Header 
                        left join (select IdMarketingOrgan,id from eap_user) Maker ON Header.makerid=Maker.id " +
                        System.Text.RegularExpressions.Regex.Replace(whereSql, "Header.IdMarketingOrgan", "Maker.IdMarketingOrgan", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Exact-text rewrites of the "empty department" and "empty store type" store
                // filters. The exists form needs a matching store row, while each replacement
                // instead selects gift records whose store id is empty or null.
                if (IDSql.Contains(@"and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and isNull(cast(Store.iddepartment as varchar(100)),'') = '')"))
                {
                    IDSql = IDSql.Replace(@"and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and isNull(cast(Store.iddepartment as varchar(100)),'') = '')", @"and isNull(cast(Header.idstore as varchar(100)),'') = ''");
                }
                else if (IDSql.Contains(@"and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))"))
                {
                    IDSql = IDSql.Replace(@"and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))", @"and Header.idstore is null");

                }
            } if (context.QueryString["reportname"].ToLower() == "me_integralforstoragedetailrpt")
            {
                // For storage details, the organ filter moves to Maker and member filters move to
                // the detail line's idmember, since the member is stored on the line.
                var whereSqlString =
                    System.Text.RegularExpressions.Regex.Replace(whereSql, "Header.IdMarketingOrgan", "Maker.IdMarketingOrgan",
                     System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                whereSqlString = System.Text.RegularExpressions.Regex.Replace(whereSqlString, "Header.idmember", "integralforstoragedetail.idmember", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The "empty store type" filter is removed, and its store join predicate becomes
                // "Header.idstore is null", so the remaining exists test picks records without a
                // store.
                if (whereSqlString.Contains(@"and isNull(cast(StoreType.name as varchar(100)),'') = ''"))
                {
                  whereSqlString=  whereSqlString.Replace(@"and isNull(cast(StoreType.name as varchar(100)),'') = ''", string.Empty).Replace(@"Store.id=Header.idstore and", @"Header.idstore is null and ");
                }
                // Returns the ids of the detail lines under storage headers with voucher state
                // '189'.
                IDSql = @"   SELECT integralforstoragedetail.id
                            FROM   ME_IntegralForStorage AS Header
                                    LEFT JOIN (SELECT IdMarketingOrgan,
                                                    id
                                            FROM   eap_user) Maker
                                    ON Header.makerid = Maker.id 
                                    LEFT JOIN  ME_IntegralForStorage_b as integralforstoragedetail
                                    on integralforstoragedetail.idIntegralForStorageDTO = Header.id
                                        LEFT JOIN AA_DR_Member AS integralforstoragedetailmember
         ON integralforstoragedetail.idmember = integralforstoragedetailmember.id"+ whereSqlString + " and Header.voucherstate='189' ";
                
            }
            if (context.QueryString["reportname"].ToLower() == "me_memberstoragedetailrpt")
            {
                var whereSqlString =
                    System.Text.RegularExpressions.Regex.Replace(whereSql, "Header.IdMarketingOrgan", "Maker.IdMarketingOrgan",
                     System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Member storage headers hold the member in idintegralmember, so member filters
                // are renamed to that column.
                whereSqlString = System.Text.RegularExpressions.Regex.Replace(whereSqlString, "Header.idmember", "Header.idintegralmember", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (whereSqlString.Contains(@"and isNull(cast(StoreType.name as varchar(100)),'') = ''"))
                {
                    whereSqlString = whereSqlString.Replace(@"and isNull(cast(StoreType.name as varchar(100)),'') = ''", string.Empty).Replace(@"Store.id=Header.idstore and", @"Header.idstore is null and ");
                }
                // Returns detail line ids joined to their member storage header, requiring an
                // integral member.
                IDSql = @"SELECT Detail.id
                        FROM   ME_MemberStorageDetail_b Detail
                               LEFT JOIN ME_MemberStorage Header ON Header.id = Detail.idMemberStorageDTO
                               LEFT JOIN (SELECT IdMarketingOrgan,id FROM eap_user) Maker ON Header.makerid = Maker.id"+ whereSqlString +@" and Header.idintegralmember is not null ";
            }
            return new ReportAssociateResult
            {
                DetailIDSql = IDSql
            };
        }

        /// <summary>
        /// Hides AdjustIntegral and ClearIntegral when OnlyMember is true, that is when a store,
        /// department, date or organ grouping or filter is present; in that case the union strategy
        /// is used, which has no adjust or clear part.
        /// </summary>
        protected override void InitColumn()
        {
            var selfColumn = new Dictionary<string, bool>();
            if (OnlyMember())
            {
                selfColumn.Add("AdjustIntegral", false);
                selfColumn.Add("ClearIntegral", false);
            }
            else
            {
                selfColumn.Add("AdjustIntegral", true);
                selfColumn.Add("ClearIntegral", true);
            }
            // Writes the two flags into the report solution; ReportSolutionChange then marks the
            // solution as changed.
            this.reportService.SetCanDisplayForTableCol(this.sqlContext.ReportSolution, selfColumn);
            this.ReportSolutionChange = true;
        }
        /// <summary>
        /// Repeats the NotOnlySearchMember conditions, but reads the grouping from the report
        /// solution and the search items from the user's current search plan, found by the trimmed
        /// report name, search style and user id. It returns true as soon as any one condition is
        /// present.
        /// </summary>
        private bool OnlyMember()
        {
            var groupInfo = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.sqlContext.ReportSolution);
            var searchItemsCol = searchService.GetCurrentSearchPlan(sqlContext.QueryString["ReportName"].Trim(), sqlContext.CurrentSearchStyle, sqlContext.UserID).SearchPlanItems;
            if (!groupInfo.IsExistGroup("VoucherDate")
                && !groupInfo.IsExistGroup("IDStore")
                && !groupInfo.IsExistGroup("IDDepartment")
                && !groupInfo.IsExistGroup("StoreType_name")
                && !groupInfo.IsExistGroup("IDMarketingOrgan")
                && (searchItemsCol["Department.ID"] == null || searchItemsCol["Department.ID"].BeginValue == string.Empty)
                && (searchItemsCol["Store.code"] == null || searchItemsCol["Store.code"].BeginValue == string.Empty)
                && (searchItemsCol["Store.code"] == null || searchItemsCol["Store.code"].EndValue == string.Empty)
                && (searchItemsCol["Store.name"] == null || searchItemsCol["Store.name"].BeginValue == string.Empty)
                && !SearchPlanItemColUserDef(searchItemsCol, "Store.priuserdef")
                && (searchItemsCol["Store.StoreType"] == null || searchItemsCol["Store.StoreType"].BeginValue == string.Empty)
                && (searchItemsCol["MarketingOrgan.ID"] == null || searchItemsCol["MarketingOrgan.ID"].BeginValue == string.Empty)
                && (searchItemsCol["ContainChild"] == null || searchItemsCol["ContainChild"].BeginValue == "0")
                )
            {
                return false;
            }
            return true;
        }
    }
}
