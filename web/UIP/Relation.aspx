<%@ Page Language="C#" Inherits="Ufida.T.UIP.ViewManager.View, Ufida.T.UIP" %>
<%@ Implements Interface="Ufida.T.UIP.Associate.IGetAssociateControl" %>
<script runat="server">
    public GridView CurrentGrid { get { return GridDoc1; } }
</script>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"><asp:GridView ID="GridDoc1" runat="server" /></form></body></html>
