<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.TConfigrationControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>服务器配置建议</title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
</script>
同时在线用户数 <input type="text" id="onlineUser" />
其中互联网用户数 <input type="text" id="onlineInternetUser" />
单据量级别 <input type="text" id="perDayVoucherLevel" />
每日单据数 <input type="text" id="perDayVoucherStr" />
<input type="button" id="btnCalculate" value="计算" onclick="TConfig.Calculate(+el('onlineUser').value, +el('onlineInternetUser').value, +el('perDayVoucherLevel').value, el('perDayVoucherStr').value, show)" />
<div id="answer"></div>
</form></body></html>
