<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>打印方案类型</title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
window.onload = function () {
    el("id").value = new URLSearchParams(location.search).get("id") || "";
    PrintTypeEdit.GetPrintSolutionObjectById(el("id").value, function (r) { if (r.error || r.value == null) show(r); else el("newName").value = r.value.Name; });
};
</script>
<input type="hidden" id="id" />
类型名称 <input type="text" id="newName" />
<input type="button" id="btnRename" value="保存" onclick="PrintTypeEdit.UpdatePrintSolutionTypeDTO(el('id').value, el('newName').value, show)" />
<input type="button" id="btnCopy" value="复制" onclick="PrintTypeEdit.CopySolutionType(el('id').value, el('newName').value, show)" />
<div id="answer"></div>
</form></body></html>
