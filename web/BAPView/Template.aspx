<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"><l:PlaceHolder ID="tips" runat="server" /></form></body></html>
