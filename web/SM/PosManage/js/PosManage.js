// The POS list's script (PosManageController): the search boxes account, store and status go as Account, Store and Status; 查询 draws the
// terminals SearchAction answers, 刷新 those of LoadAction (all), 注销 logs off the terminals ticked (LogoffAction, Ids: their ids) and draws the list answered;
// picking an account lists its stores (GetStoresAction; none: every store) after an empty row.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var l = SMPage.list("PosManage.PosManageController", ["AccountName", "StoreName", "PosCode", "Status", "Updated"], true);
    function search(d) { d = d || {}; d.Account = l.value("account"); d.Store = l.value("store"); d.Status = l.value("status"); return d; }
    l.click("SearchButton", function () { l.draw(l.post("SearchAction", search())); });
    l.click("Refresh", function () { l.draw(l.post("LoadAction")); });
    document.getElementById("account").onchange = function () {
        var store = document.getElementById("store"), stores = l.post("GetStoresAction", { Account: l.value("account") });
        store.innerHTML = "";
        store.add(new Option("", ""));
        ((stores || {}).DataTable || []).forEach(function (s) { store.add(new Option(s.Name, s.Id)); });
    };
    l.click("Logoff", function () { var ids = l.ticked(); if (ids.length) l.draw(l.post("LogoffAction", search({ Ids: ids.join(",") }))); });
});
