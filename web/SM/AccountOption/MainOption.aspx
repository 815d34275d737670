<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.AccountOption.OptionSettingController, Ufida.T.SM.UIP" %><%@ Register TagPrefix="l" Namespace="Lanmeria.EAP.TSystem.Web.UI.WebControls" Assembly="Lanmeria.EAP.TSystem.Web.UI" %><%--
The account's options (J111): each control shows its option (chk/txt + the option's name), the hidden fields the options not shown
and the controls whose option cannot be changed now. The code takes every control of the page for a Lanmeria control, so the page
holds them alone (no text, head or form between them).
--%><script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    try
    {
        GetInnerValue();
        if (IsPostBack) return;
        InitWebValue();
        System.Collections.Generic.List<Lanmeria.EAP.TSystem.Web.UI.Control> controls = new System.Collections.Generic.List<Lanmeria.EAP.TSystem.Web.UI.Control>();
        GetControls(controls, this);
        foreach (Lanmeria.EAP.TSystem.Web.UI.Control control in controls)
            if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox || control is Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox) CheckOption(control);
    }
    catch (Exception ex)
    {
        HandleException(ex);
    }
}
</script><l:Panel ID="divOptions" runat="server"><l:CheckBox ID="chkIsMultiMarketing" runat="server" /><l:CheckBox ID="chkIsMarketingCanSale" runat="server" /><l:CheckBox ID="chkDetaileMerge" runat="server" /><l:CheckBox ID="chkApp_lanmeria_ApprovalFlow" runat="server" /><l:CheckBox ID="chkUseRunShop" runat="server" /><l:CheckBox ID="chkApp_lanmeria_SmartReplenish" runat="server" /><l:CheckBox ID="chkAPP_Lanmeria_Franchise" runat="server" /><l:CheckBox ID="chkIsEInvoice" runat="server" /><l:CheckBox ID="chkIsBatchNumberManage" runat="server" /><l:CheckBox ID="chkIsQualityPeriodManage" runat="server" /><l:CheckBox ID="chkIsBatchNumberWithPriceMode" runat="server" /><l:TextBox ID="txtIsSenderUseMobileReceive" runat="server" /><l:HiddenField ID="_VisibleHidden" runat="server" /><l:HiddenField ID="_EnableHidden" runat="server" /><l:HiddenField ID="_hidPriceOpportunity" runat="server" /></l:Panel>