<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.Tool.AccountClearControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"></form></body></html>
