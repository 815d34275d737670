<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.PrintCenter.PrintCenterController, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>打印中心</title></head><body>
<script type="text/javascript" src="<%= ResolveUrl("~/v/s/CommonJS.js") %>"></script><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
function esc(s) { return String(s == null ? "" : s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
var center;
// the print solution types under a node ("root": the top ones), each type's own under it; a leaf is chosen by a click
function tree(nodeId) {
    var r = center.GetPrinttypeList(nodeId), html = "";
    if (r.error) return esc(r.error.Message);
    for (var i = 0; i < r.value.length; i++) {
        var n = r.value[i];
        html += n.IsLeaf ? "<li onclick=\"choose(" + esc(JSON.stringify(n.Value) + ", " + JSON.stringify(n.Text)) + ")\">" + esc(n.Text) + "</li>" : "<li>" + esc(n.Text) + tree(n.Value) + "</li>";
    }
    return "<ul>" + html + "</ul>";
}
function choose(id, name) { el("typeId").value = id; el("typeName").innerHTML = name; ShowSearchPage(id); }
// 打印 (1) / 预览 (2) of the chosen type, once its search condition is posted (PrintCenter.js): its report's url, then the script the print answers is run
function printType(operationType) {
    var id = el("typeId").value, src;
    if (id == "") return;
    src = center.GetReportIframeSrcById(id);
    if (src.error) return show(src);
    src = JSON.parse(src.value);
    if (!src.result) return show({ value: src.value });
    center.BtnPrintOrPrintViewEvent(id, src.value, operationType, function (r) { if (r.error) show(r); else { show(r); eval(r.value); } });
}
window.onload = function () { center = Ufida.T.SM.UIP.PrintCenter.PrintCenterController; el("tree").innerHTML = tree("root"); };
</script>
<div id="tree-side"><div id="tree-toolbar"></div><div id="tree"></div></div><div id="search-side">
打印方案类型 <span id="typeName"></span><input type="hidden" id="typeId" />
<input type="button" id="btnPrint" value="打印" disabled="disabled" onclick="ReadySqlWhere(1)" />
<input type="button" id="btnPreview" value="预览" disabled="disabled" onclick="ReadySqlWhere(2)" />
<div id="answer"></div>
<iframe id="searchFrame" frameborder="0" style="width:100%;height:400px"></iframe></div>
</form></body></html>
