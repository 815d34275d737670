<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.PrintCenter.PrintCenterController, Ufida.T.SM.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"><div id="tree-side"><div id="tree-toolbar"></div></div><div id="search-side"></div></form></body></html>
