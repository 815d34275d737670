<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.EnumControl.EnumListController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Ufida.T.Platform.Core" %>
<script runat="server">
protected override Ufida.T.EAP.WebControls.Grid.TongGrid EnumGrid { get { return enumGrid; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl PagerGrid { get { return divPager; } }
protected override Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl LoadingTip { get { return divLoading; } }
</script>
<html><head runat="server"><meta charset="utf-8" /><title></title></head><body><form id="form1" runat="server">
<script type="text/javascript" src="<%= Ufida.T.EAP.SearchControl.Utility.getHtcJSurl("CommonJS.js") %>"></script>
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function esc(s) { return String(s == null ? "" : s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
// the kinds of enumerations ("root"), each kind's enumerations under it (their titles as HtmlChange gives them); an enumeration's items are shown by a click
function tree(value) {
    var r = EnumPage.LoadTreeNodes(value), html = "";
    if (r.error) return esc(r.error.Message);
    for (var i = 0; i < r.value.length; i++) {
        var n = r.value[i];
        html += value == "root" ? "<li>" + n.Text + tree(n.Value) + "</li>" : "<li onclick=\"cur = " + esc(JSON.stringify([n.Value.split("#")[0], n.Text, value, n.Value.split("#")[1] || ""])) + "; items(cur[0])\">" + n.Text + "</li>";
    }
    return "<ul>" + html + "</ul>";
}
// the enumeration's items in enumGrid (its first page, of the size the pager shows), a row each under the grid's header, as the grid draws them
function items(enumId) {
    var r = EnumPage.GetEnumItemList(enumId, size(), 1, 0, 0, ""), grid = el("enumGrid"), html = "";
    if (r.error) return alert(r.error.Message);
    for (var i = 0; i < r.value.length; i++) {
        var row = r.value[i];
        html += (row.ID == null ? "<tr>" : "<tr data-id=\"" + esc(row.ID) + "\">") + "<td contenteditable=\"true\">" + [row.EnumCode, row.Name, row.DefaultValue, row.bUsed, row.Remark].map(esc).join("</td><td contenteditable=\"true\">") + "</td></tr>";
    }
    grid.innerHTML = grid.rows[0].outerHTML + html;
    for (i = 0; i < r.value.length; i++) grid.rows[i + 1].item = r.value[i];
}
function size() { var pager = el("divPager").getElementsByTagName("select")[0]; return pager ? +pager.value : 100; }
// the toolbars' commands on the enumeration clicked (cur: its id, title, kind, name) and the row clicked (sel); 退出 has no method to run
var cur = null, sel = null;
function item(tr, position, state) {
    var c = [].map.call(tr.cells, function (td) { return td.textContent.trim(); }), it = tr.item || {};
    return { Id: it.ID || null, Code: c[0], Name: c[1], DefaultValue: c[2], CustomUse: c[3] != "false", Remark: c[4], Position: position, IsExtend: it.IsExtend ? 1 : 0, RowState: state || (it.ID ? "modified" : "added"), EditState: "" };
}
function submit(list) {
    var r = EnumPage.SubmitData(JSON.stringify(list), cur[0], size(), 1, 0, 0);
    if (r.error || !r.value) alert(r.error ? r.error.Message : r.value);
    items(cur[0]);
}
function Radtoolbar_Click_Handler(command) {
    var grid = el("enumGrid"), rows = [].slice.call(grid.rows, 1), i = rows.indexOf(sel), j = command == "UpMove" ? i - 1 : i + 1, r;
    if (!cur && command != "rpNewAdd" || /^rp(Modify|Delete)$/.test(command) && cur[2] != "UserEnum") return;
    if (command == "AddRow") grid.insertRow(-1).innerHTML = new Array(6).join("<td contenteditable=\"true\"></td>");
    if (command == "DelRow" && i >= 0) {
        if (sel.item && sel.item.ID && (r = EnumPage.CheckEnumItemDeleteByID(sel.item.ID, cur[0]).value)) return alert(r);
        if (sel.item && sel.item.ID) { sel.deleted = true; sel.style.display = "none"; } else grid.deleteRow(i + 1);
    }
    if (command == "Save") submit(rows.map(function (tr, k) { return item(tr, k + 1, tr.deleted && "deleted"); }));
    // the row and the one above (below) it change places: their positions as stored (GetYinZiEnumIds), the lower one first
    if (/^(Up|Down)Move$/.test(command) && i >= 0 && j >= 0 && j < rows.length) {
        var a = Math.min(i, j), p = EnumPage.GetYinZiEnumIds(a + 1, a + 2, cur[0]).value;
        submit([item(rows[a + 1], +p[1]), item(rows[a], +p[0])]);
    }
    if (command == "rpNewAdd" && (r = prompt("", ""))) alert(EnumPage.SaveEnum("", "", r, 1).value);
    if (command == "rpModify" && (r = prompt("", cur[1]))) alert(EnumPage.SaveEnum(cur[3], cur[0], r, 2).value);
    if (command == "rpDelete" && confirm(cur[1])) alert(EnumPage.DelEnum(cur[0], cur[1], cur[2]).value);
    if (/^rp/.test(command)) el("tree").innerHTML = tree("root");
}
window.onload = function () { el("tree").innerHTML = tree("root"); el("enumGrid").onclick = function (e) { sel = e.target.closest("tr"); }; };
</script>
<div id="toolbarContainer"></div><div id="imageToolbarContainer"></div><div id="tree"></div>
<g:TongGrid ID="enumGrid" runat="server" /><h:HtmlGenericControl ID="divPager" runat="server" /><h:HtmlGenericControl ID="divLoading" runat="server" />
</form></body></html>
