// Stand-in (037): platform types of Ufida.T.AA.DTO.Report that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.AA.DTO.Report
{
    public enum ContentType
    {
        Image, ImageLink, Link, Text, TextLink, ImageActionLink
    }
    public class FilterItemPrint
    {
    }

    public interface IReportPrint
    {
        dynamic GetReportData(params object[] args);
    }

    public class ReportPrintParameter
    {
        public dynamic ReportName { get; set; }
        public dynamic PageIndex { get; set; }
        public dynamic PageSize { get; set; }
        public dynamic FilterItems { get; set; }
        public dynamic QueryType { get; set; }
        public dynamic URL { get; set; }
    }

    public enum SuperLinkOpenMode
    {
        SystemPage, OutSide
    }
    /// <summary>
    /// The print of a report from the print centre: the report, the query of its data (its URL and query type), its print templates and
    /// print parameters. ReportCenterPrintCallBackScript is the browser's script that opens the report print page with them.
    /// </summary>
    public class TReportPrintCtrl
    {
        private readonly string reportName;
        private readonly List<string> templateIds = new List<string>();
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public TReportPrintCtrl() { }
        public TReportPrintCtrl(string reportName) { this.reportName = reportName; }
        public ReportPrintParameter ReportPrintParameter { get; set; }
        public void SetTemplateIdList(string templateIds) { this.templateIds.AddRange((templateIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); }
        public void SetParamenter(string name, string value) { parameters[name] = value; }
        public dynamic getReportDataWithCalta(params object[] args) { return null; }

        /// <summary>The script that opens the report print page: print ("print") or preview ("printpreview") of the report's data read at its URL.</summary>
        public string ReportCenterPrintCallBackScript(string printType, string reportName, string templateId, string reportUrl, string queryType, string taskSessionId)
        {
            System.Collections.Specialized.NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            query["printType"] = "report";
            query["status"] = printType;
            query["reportName"] = reportName ?? this.reportName;
            query["templateId"] = string.Join(",", new[] { templateId }.Concat(templateIds).Where(t => !string.IsNullOrEmpty(t)).Distinct());
            query["url"] = ReportPrintParameter != null && ReportPrintParameter.URL != null ? (string)ReportPrintParameter.URL : reportUrl;
            query["queryType"] = queryType;
            query["taskSessionID"] = taskSessionId;
            foreach (KeyValuePair<string, string> p in parameters) query[p.Key] = p.Value;
            return "window.open('CommonPage/Print/ReportPrint.aspx?" + System.Web.HttpUtility.JavaScriptStringEncode(query.ToString()) + "');";
        }
    }
}
