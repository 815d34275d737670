<%@ Page Language="C#" Inherits="Ufida.T.UIP.Base.DialogPageBase, Ufida.T.UIP" %>
<%-- A dialog page (?MenuCode=..&taskId=..): its close hook clears the locks the function took under this page's URL. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e) { MenuCode = Request.QueryString["MenuCode"]; RequestUrl = Request.RawUrl; }
</script>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"></form></body></html>
