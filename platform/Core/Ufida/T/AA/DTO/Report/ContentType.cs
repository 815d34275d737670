// Stand-in (037): platform types of Ufida.T.AA.DTO.Report that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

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
    public class TReportPrintCtrl
    {
        public dynamic ReportPrintParameter { get; set; }
        public dynamic SetTemplateIdList(params object[] args) { return null; }
        public dynamic SetParamenter(params object[] args) { return null; }
        public dynamic getReportDataWithCalta(params object[] args) { return null; }
        public dynamic ReportCenterPrintCallBackScript(params object[] args) { return null; }
        public TReportPrintCtrl() { }
        public TReportPrintCtrl(params object[] args) { }
    }
}
