// The double list's search panel (IRInteReconciliationDoubleListSearchController, search IR_InteRecoDoubleList), to which the double list opened
// from its menu (IsFirst=Yes) leads. 确定 keeps what is typed as the search's current plan (the panel's GetSqlWhere), and as the current plan of
// the styles the double list reads (its controller: Voucher; its service's query: QueryDefault), each on its own plan (AjaxSearchHelp's
// GetSqlWhere4ClientData with the panel's fields); then it frees the double list's function (the controller's AjaxPro logOutFunction) and opens
// the double list again (IsFirst=No), which lists the documents of what is typed.
window.addEventListener("load", function () {
    var base = location.pathname.replace(/\/BAPView\/.*$/, ""), panel = window.spc;
    var ok = panel.DomElement.parentNode.appendChild(document.createElement("input"));
    ok.type = "button"; ok.id = "OK"; ok.value = "确定";
    ok.onclick = function () {
        var values = panel.FilterControls.map(function (f) { return { itemID: f.itemID, B: f.BeginControl ? f.BeginControl.value : "", E: f.EndControl ? f.EndControl.value : "" }; });
        panel.GetSqlWhere();
        var failed = ["QueryDefault", "Voucher"].some(function (style) {
            var xml = AjaxSearchHelp.GetCurrentSearchPlanXml(panel.SearchName, style, ""), r = xml.error ? xml : AjaxSearchHelp.GetSqlWhere4ClientData(/ ID="([^"]*)"/.exec(xml.value)[1], values);
            if (r.error) alert(r.error.Message);
            return !!r.error;
        });
        if (failed) return;
        var x = new XMLHttpRequest();
        x.open("POST", base + "/ajaxpro/Ufida.T.IR.UIP.IRInteReconciliationDoubleListSearchController,Ufida.T.IR.UIP.ashx", false);
        x.setRequestHeader("X-AjaxPro-Method", "logOutFunction"); x.send("{}");
        location.href = base + "/BAPView/DoubleList.aspx?controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList&IsFirst=No";
    };
});
