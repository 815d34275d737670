/*
 * Plain data shapes passed around tax filing: a submission result, a pre-filing check result, a
 * request package carrying month, quarter and year data with company details, and a block of
 * descriptive extras. None of them holds logic, and the property names are kept exactly as they
 * stand.
 */
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.DTO.QuickTax
{
    /// <summary>交给报税客户端的数据。</summary>
    public class TaxSubmitInfo
    {
        public bool result { get; set; }
        public string errorCode { get; set; }
        public string source { get; set; }
        public string taxNo { get; set; }
        public string period { get; set; }
        public string data { get; set; }
        public string extra { get; set; }
        public string checkUrl { get; set; }
        public string checkUrlPara { get; set; }
        /// <summary>
        /// No list is created here, so the report id list is null until assigned.
        /// </summary>
        public List<int> TaxReportIDS { get; set; }
    }

    /// <summary>报税前检查的结果。</summary>
    public class TaxCheckInfo
    {
        public bool result { get; set; }
        public string errorCode { get; set; }
        public string taxArea { get; set; }
        public string taxNo { get; set; }
        public string entName { get; set; }
        public string taxYear { get; set; }
        public string taxPeriod { get; set; }
        public string TaxPayerType { get; set; }
        public string idIndustryType { get; set; }
        public string industryType { get; set; }
        public bool isImported { get; set; }
        public bool isMonth { get; set; }
        /// <summary>
        /// Both string arrays start null until set.
        /// </summary>
        public string[] templates { get; set; }
        public string[] shouldCreateIDS { get; set; }
        /// <summary>
        /// A DataTable, so its columns are whatever the code that fills it defines.
        /// </summary>
        public System.Data.DataTable reportList { get; set; }
    }

    /// <summary>报税数据包。</summary>
    public class RequestTaxData
    {
        public string monthData { get; set; }
        public string quarterData { get; set; }
        public string yearData { get; set; }
        /// <summary>
        /// All three extras share the MonthExtra type, which declares no members.
        /// </summary>
        public MonthExtra monthExtra { get; set; }
        public MonthExtra quarterExtra { get; set; }
        public MonthExtra yearExtra { get; set; }
        /// <summary>
        /// Company identity for the package: tax number, name and asTag.
        /// </summary>
        public EntData entData { get; set; }
    }

    /// <summary>
    /// Declares no members; monthExtra, quarterExtra and yearExtra on RequestTaxData all use it.
    /// </summary>
    public class MonthExtra
    {
    }

    public class EntData
    {
        public string taxNo { get; set; }
        public string entName { get; set; }
        public string asTag { get; set; }
    }

    /// <summary>报税数据包的附加信息。</summary>
    public class Extra
    {
        /// <summary>
        /// Every field is a string, including commitTime, so no format is enforced here.
        /// </summary>
        public string product { get; set; }
        public string version { get; set; }
        public string dog { get; set; }
        public string region { get; set; }
        public string taxPayer { get; set; }
        public string bookId { get; set; }
        public string bookName { get; set; }
        public string asTag { get; set; }
        public string commitTime { get; set; }
        public string content { get; set; }
    }
}
