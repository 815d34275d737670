<%@ Page Language="C#" Inherits="Lanmeria.EAP.TSystem.Web.UI.Page" %>
<%@ Register Assembly="Ufida.T.EAP.SearchControl" Namespace="Ufida.T.EAP.SearchControl" TagPrefix="sc" %>
<%-- A report's query dialog (?SearchName=..&Style=Report): filters, group/sum columns, display options; the browser calls AjaxReportHelp. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e) { AjaxPro.Utility.RegisterTypeForAjax(typeof(AjaxReportHelp), this); rsc.SearchPlanManager.LoadSearchPlan(); }
</script>
<html><head runat="server"><title>ReportSearch</title></head><body>
<form id="form1" runat="server">
<sc:ReportSearchControl ID="rsc" runat="server" />
</form></body></html>
