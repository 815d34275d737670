<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.TaskManage.TaskManageController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:Label ID="accountLabel" runat="server" /><r:RefComboBox ID="account" runat="server" /><l:Label ID="userLabel" runat="server" /><r:RefComboBox ID="user" runat="server" />
<l:Label ID="statusLabel" runat="server" /><r:RefComboBox ID="status" runat="server" /><r:DropDownComboList ID="dropDownList" runat="server" />
<l:PlaceHolder ID="tips" runat="server" /><l:Button ID="save" runat="server" />
</form></body></html>
