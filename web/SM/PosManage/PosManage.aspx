<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.PosManage.PosManageController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:Label ID="accountLabel" runat="server" /><r:RefComboBox ID="account" runat="server" /><l:Label ID="storeLabel" runat="server" /><r:RefComboBox ID="store" runat="server" />
<l:Label ID="statusLabel" runat="server" /><r:RefComboBox ID="status" runat="server" /><r:DropDownComboList ID="dropDownList" runat="server" />
</form></body></html>
