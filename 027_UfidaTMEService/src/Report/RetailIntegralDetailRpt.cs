/*
 * Builds the SQL for a retail integral detail report as two selects over AA_DR_MemberRetail joined
 * by UNION ALL: the first half keeps consume type '2127', the second '2128'. Each half gets its
 * own ReportSqlResult from the shared sqlContext, so conditions added to one half's WhereSql do
 * not leak into the other. In drill-through mode the rows come from the source report's ID or code
 * SQL. For ME_IntegralChangeSumRpt that SQL is text-patched so its store and department tests read
 * Header columns. Otherwise the search plan's code range, person list and marketing organization
 * filter apply. InitReportSqlContext supplies the table and data-permission mappings the
 * interpreter uses to build select, join and permission SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.ME.Service.Report
{
    public class RetailIntegralDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Maps the marketing organization search fields to the search plan keys read by
            // ReportSqlBuilder.GetSearchWhereSQL in both halves.
            Dictionary<MarketingOrganSearchFields, string> marketingOrganFields = new Dictionary<MarketingOrganSearchFields, string>()
            {
                { MarketingOrganSearchFields.SEARCH_ID, "MarketingOrgan.ID" },
                { MarketingOrganSearchFields.CONTAIN_CHILD, "ContainChild" },
                { MarketingOrganSearchFields.ONLY_SEARCH_CHILD, "OnlySearchChild" }
            };
            // Result for the first half; the return half fetches its own below, so each WhereSql
            // can be extended on its own.
            ReportSqlResult sqlResultNormal = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);

            StringBuilder sbRetailSql = new StringBuilder();
            sbRetailSql.Append("select " + sqlResultNormal.SelectSql);
            sbRetailSql.Append(sqlResultNormal.JoinSql);


            string idSql = string.Empty;
            // Drill-through from a summary report: the source report's name comes from the query
            // string and decides which ID list filters the rows.
            if (this.sqlContext.ReportSearchType == ReportSearchType.ASSOCIATE_DETAIL || this.sqlContext.ReportSearchType == ReportSearchType.ASSOCIATE_DETAIL_WITH_BLANK)
            {
                IReportAssociate service = Ufida.T.EAP.Aop.ServiceFactory.getService<IReportAssociate>();
                this.queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                if (this.queryContext.ReportName == "ME_MemberUseSumRpt")
                {
                    // Matches rows by code against the source report's detail ID SQL and drops
                    // zero integral rows.
                    sbRetailSql.Append(" where MemberRetailDTO.code in (" + service.ExecuteAssociate(this.queryContext).DetailIDSql + ")  and MemberRetailDTO.integral != 0  and MemberRetailDTO.consumetype = '2127'");
                }
                if (this.queryContext.ReportName == "ME_IntegralChangeSumRpt")
                {
                    idSql = service.ExecuteAssociate(this.queryContext).DetailIDSql;
                    // This exact-text patch runs only when the generated SQL holds the string
                    // character for character, spacing included. The inner department subquery
                    // becomes a direct Store.iddepartment IN test plus a non-null store. The
                    // replacement opens as many parentheses as the removed text, so the closing
                    // ones later in idSql still match.
                    if (idSql.Contains("and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from AA_Department   Department where Store.iddepartment=Department.id and Department.ID in"))
                    {
                        idSql = idSql.Replace("select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from AA_Department   Department where Store.iddepartment=Department.id and Department.ID in", "select id from AA_DR_Store Store where Store.id=Header.idstore and Header.idstore is not null and (Store.iddepartment in");
                    }
                    sbRetailSql.Append(" where MemberRetailDTO.id in (" + idSql + ") and MemberRetailDTO.integral != 0  and MemberRetailDTO.consumetype = '2127'");
                }
            }
            else
            {
                string whereSql = string.Empty;
                // Normal search: this half reads the MemberRetailDTO.code and Person.ID items,
                // while the return half reads the ...1 variants, so each half is filtered
                // separately.
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"] != null)
                {
                    if (!string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"].BeginValue))
                    {
                        // Quotes in the typed code are doubled so the value stays inside its SQL
                        // literal. Begin and end are each optional and are joined with and when
                        // both are given.
                        whereSql = whereSql + " MemberRetailDTO.code>='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"].BeginValue.Replace("'", "''") + "'";
                    }
                    if (!string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"].EndValue))
                    {
                        if (!string.IsNullOrEmpty(whereSql))
                        {
                            whereSql = whereSql + " and MemberRetailDTO.code<='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"].EndValue.Replace("'", "''") + "'";
                        }
                        else
                        {
                            whereSql = whereSql + " MemberRetailDTO.code<='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO.code"].EndValue.Replace("'", "''") + "'";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(whereSql))
                {
                    // Appended with and, so the interpreter's WhereSql must already hold a where
                    // clause.
                    sqlResultNormal.WhereSql += " and (" + whereSql + ")";
                }

                whereSql = " MemberRetailDTO.consumetype = '2127'";
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"] != null
                    && !string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"].BeginValue))
                {
                    // Person IDs pass through ToIdList, so only whole numbers reach the IN list.
                    whereSql += " and MemberRetailDTO.idPerson in (" + ToIdList(this.sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"].BeginValue) +") ";
                }
                if (!string.IsNullOrEmpty(whereSql))
                {
                    sqlResultNormal.WhereSql += " and (" + whereSql + ")";
                }

                sbRetailSql.Append(sqlResultNormal.WhereSql);
                // Marketing organization filter on MemberRetailDTO.idmarketingorgan, built from
                // the search plan's ID and child flags.
                sbRetailSql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganFields, this.sqlContext.SearchPlanInfo, "MemberRetailDTO.idmarketingorgan"));
            }
            // Each half carries its own data permission SQL, so both sides of the union are
            // restricted.
            sbRetailSql.Append(sqlResultNormal.DataAuthSql);

            // UNION ALL keeps every row of both halves without removing duplicates; both selects
            // are generated from the same sqlContext.
            sbRetailSql.Append("\n UNION ALL \n");

            ReportSqlResult sqlResultReturn = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);
            sbRetailSql.Append("select " + sqlResultReturn.SelectSql);
            sbRetailSql.Append(sqlResultReturn.JoinSql);

            if (this.sqlContext.ReportSearchType == ReportSearchType.ASSOCIATE_DETAIL || this.sqlContext.ReportSearchType == ReportSearchType.ASSOCIATE_DETAIL_WITH_BLANK)
            {
                IReportAssociate service = Ufida.T.EAP.Aop.ServiceFactory.getService<IReportAssociate>();
                this.queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                if (this.queryContext.ReportName == "ME_MemberUseSumRpt")
                {
                    // Same code-based drill-through as the first half, but for consume type
                    // '2128'.
                    sbRetailSql.Append(" where MemberRetailDTO.code in (" + service.ExecuteAssociate(this.queryContext).DetailIDSql + ") and MemberRetailDTO.integral != 0  and  MemberRetailDTO.consumetype = '2128'");
                }
                if (this.queryContext.ReportName == "ME_IntegralChangeSumRpt")
                {

                    // The patches below turn the source report's store and department tests, which
                    // go through AA_DR_Store, into tests on Header columns. Each one is an exact
                    // text match, so any change in how the source SQL is generated, even spacing
                    // such as the triple space before Department, makes it do nothing.
                    idSql = service.ExecuteAssociate(this.queryContext).DetailIDSql;
                    #region //报表穿透问题 开始
                    // When both department and store are empty, both tests become
                    // Header.iddepartment is null with busitype other than '34'. The longer
                    // pattern, which also holds the leading empty-store test, is replaced first;
                    // running the shorter one first would leave that leading test behind.
                    if (idSql.Contains("isNull(cast( Store.iddepartment as varchar(100)),'') = ''") && idSql.Contains("isNull(cast(Header.idstore as varchar(100)),'') = ''"))
                    {
                        idSql = idSql.Replace("and isNull(cast(Header.idstore as varchar(100)),'') = '' "
                            + "and (isNull(cast(Header.idstore as varchar(100)),'') = '' or Header.idstore "
                            + "in (select id from AA_DR_Store as Store "
                            + "where isNull(cast( Store.iddepartment as varchar(100)),'') = ''))",
                            "AND Header.iddepartment is null and Header.idbusitype!='34'")
                            .Replace("and (isNull(cast(Header.idstore as varchar(100)),'') = '' "
                            + "or Header.idstore "
                            + "in (select id from AA_DR_Store as Store "
                            + "where isNull(cast( Store.iddepartment as varchar(100)),'') = ''))",
                            "AND Header.iddepartment is null and Header.idbusitype!='34'");
                    }
                    // Empty store combined with a department filter reached through the store.
                    if (idSql.Contains("isNull(cast(Header.idstore as varchar(100)),'') = ''") && idSql.Contains("Store.id=Header.idstore") && idSql.Contains("Department"))
                    {
                        // Long form, in which an empty store type test sits between the store and
                        // department subqueries.
                        if (idSql.Contains("and isNull(cast(Header.idstore as varchar(100)),'') = ''"
                            + " and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists "
                            + "(select id from (select * from eap_EnumItem where idEnum='391') StoreType "
                            + "where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = '') and exists "
                            + "(select id from AA_Department   Department where Store.iddepartment=Department.id and Department.ID in "
                            + "(select IDSon from AA_ParentDepartment")
                            )
                        {
                            // Removing the store and store-type tests also removes one unclosed
                            // parenthesis, the one opened by the store exists. One closing
                            // parenthesis is therefore dropped where the subquery ends, before the
                            // marketing organization or member test. The department test is
                            // rebound to Header and the marketing organization test to
                            // MemberRetailDTO.
                            idSql = idSql.Replace(
                                "and isNull(cast(Header.idstore as varchar(100)),'') = ''"
                                + " and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists "
                                + "(select id from (select * from eap_EnumItem where idEnum='391') StoreType "
                                + "where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = '')",
                                " ")
                            .Replace(
                                "Store.iddepartment=Department.id and",
                                "Header.iddepartment=Department.id and")
                            .Replace(
                                "))) AND Header.idmarketingorgan",
                                ")) AND MemberRetailDTO.idmarketingorgan")
                            .Replace(
                                "))) and exists (select id from AA_DR_Member   Member where",
                                ")) and exists (select id from AA_DR_Member   Member where");
                            // Adds the busitype and non-null department conditions on
                            // MemberRetailDTO after the patched text.
                            idSql = idSql + " and MemberRetailDTO.idbusitype!='34'"
                                + "and MemberRetailDTO.iddepartment is not null  ";
                        }
                        else if (idSql.Contains("Store.iddepartment=Department.id and"))
                        {
                            // Short form: the empty-store test and the head of the store subquery
                            // are blanked, which leaves exists ( ( around the department subquery,
                            // and the department test is rebound to Header.
                            idSql = idSql.Replace("and isNull(cast(Header.idstore as varchar(100)),'') = ''", " ")
                            .Replace("select id from AA_DR_Store Store where Store.id=Header.idstore and exists ", " ")
                            .Replace("Store.iddepartment=Department.id and", "Header.iddepartment=Department.id and");

                            // Same extra conditions, here on Header columns.
                            idSql = idSql + " and Header.idbusitype!='34'"
                            + "and Header.iddepartment is not null  ";
                        }
                    }
                    // When neither of the two named store types is filtered, a department filter
                    // reached through the store becomes a direct Header.iddepartment test. The
                    // replacement opens the same two parentheses as the removed text.
                    if (idSql.Contains("and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from AA_Department   Department where Store.iddepartment=Department.id and Department.ID in")
                        && !(idSql.Contains("StoreType where Store.storetype=StoreType.id and StoreType.name='自营店'")
                        || idSql.Contains("StoreType where Store.storetype=StoreType.id and StoreType.name='专柜'")))
                    {
                        idSql = idSql.Replace("and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from AA_Department   Department where Store.iddepartment=Department.id and Department.ID in",
                            "and  (Header.iddepartment is not null and (Header.iddepartment in");
                    }
                    // A store subquery that only tests for an empty store type is replaced by
                    // Header.idstore is null; both texts are balanced on their own.
                    if (idSql.Contains("and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))"))
                    {
                        idSql = idSql.Replace("and exists (select id from AA_DR_Store Store where Store.id=Header.idstore and exists (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))",
                            "and Header.idstore is null");
                    }

                    // Same replacement for the exists ( ( shape that the short-form patch above
                    // leaves when it blanks a store subquery head.
                    if (idSql.Contains("and exists ( (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))"))
                    {
                        idSql = idSql.Replace("and exists ( (select id from (select * from eap_EnumItem where idEnum='391') StoreType where Store.storetype=StoreType.id and isNull(cast(StoreType.name as varchar(100)),'') = ''))",
                            "and Header.idstore is null");
                    }
                    #endregion //报表穿透问题 结束
                    // Return half's drill-through filter: rows by ID, nonzero integral, consume
                    // type '2128'.
                    sbRetailSql.Append(" where MemberRetailDTO.id in (" + idSql + ") and MemberRetailDTO.integral != 0  and  MemberRetailDTO.consumetype = '2128'");
                }
            }
            else
            {
                string whereSql = string.Empty;
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"] != null)
                {
                    if (!string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"].BeginValue))
                    {
                        // The value comes from the ...1 search item but is still compared with
                        // MemberRetailDTO.code, because this half uses the same table alias.
                        whereSql = whereSql + " MemberRetailDTO.code>='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"].BeginValue.Replace("'", "''") + "'";
                    }
                    if (!string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"].EndValue))
                    {
                        if (!string.IsNullOrEmpty(whereSql))
                        {
                            whereSql = whereSql + " and MemberRetailDTO.code<='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"].EndValue.Replace("'", "''") + "'";
                        }
                        else
                        {
                            whereSql = whereSql + " MemberRetailDTO.code<='" + this.sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetailDTO1.code"].EndValue.Replace("'", "''") + "'";
                        }
                    }

                }
                if (!string.IsNullOrEmpty(whereSql))
                {
                    sqlResultReturn.WhereSql += " and (" + whereSql + ")";
                }

                whereSql = " MemberRetailDTO.consumetype = '2128'";
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"] != null
                    && !string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"].BeginValue))
                {
                    whereSql += " and MemberRetailDTO.idPerson in (" + ToIdList(this.sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"].BeginValue) + ") ";
                }
                if (!string.IsNullOrEmpty(whereSql))
                {
                    sqlResultReturn.WhereSql += " and (" + whereSql + ")";
                }
                sbRetailSql.Append(sqlResultReturn.WhereSql);
                // The marketing organization filter reuses the first half's search fields.
                sbRetailSql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganFields, this.sqlContext.SearchPlanInfo, "MemberRetailDTO.idmarketingorgan"));
            }

            sbRetailSql.Append(sqlResultReturn.DataAuthSql);
            return sbRetailSql.ToString();
        }

        /// <summary>
        /// Turns a comma-separated ID string into a numeric list for IN (...). Each part is
        /// trimmed, stripped of quotes and parsed as a long in the invariant culture, and parts
        /// that do not parse are dropped. E.g. "'12', 7,abc" gives 12,7; if none parse, NULL is
        /// returned, so IN (NULL) matches no row.
        /// </summary>
        private static string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim().Trim('\'').Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    ids.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // The interpreter resolves field aliases to tables with this mapping and applies data
            // permission fields through the mapping below.
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();
            sqlContext.DataAuthFieldMapping = new Dictionary<string, string>();
            sqlContext.SpecialFields = new Dictionary<string, string>();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            // Alias lookup ignores case. MemberRetailDTO is the root table, reached with from;
            // every other alias is left-joined on the alias named third, so MemberType needs
            // Member to be joined.
            Dictionary<string, Dictionary<string, string>> leftTablesMapping = new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                //消费流水表 主从
                { "MemberRetailDTO", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberRetail ", " from ", string.Empty, string.Empty,"True") },
                { "Person", ReportSqlBuilder.GetLeftTableMapping(" V_AA_Person  ", " left join ", "MemberRetailDTO", "MemberRetailDTO.idperson=Person.id","false" ) },
                { "Member", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Member  ", " left join ", "MemberRetailDTO", "MemberRetailDTO.idmember=Member.id","false") },
                { "MemberType", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberType  ", " left join ", "Member", "Member.idMemberType=MemberType.id","false") },
                { "ConsumType", ReportSqlBuilder.GetLeftTableMapping(" eap_EnumItem  ", " left join ", " MemberRetailDTO ", "MemberRetailDTO.consumetype=ConsumType.id","false" ) },
                {"MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join" ,"MemberRetailDTO", "MarketingOrgan.id=MemberRetailDTO.IdMarketingOrgan","false")},
            };
            return leftTablesMapping;
        }

        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> fieldMapping = new Dictionary<string, string>()
            {
                { "MemberDTO", "MemberRetailDTO.idmember" }
            };
            return fieldMapping;
        }

    }
}
