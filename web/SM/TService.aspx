<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.TServiceControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>产品服务</title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
</script>
<input type="button" id="btnServiceInfo" value="服务期限" onclick="TServiceControler.GetServiceInfo(show)" />
<input type="button" id="btnAppInfo" value="最新补丁" onclick="TServiceControler.GetAppInfo(show)" />
补丁编号 <input type="text" id="appno" />
<input type="button" id="btnAppInfoByNo" value="查询补丁" onclick="TServiceControler.GetTAppInfoByAppNo(el('appno').value, show)" />
<input type="button" id="btnCanUpgrade" value="检查能否升级" onclick="TServiceControler.CanUpgrade(function (r) { show(r); el('btnUpgrade').disabled = r.value !== true; })" />
<input type="button" id="btnUpgrade" value="升级" disabled="disabled" onclick="TServiceControler.StartUpgrade(el('appno').value, show)" />
<div id="answer"></div>
</form></body></html>
