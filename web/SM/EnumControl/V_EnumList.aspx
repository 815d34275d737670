<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.EnumControl.EnumListController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Ufida.T.Platform.Core" %>
<script runat="server">
protected override Ufida.T.EAP.WebControls.Grid.TongGrid EnumGrid { get { return enumGrid; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl PagerGrid { get { return divPager; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl LoadingTip { get { return divLoading; } }
</script>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<div id="toolbarContainer"></div><div id="imageToolbarContainer"></div>
<g:TongGrid ID="enumGrid" runat="server" /><h:HtmlGenericControl ID="divPager" runat="server" /><h:HtmlGenericControl ID="divLoading" runat="server" />
</form></body></html>
