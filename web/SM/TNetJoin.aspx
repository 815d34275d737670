<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.TNetJoinControler, Ufida.T.SM.UIP" %>
<html><head runat="server"><title>客户服务信息</title></head><body><form id="form1" runat="server">
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function show(r) { el("answer").innerHTML = r.error ? r.error.Message : typeof r.value == "string" && r.value != "" ? r.value : JSON.stringify(r.value); }
</script>
<input type="button" id="btnCustomerNetInfo" value="服务期限" onclick="TNetJoinControler.GetCustomerNetInfo(show)" />
<div id="answer"></div>
</form></body></html>
