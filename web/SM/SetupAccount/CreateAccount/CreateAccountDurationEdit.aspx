<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.Template.TemplateView" Controller="Ufida.T.SM.UIP.SetupAccount.CreateAccount.CreateAccountDurationEditController, Ufida.T.SM.UIP" %>
<%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %>
<%@ Register TagPrefix="r" Namespace="Ufida.T.EAP.WebControls" Assembly="Ufida.T.Platform.Core" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<l:Label ID="yearListLabel" runat="server" /><l:DropDownList ID="yearList" runat="server" /><l:Label ID="periodListLabel" runat="server" /><l:DropDownList ID="periodList" runat="server" />
<l:Label ID="startDateLabel" runat="server" /><r:DateDropDown ID="startDate" runat="server" /><l:Label ID="endDateLabel" runat="server" /><r:DateDropDown ID="endDate" runat="server" />
<l:Label ID="startAccountDayLabel" runat="server" /><l:DropDownList ID="startAccountDayList" runat="server" /><l:Label ID="enablePeriodListLabel" runat="server" /><l:DropDownList ID="enablePeriodList" runat="server" />
<l:Button ID="prevStep" runat="server" /><l:Button ID="nextStep" runat="server" /><l:Button ID="cancel" runat="server" />
</form></body></html>
