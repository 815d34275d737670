<%@ Page Language="C#" Inherits="Ufida.T.UIP.ViewManager.View, Ufida.T.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"></form></body></html>
