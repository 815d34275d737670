<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.PrintSetting.PrintSettingController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Ufida.T.Platform.Core" %>
<script runat="server">
public override Ufida.T.EAP.WebControls.Grid.TongGrid CurGrid { get { return printSetGrid; } }
</script>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<g:TongGrid ID="printSetGrid" runat="server" />
</form></body></html>
