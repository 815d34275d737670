<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.MVC.TPage, Ufida.T.Platform.Core" Controller="Ufida.T.SM.UIP.MessageController" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="h" Namespace="Lanmeria.EAP.TSystem.Web.UI.HtmlControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><meta charset="utf-8" /><title></title><link rel="stylesheet" type="text/css" href="../../App_Themes/Ufida/common.css" /><script type="text/javascript" src="../../JS/MessageBox.js"></script></head><body><form id="form1" runat="server">
<l:Panel ID="divBaseInfo" runat="server"><l:TextBox ID="txtMessageCode" runat="server" /><l:TextBox ID="txtMessageName" runat="server" /><r:RefComboBox ID="rcbMessageType" runat="server" /><r:RefComboBox ID="rcbMessageObject" runat="server" /></l:Panel>
<l:Panel ID="fieldset_AccRecievers" runat="server"><l:CheckBoxList ID="chkAssociateReceiver" runat="server" /></l:Panel>
<l:Panel ID="fieldset_Receivers" runat="server"><l:Panel ID="divReceivers" runat="server" /></l:Panel><l:Panel ID="divSearchReceivers" runat="server" />
<l:CheckBox ID="chkSMS" runat="server" /><h:HtmlInputButton ID="btnSetSMSTemplate" runat="server" Value="短信模板" /><l:CheckBox ID="chkMail" runat="server" /><h:HtmlInputButton ID="btnMail" runat="server" Value="邮件附件" />
<l:CheckBox ID="chkInterMessage" runat="server" /><l:CheckBox ID="chkDalrevik" runat="server" /><l:CheckBox ID="chkWeixin" runat="server" />
<h:HtmlInputButton ID="btnDalrevikSendContent" runat="server" Value="工作圈内容" /><h:HtmlInputButton ID="btnMessageContent" runat="server" Value="消息内容" /><r:RefComboBox ID="rcbPriority" runat="server" />
<l:Panel ID="divSendTemplate" runat="server"><r:RefComboBox ID="rcbSentTemplate" runat="server" /></l:Panel>
<l:Panel ID="divSendTime" runat="server"><l:CheckBoxList ID="rdoSendTime" runat="server" /></l:Panel>
<l:Panel ID="divContent" runat="server"><l:TextBox ID="txtSendTitle" runat="server" /><l:TextBox ID="txtSendText" runat="server" /></l:Panel>
<h:HtmlInputButton ID="btnSearchOption" runat="server" Value="查询条件" /><h:HtmlInputButton ID="btnSendTime" runat="server" Value="发送时间" /><l:Panel ID="scriptContainer" runat="server" />
<l:Panel ID="divReceiversAttachments" runat="server"><h:HtmlInputButton ID="btnReceiversAttachments" runat="server" Value="上传" /><l:CheckBox ID="chkReceiversAttachments" runat="server" /><l:HiddenField ID="receiversAttachmentsId" runat="server" /><l:Label ID="lbReceiversAttachmentCounter" runat="server" /></l:Panel>
<h:HtmlInputButton ID="btnRefTemplate" runat="server" Value="参照模板" /><l:Literal ID="Literal141" runat="server" />
<l:Button ID="btnOK" runat="server" Text="确定" /><l:Button ID="btn_Cancel" runat="server" Text="取消" />
</form></body></html>
