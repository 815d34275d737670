/*
 * Builds the SQL for the wage detail report on top of the detail-report template. The template
 * supplies the select, join, where, data-permission and order parts. This class joins them, and
 * the WHERE part depends on the search type. A drill-through from another report gets an ID filter
 * built from that report's associate SQL. A normal search gets the voucher-type rewrite.
 * InitReportSqlContext attaches the permission-to-column mapping that the template's
 * data-permission SQL uses.
 */
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.WL.Report.Service
{
    public class WarehousingLogisticsWageDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("Select ");
            sb.Append(sqlResult.SelectSql);
            sb.Append(sqlResult.JoinSql);
            // Both associated search types mean the query comes from another report, so the rows
            // are limited to IDs that report selects.
            if (sqlContext.ReportSearchType == ReportSearchType.Associated || sqlContext.ReportSearchType == ReportSearchType.AssociatedCol)
            {
                var s = ServiceFactory.getService<IReportAssociate>();
                // The source report name is written into the shared queryContext before
                // ExecuteAssociate reads it.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                var result = s.ExecuteAssociate(queryContext);
                // DetailIDSql is placed inside "in (...)", so it must be a query that returns one
                // ID column. The sum report prefixes its filter with such a SELECT for this
                // report.
                var a = " where LogisticsPieceWageSettleVoucherDetail.id in (" + result.DetailIDSql + ")";
                sb.Append(a);
            }
            else
            {
                sb.Append(WLReportFactory.GetVoucherTypeWhereSql(sqlResult.WhereSql));
            }
            // Data-permission SQL is appended in both branches, so drill-through rows are filtered
            // by permissions too.
            sb.Append(sqlResult.DataAuthSql);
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

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call fills the sqlContext field, which is then read here and given the
            // mapping.
            base.InitReportSqlContext(c);
            var detailSqlContext = sqlContext as DetailReportSqlContext;
            detailSqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return detailSqlContext;
        }
        /// <summary>
        /// Keys are data-permission type names. Values are the columns that the permission filter
        /// is applied to.
        /// </summary>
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
            // Returns the WHERE SQL built from the associate context without change, for callers
            // that drill from this report.
            var sqlContext = base.InitReportSqlContextForAssociate(c);
            var r = new ReportAssociateResult();
            var detailWhereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            r.DetailIDSql = detailWhereSql;
            return r;
        }
    }
}
