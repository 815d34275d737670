/*
 * Builds the SQL for the wage summary report on the sum-report template. It joins the select, join
 * and voucher-type-rewritten WHERE parts, then the data-permission SQL. A GROUP BY is added for
 * crosstabs, then the ordering. As an IReportAssociate, it also supplies the ID subquery that the
 * detail report uses when a user drills from a summary row to its details.
 */
using System.Text;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.WL.Report.Service
{
    public class WarehousingLogisticsWageSumRpt : SumReportTemplateBase, IReportAssociate
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("Select ");
            sb.Append(sqlResult.SelectSql);
            sb.Append(sqlResult.JoinSql);
            // The voucher-type names in the filter become codes before the filter joins the SQL,
            // in the same way as in the detail report.
            var whereSql = WLReportFactory.GetVoucherTypeWhereSql(sqlResult.WhereSql);
            sb.Append(whereSql);
            sb.Append(sqlResult.DataAuthSql); 

            // Only crosstab reports get a GROUP BY, built from the template's GroupBySql.
            if (sqlContext.ReportType == ReportType.Crosstab)
            {
                sb.Append(" group by " + sqlResult.GroupBySql);
            }

            // Both branches append the same ORDER BY.
            if (sqlContext.ReportType == ReportType.List)
            {
                sb.Append(sqlResult.OrderBySql);
            }
            else
            {
                sb.Append(sqlResult.OrderBySql);
            }
            return sb.ToString();
        }
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            var sumSqlContext = sqlContext as SumReportSqlContext;
            // The same permission columns as in the detail report, so both reports filter the same
            // rows.
            sumSqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sumSqlContext;
        }
        protected System.Collections.Generic.Dictionary<string, string> GetDataAuthFieldMapping()
        {
            var mapping = new System.Collections.Generic.Dictionary<string, string>();
            mapping["DepartmentDTO"] = "LogisticsPieceWageSettleVoucherDataDetail.idDepartment";
            mapping["PersonDTO"] = "LogisticsPieceWageSettleVoucherDataDetail.idPerson";
            mapping["UserDTO"] = "PieceWageSettle.makerid";
            mapping["InventoryDTO"] = "LogisticsPieceWageSettleVoucherDataDetail.idinventory";
            mapping["PartnerDTO"] = "LogisticsPieceWageSettleVoucherDataDetail.IdCustomer";
            return mapping;
        }
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            var sqlContext =base.InitReportSqlContextForAssociate(c);
            var r= new ReportAssociateResult();
            var detailWhereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // The comparison is exact, so the name must match with this casing for the prefix to
            // be added.
            if (sqlContext.QueryString["reportname"] == "WL_WarehousingLogisticsWageDetailRpt")
            {
                // The prefix turns the summary filter into "SELECT PBC_b.ID FROM
                // PBC_PieceWageSettle_b PBC_b ...". The detail report wraps that query in its "in
                // (...)" filter.
                detailWhereSql = " SELECT PBC_b.ID FROM  PBC_PieceWageSettle_b PBC_b " + detailWhereSql;
            }
           
            // For any other target report, the bare WHERE SQL is returned.
            r.DetailIDSql = detailWhereSql;
            return r;
        }
    }
}
