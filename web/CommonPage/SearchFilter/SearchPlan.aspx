<%@ Page Language="C#" Inherits="Lanmeria.EAP.TSystem.Web.UI.Page" %>
<%@ Register Assembly="Ufida.T.EAP.SearchControl" Namespace="Ufida.T.EAP.SearchControl" TagPrefix="sc" %>
<%-- A list's filter panel (?SearchName=..&Style=..[&Planid=..]) and its plan manager (save, save as, rename, delete, switch). --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e) { spm.LoadSearchPlan(); }
</script>
<html><head runat="server"><title>SearchPlan</title></head><body>
<form id="form1" runat="server">
<sc:SimpleSearchControl ID="spc" runat="server" />
<sc:SearchPlanManager ID="spm" runat="server" SearchPlanControlID="spc" />
</form></body></html>
