<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.Tool.AccountClearControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
var accounts = [];
window.onload = function () {
    AccountClear.GetAccountInfo(function (r) {
        if (r.error) return show(r);
        accounts = r.value;
        for (var i = 0; i < accounts.length; i++) el("account").options.add(new Option(accounts[i].cAcc_Num + " " + accounts[i].cAcc_Name, accounts[i].cAcc_Num));
    });
    AccountClear.GetDefaultBackPath(function (r) { if (r.error) show(r); else el("backPath").value = r.value; });
};
function clearAccount() {
    var a = accounts[el("account").selectedIndex], type = "";
    if (!a) return;
    for (var t of ["Base", "BeginAmount", "Business", "Price"]) if (el(t).checked) type += t + ",";
    AccountClear.ExecClear(a.cAcc_Num, a.cAcc_Name, el("backPath").value, "", el("isBackAccount").checked, type, show);
}
</script>
账套 <select id="account"></select>
<input type="checkbox" id="Base" />基础档案 <input type="checkbox" id="BeginAmount" checked="checked" />期初数据
<input type="checkbox" id="Business" checked="checked" />业务单据 <input type="checkbox" id="Price" checked="checked" />价格
<input type="checkbox" id="isBackAccount" />清理前备份账套 备份路径 <input type="text" id="backPath" />
<input type="button" id="btnClear" value="清理" onclick="clearAccount()" />
<div id="answer"></div>
</form></body></html>
