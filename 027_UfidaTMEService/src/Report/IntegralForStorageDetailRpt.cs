/*
 * Builds the query for a detail report of integral-to-stored-value records by appending the
 * template's select, join, where, data-authority and order-by fragments after a "Select " prefix.
 * On a drill-down or associate search, the IReportAssociate service resolves a detail-ID subquery
 * from the source report, and the rows are filtered by ID. On a normal search, the template where
 * clause is combined with a marketing-organisation filter. Data-authority and ordering SQL are
 * appended on both paths, in that order.
 */
using System.Collections.Generic;
using System.Linq;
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
    /// 积分转储值明细表
    /// </summary>
    public class IntegralForStorageDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Maps each organisation search field to the search-plan item name that
            // ReportSqlBuilder.GetSearchWhereSQL reads; it is used only on the normal search path.
            Dictionary<MarketingOrganSearchFields, string> marketingOrganSearchFiedMapping = new Dictionary<MarketingOrganSearchFields, string>
            {
                { MarketingOrganSearchFields.ID,"MarketingOrgan.ID"},{MarketingOrganSearchFields.ContainChild,"ContainChild"},{MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
            };

            StringBuilder sql = new StringBuilder("Select ");
            sql.Append(sqlResult.SelectSql).Append(sqlResult.JoinSql);
            // DrillDown and Associate searches come from another report, so the user's own where
            // clause and organisation filter are not applied on this path.
            if (this.sqlContext.ReportSearchType == ReportSearchType.DrillDown || this.sqlContext.ReportSearchType == ReportSearchType.Associate)
            {
                var service = ServiceFactory.getService<IReportAssociate>();
                // The inherited queryContext is changed in place so that ExecuteAssociate resolves
                // IDs against the report the user came from rather than this one.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult result = service.ExecuteAssociate(queryContext);

                // If the result is null, or the source name matches none of the four branches
                // below, no ID filter is added and the data-authority SQL follows the join
                // directly.
                if (result != null)
                {
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_MemberStorageSumRpt")
                    {
                        // Only this source adds a voucherstate condition as well as the ID filter;
                        // the other three sources filter by ID alone.
                        sql.Append(" where IntegralForStorageDetailDTO.id IN (" + result.DetailIDSql + ") and IntegralForStorageDetailDTO_IntegralForStorage.voucherstate='189'");
                    }
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_IntegralChangeSumRpt")
                    {
                        sql.Append(" where IntegralForStorageDetailDTO.id IN (" + result.DetailIDSql + ") ");
                    }
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_MemberIntegralTraceRpt")
                    {
                        sql.Append(" where IntegralForStorageDetailDTO.id IN (" + result.DetailIDSql + ") ");
                    }
                    if (this.sqlContext.QueryString["SourceReportName"] == "ME_MemberStorageChangeSumRpt")
                    {
                        sql.Append(" where IntegralForStorageDetailDTO.id IN (" + result.DetailIDSql + ") ");
                    }
                }
            }
            else
            {
                sql.Append(sqlResult.WhereSql);
                // Organisation matching is done on the idmarketingorgan column of the
                // integral-for-storage voucher.
                sql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganSearchFiedMapping, this.sqlContext.SearchPlanInfo, "IntegralForStorageDetailDTO_IntegralForStorage.idmarketingorgan"));
            }
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();

        }

    }
}
