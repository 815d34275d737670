/*
 * Builds the SQL for a report of members that have no retail record, by adding a NOT IN over
 * AA_DR_MemberRetail to the template's member query. The subquery is limited to the VoucherDate
 * search range when one is given, and the finished SQL is also stored in the result's SQL buffer
 * for filter searches.
 */
using System.Text;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;

namespace Ufida.T.ME.Service.Report
{
    public class RetailNoRecordDetailRpt: DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder retailSql = new StringBuilder();
            retailSql.Append(" select ");
            retailSql.Append(sqlResult.SelectSql);
            retailSql.Append(sqlResult.JoinSql);
            retailSql.Append(sqlResult.WhereSql);
            //条件查询
            retailSql.Append("and MemberDTO.id not in ");
            // idmember is not null matters: one NULL in a NOT IN list makes the test unknown for
            // every member, so no row would be returned.
            retailSql.Append("( select idmember from AA_DR_MemberRetail where idmember is not null ");
            string dateWhereSql = string.Empty;
            if (this.sqlContext.SearchPlanItems["VoucherDate"] != null)
            {
                dateWhereSql = ReportSqlBuilder.GetSqlWhereByItemInfo(this.sqlContext.SearchPlanItems["VoucherDate"]);
            }
            // Without a VoucherDate item the subquery is unrestricted, so only members with no
            // retail record at all remain.
            if (!string.IsNullOrEmpty(dateWhereSql.Trim()))
            {
                retailSql.Append(" and " + dateWhereSql);
            }
            retailSql.Append(")");

            retailSql.Append(sqlResult.DataAuthSql);

            if (this.sqlContext.ReportType == ReportType.SIMPLE && !string.IsNullOrEmpty(sqlResult.GroupBySql))
            {
                retailSql.Append(" group by " + sqlResult.GroupBySql);
            }
            // Ordering is left out for filter searches.
            if (this.queryContext.FilterContext == null || !this.queryContext.FilterContext.IsFilterSearch)
            {
                retailSql.Append(sqlResult.OrderBySql);
            }
            sqlResult.SqlBufferDict.Add("BAP_ReportSqlTemplateForFilter", retailSql.ToString());
            return retailSql.ToString();
        }

    }
}
