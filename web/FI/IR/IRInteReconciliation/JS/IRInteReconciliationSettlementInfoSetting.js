// The settlement card's script (IRInteReconciliationSettlementInfoSettingController, the card WebVoucher1 of template IRSettlementInfoSetting):
// the boxes show the names of the settle style and bank account, and take their ids typed; 确定 (btnOK) keeps them as the user's settlement defaults of the
// scheme of the page's query (the controller's AjaxPro Save), 取消 (btnCancle) closes the card.
window.addEventListener("load", function () {
    var card = Ufida.T.IR.UIP.IRInteReconciliationSettlementInfoSettingController, scheme = /[?&]schemeCode=([^&#]*)/i.exec(location.search);
    Voucher.Edit("WebVoucher1", ["SettleStyle", "BankAccount"]);
    document.getElementById("btnOK").onclick = function () {
        var r = card.Save({ IdSettleStyle: Voucher.Value("WebVoucher1", "SettleStyle"), IdBankAccount: Voucher.Value("WebVoucher1", "BankAccount") },
            scheme ? decodeURIComponent(scheme[1]) : "");
        if (r.error) { alert(r.error.Message); return false; }
        alert(IRInteReconciliationSettlementInfoSetting_resx.Saved); window.close();
        return false;
    };
    document.getElementById("btnCancle").onclick = function () { window.close(); return false; };
});
