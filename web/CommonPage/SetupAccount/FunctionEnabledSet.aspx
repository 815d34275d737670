<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<r:DropDownComboList ID="DropDownPanel" runat="server" /><l:Button ID="ButtonNext" runat="server" /><h:HtmlInputButton ID="ButtonCancel" runat="server" />
</form></body></html>
