<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.Upgrade.UpgradeControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"></form></body></html>
