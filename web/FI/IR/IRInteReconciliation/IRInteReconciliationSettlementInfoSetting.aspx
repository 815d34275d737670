<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.IR.UIP.IRInteReconciliationSettlementInfoSettingController, Ufida.T.IR.UIP" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:PlaceHolder ID="voucherContainer" runat="server" /><asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancle" runat="server" />
</form></body></html>
