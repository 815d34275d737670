using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.WL.Report.Service
{
    /// <summary>
    /// 物流报表工厂
    /// </summary>
    public class WLReportFactory: IReportQuery
    {
        /// <summary>
        /// Routes by ReportName to a new report instance on each call; an unknown name throws.
        /// </summary>
        public ReportQueryResult Execute(ReportQueryContext c)
        {
            Dictionary<string, IReportQuery> list = new Dictionary<string, IReportQuery>();
            list.Add("WL_WarehousingLogisticsWageDetailRpt", new WarehousingLogisticsWageDetailRpt());
            list.Add("WL_WarehousingLogisticsWageSumRpt", new WarehousingLogisticsWageSumRpt());
            if (!list.ContainsKey(c.ReportName))
            {
                throw new Exception("不支持此报表");
            }
            return list[c.ReportName].Execute(c);
        }

        /// <summary>
        /// Null or empty input gives an empty string. Only the two known voucher type names are
        /// swapped for their codes; other text is left as it is.
        /// </summary>
        private static string GetVoucherTypeCodeByName(string condition)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(condition))
            {
                result = condition.Replace("司机工资核算单", "WL10").Replace("其他工资核算单", "WL20");
            }
            return result;
        }
        public static string GetVoucherTypeWhereSql(string whereSql)
        {
            // Finds the first "PieceWageSettle.VoucherTypeCode in (...)" case-insensitively; the
            // lazy \S+? stops the list at the first ")" and cannot include spaces. Only that
            // matched text is rewritten, so the rest of the clause stays in place.
            var match = Regex.Match(whereSql, @"PieceWageSettle.VoucherTypeCode\s+?in\s+?\((\S+?)\)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                whereSql = whereSql.Substring(0, match.Index)
                    + GetVoucherTypeCodeByName(match.Value)
                    + whereSql.Substring(match.Index + match.Length);
            }
            return whereSql;
        }
    }
}
