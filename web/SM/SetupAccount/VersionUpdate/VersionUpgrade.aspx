<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.Upgrade.UpgradeControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>账套升级</title></head><body><form id="form1" runat="server">
<script type="text/javascript" src="../../../ajaxpro/Ufida.T.SM.UIP.Upgrade.UpgradeControler,Ufida.T.SM.UIP.ashx"></script>
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
function thenMessage(r) { if (r.error) show(r); else VersionUpgrade.GetUpgradeMessage(show); }
window.onload = function () { VersionUpgrade.GetCurrentVersion(function (r) { el("version").innerHTML = r.error ? r.error.Message : r.value; }); };
</script>
当前版本 <span id="version"></span><br />
账套号 <input type="text" id="accountNum" /> 数据源 <input type="text" id="DSName" /> 账套名称 <input type="text" id="accountName" /><br />
<input type="checkbox" id="isBackupAccount" checked="checked" />升级前备份 备份路径 <input type="text" id="backupPath" />
<input type="checkbox" id="isOss" />备份到云端<br />
云用户 <input type="text" id="CloudUserName" /> 密码 <input type="password" id="CloudPassword" /> 云用户ID <input type="text" id="CloudUserId" /><br />
<input type="button" id="btnDefaultBackupPath" value="默认备份路径" onclick="VersionUpgrade.GetDefaultBackupPath(el('accountNum').value, function (r) { if (r.error) show(r); else el('backupPath').value = r.value; })" />
<input type="button" id="btnCheckBackupPath" value="检查备份路径" onclick="VersionUpgrade.CheckBackupPath(el('backupPath').value, show)" />
<input type="button" id="btnDirectUpgrade" value="直接升级" onclick="VersionUpgrade.DirectUpgrade(el('DSName').value, el('accountNum').value, el('accountName').value, el('backupPath').value, el('isBackupAccount').checked, el('CloudUserName').value, el('CloudPassword').value, el('CloudUserId').value, el('isOss').checked, thenMessage)" /><br />
备份文件 <input type="text" id="path" /> <input type="checkbox" id="isNewCode" />作为新账套
<input type="button" id="btnRestoreValidate" value="校验" onclick="VersionUpgrade.RestoreUpgradeValidate(el('path').value, function (r) { show(r.error ? r : { value: r.value[1] || r.value[0] }); el('btnRestoreUpgrade').disabled = !!r.error || r.value[0] == '1'; })" />
<input type="button" id="btnRestoreUpgrade" value="恢复并升级" disabled="disabled" onclick="VersionUpgrade.RestoreUpgrade(el('path').value, el('isNewCode').checked, el('CloudUserName').value, el('CloudPassword').value, el('CloudUserId').value, thenMessage)" />
<div id="answer"></div>
</form></body></html>
