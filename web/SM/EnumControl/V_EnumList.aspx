<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.EnumControl.EnumListController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Ufida.T.Platform.Core" %>
<script runat="server">
protected override Ufida.T.EAP.WebControls.Grid.TongGrid EnumGrid { get { return enumGrid; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl PagerGrid { get { return divPager; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl LoadingTip { get { return divLoading; } }
</script>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function esc(s) { return String(s == null ? "" : s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
// the kinds of enumerations ("root"), each kind's enumerations under it (their titles as HtmlChange gives them); an enumeration's items are shown by a click
function tree(value) {
    var r = EnumPage.LoadTreeNodes(value), html = "";
    if (r.error) return esc(r.error.Message);
    for (var i = 0; i < r.value.length; i++) {
        var n = r.value[i];
        html += value == "root" ? "<li>" + n.Text + tree(n.Value) + "</li>" : "<li onclick=\"items(" + esc(JSON.stringify(n.Value.split("#")[0])) + ")\">" + n.Text + "</li>";
    }
    return "<ul>" + html + "</ul>";
}
// the enumeration's items in enumGrid (its first page, of the size the pager shows), a row each under the grid's header, as the grid draws them
function items(enumId) {
    var pager = el("divPager").getElementsByTagName("select")[0], r = EnumPage.GetEnumItemList(enumId, pager ? +pager.value : 100, 1, 0, 0, ""), grid = el("enumGrid"), html = "";
    if (r.error) return alert(r.error.Message);
    for (var i = 0; i < r.value.length; i++) {
        var row = r.value[i];
        html += (row.ID == null ? "<tr>" : "<tr data-id=\"" + esc(row.ID) + "\">") + "<td>" + [row.EnumCode, row.Name, row.DefaultValue, row.bUsed, row.Remark].map(esc).join("</td><td>") + "</td></tr>";
    }
    grid.innerHTML = grid.rows[0].outerHTML + html;
}
window.onload = function () { el("tree").innerHTML = tree("root"); };
</script>
<div id="toolbarContainer"></div><div id="imageToolbarContainer"></div><div id="tree"></div>
<g:TongGrid ID="enumGrid" runat="server" /><h:HtmlGenericControl ID="divPager" runat="server" /><h:HtmlGenericControl ID="divLoading" runat="server" />
</form></body></html>
