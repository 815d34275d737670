<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.AuxiliaryAccountingListController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:PlaceHolder ID="tips" runat="server" /><l:Button ID="save" runat="server" /><l:Button ID="cancel" runat="server" />
</form></body></html>
