/*
 * Builds the query for a report of integral used in place of cash on member retail records. The
 * template join fragment is used as a format string, with the settlement type ID for code "99"
 * inserted into it. Drill-down and associate searches filter on IDs from IReportAssociate, using a
 * column chosen by source report, and the member-integral-trace source also adds a voucher date
 * range through GetAssociateParam. Normal searches use the where clause plus a store-organisation
 * filter. Every path then requires a nonzero steadcashintegral, followed by data-authority and
 * ordering SQL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 积分抵现金查询
    /// </summary>
    public class IntegralSteadCashDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            Dictionary<MarketingOrganSearchFields, string> marketingOrganSearchFiedMapping = new Dictionary<MarketingOrganSearchFields, string>
            {
                { MarketingOrganSearchFields.ID,"MarketingOrgan.ID"},{MarketingOrganSearchFields.ContainChild,"ContainChild"},{MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
            };

            string settlageetTypeId = CommonFunctionHelper.GetSettleIDByCode("99");
            // Fills the {0} placeholder in JoinSql with the settlement ID; any literal braces in
            // JoinSql would need doubling for string.Format to accept them.
            string tempSqlJoin = string.Format(sqlResult.JoinSql, settlageetTypeId);

            StringBuilder sql = new StringBuilder("Select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(tempSqlJoin);
            if (this.sqlContext.ReportSearchType == ReportSearchType.DrillDown || this.sqlContext.ReportSearchType == ReportSearchType.Associate)
            {
                var service = ServiceFactory.getService<IReportAssociate>();
                // The inherited queryContext is renamed to the source report so that
                // ExecuteAssociate resolves IDs for that report.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult result = service.ExecuteAssociate(queryContext);

                if (result != null)
                {
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_IntegralChangeSumRpt")
                    {
                        // The ID subquery is matched against a different column per source:
                        // RetailId here, Member.id for the trace source, and code for the
                        // use-summary source.
                        sql.Append(" Where MemberRetailDTO.RetailId in (" + result.DetailIDSql + ")");
                    }
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_MemberIntegralTraceRpt")
                    {
                        sql.Append(" Where Member.id in (" + result.DetailIDSql + ") ");
                        // Only the trace source narrows the rows by date; an empty result adds no
                        // date condition.
                        string assParam = GetAssociateParam(result);
                        if (!string.IsNullOrEmpty(assParam))
                        {
                            // The placeholder becomes the voucher date column. For example, begin
                            // B and end E give " and (MemberRetailDTO.voucherdate>='B' and
                            // MemberRetailDTO.voucherdate<='E') ".
                            assParam = string.Format(assParam, "MemberRetailDTO.voucherdate");
                            sql.Append(assParam);
                        }
                    }

                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_MemberUseSumRpt")
                    {
                        sql.Append(" Where MemberRetailDTO.code in (" + result.DetailIDSql + ")");
                    }
                }
            }
            else
            {
                sql.Append(sqlResult.WhereSql);
                sql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganSearchFiedMapping, this.sqlContext.SearchPlanInfo, "Store.idmarketingorgan"));
            }


            // abs keeps both positive and negative amounts and drops only rows where
            // steadcashintegral is zero.
            sql.Append(" and abs(MemberRetailDTO.steadcashintegral)>0 ");
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();


        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // The base class builds the default context first. The store type is then shown as its
            // enum item name instead of the raw ID, and the data-authority map is replaced.
            base.InitReportSqlContext(queryContext);
            this.sqlContext.SpecialFields.Add("Store_storetype", "(select Name from eap_EnumItem where id=Store.storetype)");
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;

        }

        /// <summary>
        /// Store rights are checked on the retail record's idstore and member rights on its
        /// idmember.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            var relaMapping = new Dictionary<string, string>
            {
               {"StoreDTO","MemberRetailDTO.idstore" },
                {"MemberDTO","MemberRetailDTO.idmember" }
            };
            return relaMapping;
        }

        /// <summary>
        /// Reads the optional "beginValue" and "endValue" entries from the associate result and
        /// returns a date-range fragment with {0} left for the caller's column. It returns an empty
        /// string when the dictionary is null or both values are empty.
        /// </summary>
        private string GetAssociateParam(ReportAssociateResult associateresult)
        {
            Dictionary<string, string> dicParam = associateresult.DetailIDSqlOfDict;
            string tempSqlJoin = string.Empty;
            string beginValue = string.Empty;
            string endValue = string.Empty;
            if (dicParam != null && dicParam.ContainsKey("beginValue"))
            {
                beginValue = dicParam["beginValue"];
            }
            if (dicParam != null && dicParam.ContainsKey("endValue"))
            {
                endValue = dicParam["endValue"];
            }
            if (!string.IsNullOrEmpty(beginValue) && !string.IsNullOrEmpty(endValue))
            {
                // Both bounds are inclusive, and their quotes are doubled so each value stays
                // inside its SQL literal.
                tempSqlJoin = " and ({0}>='" + beginValue.Replace("'", "''") + "' and {0}<='" + endValue.Replace("'", "''") + "') ";
            }
            else if (!string.IsNullOrEmpty(beginValue))
            {
                tempSqlJoin = " and ({0}>='" + beginValue.Replace("'", "''") + "') ";
            }
            else if (!string.IsNullOrEmpty(endValue))
            {
                tempSqlJoin = " and ({0}<='" + endValue.Replace("'", "''") + "') ";
            }
            return tempSqlJoin;
        }
    }
}
