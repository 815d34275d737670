<%@ Page Language="C#" Inherits="Ufida.T.UIP.ViewManager.View, Ufida.T.UIP" %>
<%@ Implements Interface="Ufida.T.UIP.Associate.IGetAssociateControl" %>
<script runat="server">
    public GridView CurrentGrid { get { return GridDoc1; } }
</script>
<html><head runat="server"><meta charset="utf-8" /><title></title><link rel="stylesheet" type="text/css" href="../App_Themes/Ufida/common.css" />
<script type="text/javascript" src="../JS/MessageBox.js"></script><script type="text/javascript" src="js/Relation.js"></script></head>
<body><form id="form1" runat="server"><asp:GridView ID="GridDoc1" runat="server" /></form></body></html>
