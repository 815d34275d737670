/*
 * Builds the SQL text for a detail report of member retail records, with retail detail rows as the
 * base table and member, person, store, inventory and marketing organ tables left-joined onto it.
 * The framework is expected to call InitReportSqlContext first; it fills the shared sqlContext
 * with the join map, the data-permission map and the column expressions that GetReportSql later
 * uses. GetReportSql joins the framework's select, join, where and permission fragments into one
 * statement. When the report is opened from another report, the where part is replaced by filters
 * derived from that source report. Otherwise it adds code-range, person and marketing organ
 * filters from the search plan. Member age ranges are first rewritten as birth-date ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 会员业务流水明细表
    /// </summary> 
    public class MemberRetailDetailRpt : DetailReportTemplateBase
    {

        /// <summary>
        /// 会员业务流水明细表
        /// </summary>
        /// <param name="sqlResult"></param>
        /// <returns></returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            //字段对应的表
            Dictionary<MarketingOrganSearchFields, string> tables = new Dictionary<MarketingOrganSearchFields, string>() {
                        {MarketingOrganSearchFields.ID,"MarketingOrgan.ID"},
                        {MarketingOrganSearchFields.CHILDMARKETINGORGANSID,"ContainChild"},
                        {MarketingOrganSearchFields.ONLYSEARCHCHILD,"OnlySearchChild"}
                    };

            // The statement is built in this order: select list, then joins, then one of the two
            // where variants, then DataAuthSql last. Each appended fragment is expected to start
            // with its own leading space or keyword.
            StringBuilder sqlResultSB = new StringBuilder("Select ");
            sqlResultSB.Append(sqlResult.SelectSql);
            sqlResultSB.Append(sqlResult.JoinSql);
            // The age rewrite runs on both paths, but only the search-plan path below appends
            // WhereSql. On the linked path the rewritten text is discarded.
            sqlResult.WhereSql = TrimReportSqlWhere(sqlResult.WhereSql);
            // Both link types replace the framework's where clause with a filter built from the
            // source report. A SourceReportName that matches no case adds no where clause at all,
            // and only DataAuthSql follows the joins.
            if (sqlContext.ReportSearchType == ReportSearchType.fromreport || sqlContext.ReportSearchType == ReportSearchType.withcolumnlink)
            {
                IReportAssociate reportAssociate = ServiceFactory.getService<IReportAssociate>();
                // ReportName must be set before ExecuteAssociate runs, because the same
                // queryContext is passed to it and the switch also reads it.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult tempResults = null;
                switch (queryContext.ReportName)
                {
                    case "ME_MemberUseSumRpt":
                        tempResults = reportAssociate.ExecuteAssociate(queryContext);
                        // DetailIDSql is inserted as raw SQL inside the IN list. It may be a value
                        // list or a subquery, so it is not quoted or escaped here.
                        sqlResultSB.Append(" where MemberRetail.code in (" + tempResults.DetailIDSql + ")");
                        break;
                    case "ME_RetailNoRecordDetailRpt":
                        // This source passes a single member id in the query string. Its quotes
                        // are doubled so the value stays one string literal.
                        sqlResultSB.Append(" Where Member.id = '" + EscapeSqlLiteral(sqlContext.QueryString["id"]) + "'");
                        break;
                    case "ME_MemberIntegralTraceRpt":
                        tempResults = reportAssociate.ExecuteAssociate(queryContext);
                        sqlResultSB.Append(" Where Member.id in (" + tempResults.DetailIDSql + ") ");
                        // The date-range fragment comes back with a {0} placeholder. It is filled
                        // with the voucher date column only when the source report supplied at
                        // least one bound.
                        string dateRangeSql = GetAssociateParam(tempResults);
                        if (!string.IsNullOrEmpty(dateRangeSql))
                        {
                            dateRangeSql = string.Format(dateRangeSql, "MemberRetail.voucherdate");
                            sqlResultSB.Append(dateRangeSql);
                        }
                        break;
                    case "ME_MemberStorageSumRpt":
                        tempResults = reportAssociate.ExecuteAssociate(queryContext);
                        sqlResultSB.Append(" Where MemberRetail.id in (" + tempResults.DetailIDSql + ")");
                        break;
                    case "ME_MemberStorageChangeSumRpt":
                        tempResults = reportAssociate.ExecuteAssociate(queryContext);
                        // Unlike the other cases, this filter is on detail-row ids rather than
                        // retail header ids or codes. The optional flags below narrow the result
                        // further.
                        sqlResultSB.Append(" Where MemberRetailDetailsDTO.id in (" + tempResults.DetailIDSql + ") ");
                        // Each flag is found by a plain substring test on the whole URL, so the
                        // exact lowercase "name=true" text must appear. The flags are independent,
                        // and every one that is present adds a non-zero check on its own amount
                        // column.
                        if (queryContext.UrlString.Contains("isgivechangeforstorage=true"))
                        {
                            sqlResultSB.Append(" and isnull(MemberRetail.givechangeforstorageamount,0)!=0  ");
                        }
                        if (queryContext.UrlString.Contains("isstoragesettleamount=true"))
                        {
                            sqlResultSB.Append(" and isnull(MemberRetail.storagesettleamount,0)!=0  ");
                        }
                        if (queryContext.UrlString.Contains("isrefundtostorage=true"))
                        {
                            sqlResultSB.Append(" and isnull(MemberRetail.refundtostorageamount,0)!=0  ");
                        }
                        break;
                    case "ME_ProjectStorageCheckAccountSumRpt":
                        tempResults = reportAssociate.ExecuteAssociate(queryContext);
                        sqlResultSB.Append(" Where MemberRetail.code in (" + tempResults.DetailIDSql + ")");
                        // A fixed consume-type id narrows the matched codes further. The value is
                        // compared as a number here, while the other filters compare consume type
                        // against quoted strings.
                        sqlResultSB.Append(" and MemberRetail.consumetype=56762 ");
                        break;
                }
            }
            else
            {
                // whereMemberNortaRixde collects the final OR expression. The sub and var strings
                // hold the conditions from the two search items. Both search items filter the same
                // MemberRetail.code column and are combined with OR.
                string whereMemberNortaRixde = string.Empty;
                string subWhereMemberNortaRixde = string.Empty;
                string varWhereMemberNortaRixde = string.Empty;
                // Example: a begin of A001 and an end of A100 give " MemberRetail.code>='A001' and
                // MemberRetail.code<='A100'". With only one side filled, a single comparison is
                // produced, with no dangling "and".
                if (sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"] != null)
                {
                    if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"].BeginValue))
                    {
                        subWhereMemberNortaRixde += " MemberRetail.code>='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"].BeginValue) + "'";
                    }
                    if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"].EndValue))
                    {
                        if (!string.IsNullOrEmpty(subWhereMemberNortaRixde))
                        {
                            subWhereMemberNortaRixde += " and MemberRetail.code<='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"].EndValue) + "'";
                        }
                        else
                            subWhereMemberNortaRixde += " MemberRetail.code<='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail.code"].EndValue) + "'";
                    }
                }
                // The second code range comes from a separate search item, but its comparisons are
                // still written against MemberRetail.code, so it reads as an alternative range on
                // the same column.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"] != null)
                {
                    if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"].BeginValue))
                    {
                        varWhereMemberNortaRixde += " MemberRetail.code>='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"].BeginValue) + "'";
                    }
                    if (!string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"].EndValue))
                    {
                        if (!string.IsNullOrEmpty(varWhereMemberNortaRixde))
                        {
                            varWhereMemberNortaRixde += " and MemberRetail.code<='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"].EndValue) + "'";
                        }
                        else
                            varWhereMemberNortaRixde += " MemberRetail.code<='" + EscapeSqlLiteral(sqlContext.SearchPlanInfo.SearchPlanItems["MemberRetail1.code"].EndValue) + "'";
                    }
                }
                // Each non-empty range is wrapped in parentheses. When both exist they are joined
                // with OR and the whole is ANDed onto WhereSql. For example, ranges A and B become
                // " and ((A) or (B))".
                if (!string.IsNullOrEmpty(subWhereMemberNortaRixde))
                {
                    whereMemberNortaRixde = "(" + subWhereMemberNortaRixde + ")";
                }
                if (!string.IsNullOrEmpty(varWhereMemberNortaRixde))
                {
                    if (!string.IsNullOrEmpty(whereMemberNortaRixde))
                    {
                        whereMemberNortaRixde += " or (" + varWhereMemberNortaRixde + ")";
                    }
                    else
                        whereMemberNortaRixde = " (" + varWhereMemberNortaRixde + ")";
                }
                if (!string.IsNullOrEmpty(whereMemberNortaRixde))
                {
                    sqlResult.WhereSql += " and (" + whereMemberNortaRixde + ")";
                }
                #region 业务员对应关联开单员与销售人员，消耗类型为开卡
                // Reset so the code-range expression already added to WhereSql is not carried into
                // the person filter. varWhere is also overwritten below rather than appended.
                whereMemberNortaRixde = string.Empty;
                // Person.ID's BeginValue is read as a comma-separated id list. It matches rows of
                // consume type 2127 whose idPerson is in that list.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"].BeginValue))
                {
                    subWhereMemberNortaRixde = " MemberRetail.consumetype = '2127'";
                    subWhereMemberNortaRixde += " and MemberRetail.idPerson in (" + BuildSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["Person.ID"].BeginValue) + ") ";
                    whereMemberNortaRixde = "(" + subWhereMemberNortaRixde + ")";
                }
                // Person1.ID applies the same person list logic to consume type 2128. When both
                // items are filled, the two conditions are ORed, so a row passes if it satisfies
                // either pair.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"].BeginValue))
                {
                    if (!string.IsNullOrEmpty(whereMemberNortaRixde))
                    {
                        whereMemberNortaRixde += " or ";
                    }
                    varWhereMemberNortaRixde = " MemberRetail.consumetype = '2128'";
                    varWhereMemberNortaRixde += " and MemberRetail.idPerson in (" + BuildSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["Person1.ID"].BeginValue) + ") ";
                    whereMemberNortaRixde += "(" + varWhereMemberNortaRixde + ")";
                }
                if (!string.IsNullOrEmpty(whereMemberNortaRixde))
                {
                    sqlResult.WhereSql += " and (" + whereMemberNortaRixde + ")";
                }
                #endregion
                // The person filter must be appended to WhereSql before this line, or it would be
                // lost.
                sqlResultSB.Append(sqlResult.WhereSql);
                // The marketing organ clause is built from the tables map declared above. It is
                // applied to MemberRetail.idmarketingorgan and only on this search-plan path.
                sqlResultSB.Append(ReportSqlBuilder.GetSearchWhereSQL(tables, sqlContext.SearchPlanInfo, "MemberRetail.idmarketingorgan"));
            }
            sqlResultSB.Append(sqlResult.DataAuthSql);
            return sqlResultSB.ToString();
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal. Null is
            // passed through as null, which concatenates as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into quoted SQL literals. For example, "1, '2',," is
        /// trimmed to 1 and 2, empty items are dropped, and the result is "'1','2'". values must
        /// not be null, because Split is called on it directly; the callers check for empty before
        /// calling.
        /// </summary>
        private static string BuildSqlInList(string values)
        {
            return string.Join(",", values.Split(',')
                .Select(v => v.Trim().Trim('\''))
                .Where(v => v.Length > 0)
                .Select(v => "'" + EscapeSqlLiteral(v) + "'"));
        }

        /// <summary>
        /// 处理数值范围的会员年龄
        /// </summary> 
        private string TrimReportSqlWhere(string sqlWhere)
        {
            // Turns age conditions on this field into birth-date conditions relative to the
            // current date. The underscore in the field name is later turned into a dot.
            string keyword = "Member_BirthDate";                    // 要比较的字段
            // The text is cut on the case-sensitive word "And" only to locate segments; the
            // original sqlWhere keeps its "And" text. Segment 0, the text before the first "And",
            // is skipped by the loop.
            string[] sqlWheres = sqlWhere.Replace("And", "|").Split('|');
            for (int i = 1; i < sqlWheres.Length; i++)
            {
                string WhereTemp = sqlWheres[i];
                if (WhereTemp.Contains(keyword))
                {
                    // Splitting on single quotes puts the first quoted value at index 1 and a
                    // second quoted value at index 3.
                    string[] arrSqlWhere = WhereTemp.Split('\'');
                    string tempWhere = "";
                    // A lower bound only: age at least N means birth date on or before today minus
                    // N years, so the value becomes that date and the operator flips to "<=".
                    // Example: age 30 becomes BirthDate<= today's date 30 years back.
                    if (WhereTemp.Contains(">=") && !WhereTemp.Contains("<="))//年龄从某年开始
                    {
                        int age = Convert.ToInt32(arrSqlWhere[1]);
                        var date = DateTime.Now;
                        date = date.AddYears(-(age));
                        var str = date.ToString("yyyy-MM-dd");
                        tempWhere = WhereTemp.Replace(arrSqlWhere[1], str).Replace(">=", "<=");
                    }
                    else if (!WhereTemp.Contains(">=") || !WhereTemp.Contains("<="))//年龄到某年
                    {
                        int age = Convert.ToInt32(arrSqlWhere[1]) + 1;
                        var date = DateTime.Now;
                        date = date.AddYears(-(age));
                        var str = date.ToString("yyyy-MM-dd");
                        tempWhere = WhereTemp.Replace(arrSqlWhere[1], str).Replace("<=", ">=");
                    }
                    else
                    {
                        // Both bounds are present. Reversed bounds are swapped so that ageMin is
                        // not larger than ageMax.
                        int ageMin = Convert.ToInt32(arrSqlWhere[1]);
                        int ageMax = Convert.ToInt32(arrSqlWhere[3]);
                        if (ageMin > ageMax)    //年龄大小写反了
                        {
                            int tempAge = ageMin;
                            ageMin = ageMax;
                            ageMax = tempAge;
                        }
                        // The youngest age gives the latest birth date and the oldest age gives
                        // the earliest one. For example, ages 20 to 30 give strMax as 20 years
                        // back and strMin as 31 years back.
                        var dateMax = DateTime.Now;
                        dateMax = dateMax.AddYears(-(ageMin));
                        var strMax = dateMax.ToString("yyyy-MM-dd");
                        var dateMin = DateTime.Now;
                        dateMin = dateMin.AddYears(-(ageMax + 1));
                        var strMin = dateMin.ToString("yyyy-MM-dd");
                        // The pieces are rejoined without the quotes that Split removed. Only
                        // indexes 1 and 3 get quotes back, as the new dates, and the operators
                        // between them are kept as written.
                        for (int j = 0; j < arrSqlWhere.Length; j++)
                        {
                            if (j == 1)
                            {
                                arrSqlWhere[j] = "'" + strMin + "'";
                            }
                            if (j == 3)
                            {
                                arrSqlWhere[j] = "'" + strMax + "'";
                            }
                            tempWhere += arrSqlWhere[j];
                        }
                    }
                    // Replaces every underscore in the segment, not just the one in the field
                    // name.
                    tempWhere = tempWhere.Replace("_", ".");
                    // The original segment text is swapped for the rewritten one wherever it
                    // occurs in the full where string.
                    sqlWhere = sqlWhere.Replace(WhereTemp, tempWhere);
                }
            }
            return sqlWhere;
        }
        /// <summary>
        /// 取关联上参数
        /// </summary>
        /// <param name="associateresult"></param>
        /// <returns></returns>
        private string GetAssociateParam(ReportAssociateResult associateresult)
        {
            // The source report's optional begin and end values arrive in this dictionary. A
            // missing dictionary or missing keys leave the range empty.
            Dictionary<string, string> dicKeyValue = associateresult.DetailIDSqlOfDict;
            string beginValue = string.Empty;
            string endValue = string.Empty;
            string dateRange = string.Empty;
            if (dicKeyValue != null && dicKeyValue.ContainsKey("beginValue"))
            {
                beginValue = dicKeyValue["beginValue"];
            }
            if (dicKeyValue != null && dicKeyValue.ContainsKey("endValue"))
            {
                endValue = dicKeyValue["endValue"];
            }
            // The returned text keeps a {0} placeholder for the column name. For example, begin b
            // and end e give " and ({0}>='b' and {0}<='e') ". Only one bound produces a one-sided
            // comparison, and none produces an empty string, which the caller skips.
            if (!string.IsNullOrEmpty(beginValue) && !string.IsNullOrEmpty(endValue))
            {
                dateRange = " and ({0}>='" + beginValue + "' and {0}<='" + endValue + "') ";
            }
            else if (!string.IsNullOrEmpty(beginValue))
            {
                dateRange = " and ({0}>='" + beginValue + "') ";
            }
            else if (!string.IsNullOrEmpty(endValue))
            {
                dateRange = " and ({0}<='" + endValue + "') ";
            }
            return dateRange;
        }

        /// <summary>
        /// 初始化sql上下文
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // The join map and the permission map are both installed on the shared sqlContext that
            // GetReportSql reads afterwards.
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // Each special field key, written as alias_column, is replaced in the select list by
            // the SQL expression given here. This one resolves the product info id to its enum
            // item name.
            sqlContext.SpecialFields.Add("Inventory_productInfo", "(select Name from eap_EnumItem where id=Inventory.productInfo)");
            // For rows of consume type 2128, this and the following expressions return NULL
            // instead of member price, discount rate, retail amount, give-change amount and store
            // name.
            sqlContext.SpecialFields.Add("MemberRetailDetailsDTO_MemberPrice", @"CASE
                                                                                    WHEN MemberRetail.consumetype = '2128' THEN NULL
                                                                                    ELSE MemberRetailDetailsDTO.MemberPrice
                                                                                END");
            sqlContext.SpecialFields.Add("MemberRetailDetailsDTO_MemberDiscountRate", @"CASE
                                                                                        WHEN MemberRetail.consumetype = '2128' THEN NULL
                                                                                        ELSE MemberRetailDetailsDTO.memberdiscountrate
                                                                                    END");
            sqlContext.SpecialFields.Add("MemberRetailDetailsDTO_retailamount", @"CASE
                                                                                    WHEN MemberRetail.consumetype = '2128' THEN NULL
                                                                                    ELSE MemberRetailDetailsDTO.retailamount
                                                                                END");
            sqlContext.SpecialFields.Add("MemberRetailDTO_givechangeforstorageamount", @"CASE
                                                                                    WHEN MemberRetail.consumetype = '2128' THEN NULL
                                                                                    ELSE MemberRetail.givechangeforstorageamount
                                                                                END");
            sqlContext.SpecialFields.Add("Store_name", @"CASE
                                                            WHEN MemberRetail.consumetype = '2128' THEN NULL
                                                            ELSE Store.name
                                                        END");
            return sqlContext;
        }
        /// <summary>
        /// 取查询字段与左连接表对应关系
        /// </summary>
        /// <returns></returns>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            // Keys are table aliases compared case-insensitively. Each value is built from the
            // table name, the join keyword, the alias it hangs off, the join condition and a flag.
            Dictionary<string, Dictionary<string, string>> fields = new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase);
            // The retail detail table is the root of the query: it alone uses " from ", has no
            // parent or condition, and passes "True" as the flag.
            fields["MemberRetailDetailsDTO"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberRetail_b ", " from ", string.Empty, string.Empty, "True");
            fields["MemberRetail"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberRetail  ", " left join ", "MemberRetailDetailsDTO", "MemberRetail.ID=MemberRetailDetailsDTO.idmemberRetailDTO", "false");
            fields["Person"] = ReportSqlBuilder.GetLeftTableMapping(" V_AA_Person  ", " left join ", "MemberRetail", "MemberRetail.idperson=Person.id", "false");
            fields["Member"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Member  ", " left join ", "MemberRetail", "MemberRetail.idmember=Member.id", "false");
            fields["MemberType"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberType  ", " left join ", "Member", "Member.idMemberType=MemberType.id", "false");
            fields["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(" V_AA_Inventory  ", " left join ", "MemberRetailDetailsDTO", "MemberRetailDetailsDTO.idinventory=Inventory.id", "false");
            fields["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(" AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "false");
            fields["ConsumType"] = ReportSqlBuilder.GetLeftTableMapping(" eap_EnumItem  ", " left join ", " MemberRetail ", "MemberRetail.consumetype=ConsumType.id", "false");
            fields["Unit"] = ReportSqlBuilder.GetLeftTableMapping(" AA_Unit  ", " left join ", " MemberRetailDetailsDTO ", "MemberRetailDetailsDTO.idunit=Unit.id", "false");
            // AA_Unit is joined twice under different aliases for the two unit ids on a detail
            // row. AA_DR_Store, AA_DR_Member and V_AA_Person are likewise reused below under
            // separate aliases.
            fields["Unit2"] = ReportSqlBuilder.GetLeftTableMapping(" AA_Unit  ", " left join ", " MemberRetailDetailsDTO ", "MemberRetailDetailsDTO.idunit2=Unit2.id", "false");
            fields["Store"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Store  ", " left join ", "MemberRetail", "MemberRetail.idstore=Store.id", "false");
            fields["OpenCardStore"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Store  ", " left join ", "Member", "Member.idstore=OpenCardStore.ID", "false");
            // Recommendor is a second copy of the member table, reached through Member.idmember.
            fields["Recommendor"] = ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Member  ", " left join ", "Member", "Member.idmember=Recommendor.ID", "false");
            fields["OpenCardPerson"] = ReportSqlBuilder.GetLeftTableMapping(" V_AA_Person", " left join ", "Member", "Member.idperson=OpenCardPerson.ID", "false");
            fields["Partner"] = ReportSqlBuilder.GetLeftTableMapping(" V_AA_Partner  ", " left join ", "Member", "Member.idPartner=Partner.id", "false");
            fields["MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "MemberRetail", "MarketingOrgan.id=MemberRetail.IdMarketingOrgan", "false");
            return fields;
        }

        /// <summary>
        /// 取数据权限过滤映射表
        /// </summary>
        /// <returns></returns>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps each permission object name to the columns it filters. PersonDTO and StoreDTO
            // each list two columns, one on the retail record and one on the member.
            Dictionary<string, string> fields = new Dictionary<string, string>(){
                                                            {"InventoryDTO","MemberRetailDetailsDTO.idinventory"},
                                                            {"PersonDTO","MemberRetail.idperson,Member.idperson"},
                                                            {"PartnerDTO","Member.idpartner"},
                                                            {"StoreDTO","MemberRetail.idstore,Member.idstore"},
                                                            {"MemberDTO","MemberRetail.idmember"}
                                                            };
            return fields;
        }


    }
}
