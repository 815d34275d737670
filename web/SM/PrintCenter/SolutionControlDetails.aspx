<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.PrintCenter.PrintCenterDetail, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="s" Namespace="Ufida.T.EAP.SearchControl" Assembly="Ufida.T.EAP.SearchControl" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<s:ReportSearchControl ID="reportQueryPlan" runat="server" /><s:SimpleSearchControl ID="voucherQueryPlan" runat="server" />
<l:TextBox ID="txtParas" runat="server" /><l:Button ID="btnReadySqlWhere" runat="server" /><h:HtmlGenericControl ID="divScript" runat="server" />
</form></body></html>
