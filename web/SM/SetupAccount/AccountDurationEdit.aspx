<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:Label ID="yearLabel" runat="server" /><l:TextBox ID="year" runat="server" /><l:Label ID="periodLabel" runat="server" /><l:DropDownList ID="period" runat="server" />
<l:Label ID="startDateLabel" runat="server" /><r:DateDropDown ID="startDate" runat="server" /><l:Label ID="endDateLabel" runat="server" /><r:DateDropDown ID="endDate" runat="server" />
<l:Label ID="startPeriodLabel" runat="server" /><l:DropDownList ID="startPeriod" runat="server" /><l:Button ID="save" runat="server" /><l:Button ID="cancel" runat="server" />
</form></body></html>
