<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.VoucherManualSendController, Ufida.T.SM.UIP" %>
<%@ Implements Interface="Ufida.T.SM.UIP.IMessageCenterControl" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<script runat="server">
Ufida.T.EAP.WebControls.RefComboBox Ufida.T.SM.UIP.IMessageCenterControl.MessageTypeControl { get { return rcbMessageType; } }
string Ufida.T.SM.UIP.IMessageCenterControl.MessageTypeEnum { get { return "948"; } }
Ufida.T.EAP.WebControls.RefComboBox Ufida.T.SM.UIP.IMessageCenterControl.MessageObjectControl { get { return rcbMessageObject; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlGenericControl Ufida.T.SM.UIP.IMessageCenterControl.GridContainer { get { return divReceivers; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlGenericControl Ufida.T.SM.UIP.IMessageCenterControl.AccReceiversContainer { get { return divAccReceivers; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton Ufida.T.SM.UIP.IMessageCenterControl.SetSMSTemplateControl { get { return btnSetSMSTemplate; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton Ufida.T.SM.UIP.IMessageCenterControl.SearchOptionControl { get { return btnSearchOption; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton Ufida.T.SM.UIP.IMessageCenterControl.SendTimeControl { get { return btnSendTime; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBoxList Ufida.T.SM.UIP.IMessageCenterControl.AccReceiversControl { get { return chkAssociateReceiver; } }
Ufida.T.EAP.WebControls.RefComboBox Ufida.T.SM.UIP.IMessageCenterControl.PriorityControl { get { return rcbPriority; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox Ufida.T.SM.UIP.IMessageCenterControl.TxtMessageCode { get { return txtMessageCode; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox Ufida.T.SM.UIP.IMessageCenterControl.TxtMessageName { get { return txtMessageName; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox Ufida.T.SM.UIP.IMessageCenterControl.ChkSMS { get { return chkSMS; } }
Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputCheckBox Ufida.T.SM.UIP.IMessageCenterControl.ChkControlSendNum { get { return chkControlSendNum; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox Ufida.T.SM.UIP.IMessageCenterControl.TxtSendNum { get { return txtSendNum; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox Ufida.T.SM.UIP.IMessageCenterControl.ChkMail { get { return chkMail; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox Ufida.T.SM.UIP.IMessageCenterControl.ChkInterMessage { get { return chkInterMessage; } }
Ufida.T.EAP.WebControls.RefComboBox Ufida.T.SM.UIP.IMessageCenterControl.RcbPriority { get { return rcbPriority; } }
Lanmeria.EAP.TSystem.Web.UI.WebControls.Button Ufida.T.SM.UIP.IMessageCenterControl.BtnOK { get { return btnOK; } }
</script>
<html><head runat="server"><meta charset="utf-8" /><title></title><link rel="stylesheet" type="text/css" href="../../App_Themes/Ufida/common.css" /><script type="text/javascript" src="../../JS/MessageBox.js"></script></head><body><form id="form1" runat="server">
<l:TextBox ID="txtMessageCode" runat="server" /><l:TextBox ID="txtMessageName" runat="server" /><r:RefComboBox ID="rcbMessageType" runat="server" /><r:RefComboBox ID="rcbMessageObject" runat="server" />
<h:HtmlGenericControl ID="divAccReceivers" runat="server"><l:CheckBoxList ID="chkAssociateReceiver" runat="server" /></h:HtmlGenericControl>
<h:HtmlGenericControl ID="divReceivers" runat="server" />
<l:CheckBox ID="chkSMS" runat="server" /><h:HtmlInputButton ID="btnSetSMSTemplate" runat="server" Value="短信模板" /><h:HtmlInputCheckBox ID="chkControlSendNum" runat="server" /><l:TextBox ID="txtSendNum" runat="server" />
<l:CheckBox ID="chkMail" runat="server" /><l:CheckBox ID="chkInterMessage" runat="server" /><r:RefComboBox ID="rcbPriority" runat="server" />
<h:HtmlInputButton ID="btnSearchOption" runat="server" Value="查询条件" /><h:HtmlInputButton ID="btnSendTime" runat="server" Value="发送时间" />
<l:Button ID="btnOK" runat="server" Text="确定" />
</form></body></html>
