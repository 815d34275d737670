<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.SetupAccount.CreateAccount.SetupAccountFunctionEnabledSetController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:Button ID="ButtonPre" runat="server" /><l:Button ID="ButtonNext" runat="server" /><h:HtmlInputButton ID="ButtonCancel" runat="server" />
</form></body></html>
