<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.DefragmentationControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>数据碎片整理</title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
window.onload = function () {
    Defragmentation.GetAccountInfo(function (r) {
        if (r.error) return show(r);
        for (var i = 0; i < r.value.length; i++) el("dsName").options.add(new Option(r.value[i].cAcc_Num + " " + r.value[i].cAcc_Name, r.value[i].dsName));
    });
};
</script>
账套 <select id="dsName"></select>
<input type="button" id="btnAnalyse" value="分析" onclick="Defragmentation.Analyse(el('dsName').value, show)" />
<input type="button" id="btnDefragment" value="整理" onclick="Defragmentation.Defragmentation(el('dsName').value, show)" />
<input type="button" id="btnResult" value="整理结果" onclick="Defragmentation.GetResult(show)" />
<input type="button" id="btnClearTable" value="清空临时表" onclick="Defragmentation.ClearTable(show)" />
<div id="answer"></div>
</form></body></html>
