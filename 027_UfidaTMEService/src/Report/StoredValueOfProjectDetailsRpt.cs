/*
 * Builds the SQL for the project stored-value voucher detail report from the template's fragments.
 * First it replaces the settle style name column in the select list with a correlated subquery
 * that lists every settle style recorded for the same voucher. For drill-down or associated
 * queries it limits rows to the ID subquery from the report association service, adding an amount
 * sign filter for one source report. Ordinary searches use the template's where clause.
 * InitReportSqlContext starts from the base context, clears the special fields and sets the
 * permission field mapping.
 */
using System;
using System.Collections.Generic;
using Ufida.T.DR.Base;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ME.Service.Report
{
    public class StoredValueOfProjectDetailsRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            StringBuilder sbSql = new StringBuilder(" select ");
            string selectSql = sqlResult.SelectSql;
            // Each comma-separated piece is handled as one select column. The pieces are joined
            // again with commas afterwards, so columns that are not replaced keep their exact
            // text.
            string[] strList = selectSql.Split(',');
            for (int i = 0; i < strList.Length; i++)
            {
                Regex reg = new Regex(@"\s+");
                string selectColumn = strList[i];
                // A piece is replaced only when, with all whitespace removed, it equals
                // SettleStyle.NameasSettleStyle_Name, ignoring case; for example "SettleStyle.Name
                // as SettleStyle_Name" matches. The cheaper Contains test runs first.
                if (selectColumn.Contains("SettleStyle_Name") && reg.Replace(selectColumn, string.Empty).Equals("SettleStyle.NameasSettleStyle_Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    strList[i] = reg.Replace(selectColumn, string.Empty);
                    // FOR XML PATH('') concatenates each matching SettleStyle.Name, followed by a
                    // space, into one string per voucher. A voucher settled in two ways therefore
                    // shows both names, separated by a space.
                    strList[i] = strList[i].Replace("SettleStyle.NameasSettleStyle_Name",
                       "(SELECT SettleStyle.Name+' '" +
                       " FROM ME_ProjectStorage_MutiSettle AS ProjectStorageVoucherMutiSettleDetail" +
                       " LEFT JOIN AA_SettleStyle AS SettleStyle" +
                       " ON SettleStyle.id = ProjectStorageVoucherMutiSettleDetail.IdsettleStyle" +
                       " WHERE ProjectStorageVoucherMutiSettleDetail.idProjectStorageVoucherDTO = ProjectStorageVoucherProjectDetail.idProjectStorageVoucherDTO" +
                       " FOR XML PATH('')) AS SettleStyle_Name"
                        );
                }
            }
            selectSql = string.Join(",", strList);
            sbSql.Append(selectSql);
            sbSql.Append(sqlResult.JoinSql);

            if (this.sqlContext.ReportSearchType == ReportSearchType.DrillDown || this.sqlContext.ReportSearchType == ReportSearchType.Associate)
            {
                var reportAssociate = ServiceFactory.getService<IReportAssociate>();
                queryContext.ReportName = sqlContext.QueryString[ReportQueryContain.SourceReportName];

                var associateresult = reportAssociate.ExecuteAssociate(queryContext);
                if (associateresult != null)
                {
                    // queryContext.ReportName was just set to the source report name, so this test
                    // reads the same value as the check against QueryString below.
                    if (queryContext.ReportName == "ME_ProjectStorageCheckAccountSumRpt")
                    {
                        sbSql.Append("where  ProjectStorageVoucherProjectDetail.id in (" + reportAssociate.ExecuteAssociate(queryContext).DetailIDSql + ")");
                        // VoucherType 56749 selects detail rows with a negative Amount; any other
                        // value, or none, selects rows with a positive Amount. Rows with a zero
                        // Amount are excluded either way.
                        if (!string.IsNullOrEmpty(sqlContext.QueryString["VoucherType"]) && sqlContext.QueryString["VoucherType"] == "56749")
                        {
                            sbSql.Append(" and ProjectStorageVoucherProjectDetail.Amount < 0");
                        }
                        else
                        {
                            sbSql.Append(" and ProjectStorageVoucherProjectDetail.Amount > 0");
                        }
                    }
                    if (sqlContext.QueryString[ReportQueryContain.SourceReportName] == "ME_MemberIntegralTraceRpt")
                    {
                        sbSql.Append(" where ProjectStorageVoucher.id IN (" + associateresult.DetailIDSql + ")");
                    }
                }
            }
            else
            {
                sbSql.Append(sqlResult.WhereSql);
            }
            sbSql.Append(sqlResult.DataAuthSql);
            return sbSql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // Takes the context built by the base class, then replaces SpecialFields with an empty
            // dictionary so that no computed columns apply to this report.
            sqlContext = base.InitReportSqlContext(c);
            sqlContext.DataAuthFieldMapping = new Dictionary<string, string>();
            sqlContext.SpecialFields = new Dictionary<string, string>();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>()
            {
                {"PersonDTO","ProjectStorageVoucherProjectDetail.IdPerson"},
                {"UserDTO","ProjectStorageVoucher.MakerId"},
                {"MemberDTO","ProjectStorageVoucher.idmember"},//对于单据中有会员字段的报表来说，都需要加上会员的权限过滤条件
                {"StoreDTO","Store.id"}
            };
        }
    }
}
