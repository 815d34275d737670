/*
 * Builds the SQL for the gift coupon (IntegralForGift) detail report on top of the detail report
 * template, whose SqlResult supplies the select, join, where and data-permission fragments. For
 * drill-down or associated queries it asks the report association service for an ID subquery for
 * the source report. For two known source reports it limits the rows to those IDs and to voucher
 * state '189', and one of them also gets an optional voucher date range. Ordinary searches use the
 * template's where clause plus a marketing organization filter. InitReportSqlContext registers the
 * left-join mappings, a computed store type column and the permission field mapping.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 赠券明细表
    /// </summary>
    public class IntegralForGiftDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Maps each marketing organization search field to a name passed to GetSearchWhereSQL
            // together with the idmarketingorgan column. The map is used only in the ordinary
            // search branch.
            Dictionary<MarketingOrganSearchFields, string> dict = new Dictionary<MarketingOrganSearchFields, string>
        {
            { MarketingOrganSearchFields.MarketingOrganId, "MarketingOrgan.ID" },
            { MarketingOrganSearchFields.ContainChild, "ContainChild" },
            { MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild" },
        };
            // Fragments are joined exactly as given; the only text this method adds in front of
            // them is the leading Select keyword and its space.
            StringBuilder sbSql = new StringBuilder("Select ");
            sbSql.Append(sqlResult.SelectSql)
            .Append(sqlResult.JoinSql);


            if (this.sqlContext.ReportSearchType == Ufida.T.BAP.Base.ReportSearchType.DrillDown || this.sqlContext.ReportSearchType == Ufida.T.BAP.Base.ReportSearchType.Associate)
            {
                var reportAssociate = ServiceFactory.getService<IReportAssociate>();
                // queryContext.ReportName is overwritten with the source report's name so that
                // ExecuteAssociate resolves the association for that report.
                queryContext.ReportName = sqlContext.QueryString[ReportQueryContain.SourceReportName];

                var associateresult = reportAssociate.ExecuteAssociate(queryContext);
                // When the association result is null, or the source is neither of the two reports
                // below, no Where is added and only DataAuthSql follows the joins.
                if (associateresult != null)
                {
                    if (sqlContext.QueryString[ReportQueryContain.SourceReportName] == "ME_MemberIntegralTraceRpt")
                    {
                        // The voucher state condition is placed inside the parentheses after
                        // DetailIDSql, so it becomes part of the ID subquery rather than a
                        // condition of the outer Where.
                        sbSql.Append(" Where Member.id in (" + associateresult.DetailIDSql + " and IntegralForGift.voucherstate='189' ) ");

                        var reportParam = GetAssociateParam(associateresult);
                        if (!string.IsNullOrEmpty(reportParam))
                        {
                            // Fills every {0} in the template with the voucher date column. For
                            // example, with only beginValue set the clause becomes " and
                            // (IntegralForGift.voucherdate>='beginValue') ".
                            reportParam = string.Format(reportParam, "IntegralForGift.voucherdate");
                            sbSql.Append(reportParam);
                        }
                    }
                    if (sqlContext.QueryString[ReportQueryContain.SourceReportName] == "ME_IntegralChangeSumRpt")
                    {
                        sbSql.Append(" Where IntegralForGift.id in (" + associateresult.DetailIDSql + " and IntegralForGift.voucherstate='189' )");
                    }
                    
                }
            }
            else
            {
                // Rewrites the InventoryDTO.priuserdef references in the search where clause to
                // Inventory.priuserdef before appending it.
                sbSql.Append(sqlResult.WhereSql.Replace("InventoryDTO.priuserdef", "Inventory.priuserdef"));
                sbSql.Append(ReportSqlBuilder.GetSearchWhereSQL(dict, sqlContext.SearchPlanInfo, "IntegralForGift.idmarketingorgan"));
            }
            sbSql.Append(sqlResult.DataAuthSql);
            return sbSql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(sqlContext.ReportName);
            // Store_storetype is produced by a subquery that returns the eap_EnumItem name for
            // Store.storetype.
            sqlContext.SpecialFields.Add("Store_storetype", "(select Name from eap_EnumItem where id=Store.storetype)");
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>()
            {
                {"WarehouseDTO","IntegralForGiftDetailDTO.idwarehouse"},
                {"InventoryDTO","IntegralForGiftDetailDTO.idinventory"},
                {"UserDTO","IntegralForGift.makerId"},
                {"StoreDTO","IntegralForGift.idstore"},
                {"MemberDTO","IntegralForGift.idmember"},//对于单据中有会员字段的报表来说，都需要加上会员的权限过滤条件
            };
        }

        private string GetAssociateParam(ReportAssociateResult associateresult)
        {
            // DetailIDSqlOfDict may be null or lack either key. In both cases the missing bound
            // stays an empty string.
            Dictionary<string, string> dict = associateresult.DetailIDSqlOfDict;
            string beginValue = string.Empty;
            string endValue = string.Empty;
            string reportParam = string.Empty;

            if (dict != null && dict.ContainsKey("beginValue"))
            {
                beginValue = dict["beginValue"];
            }
            if (dict != null && dict.ContainsKey("endValue"))
            {
                endValue = dict["endValue"];
            }
            // Single quotes are doubled because each value is placed inside a quoted SQL literal
            // below.
            beginValue = (beginValue ?? string.Empty).Replace("'", "''");
            endValue = (endValue ?? string.Empty).Replace("'", "''");

            // Two bounds give a closed range and one bound gives a one-sided comparison. No bounds
            // give an empty string, which the caller skips.
            if (!string.IsNullOrEmpty(beginValue) && !string.IsNullOrEmpty(endValue))
            {
                reportParam = " and ({0}>='" + beginValue + "' and {0}<='" + endValue + "') ";
            }
            else if (!string.IsNullOrEmpty(beginValue))
            {
                reportParam = " and ({0}>='" + beginValue + "') ";
            }
            else if (!string.IsNullOrEmpty(endValue))
            {
                reportParam = " and ({0}<='" + endValue + "') ";
            }
            return reportParam;
        }

    }
}
