// The reconciliation double list's script (IRInteReconciliationDoubleListController): a tick on each row of both grids (Grid1 the bank's
// side, Grid2 the business side; a row's data-id is "<Voucher_ID>_<DetailID, else NoDetail>"); the toolbar's buttons post the controller's actions
// of their names: HandTick and HandUnTick with the rows ticked of each side (at least one), AutoTick and
// AutoUnTick with every row shown, the untickings under the scheme of the page's search (IR_InteRecoDoubleList); then the page is opened again.
// The page's function, which the controller takes on every opening, is freed (its AjaxPro logOutFunction) before the page is opened again and
// when it is left. Opened from its menu (IsFirst=Yes: its grids empty) the page leads to its search panel (BAPView/VoucherSearch.aspx of
// IRInteReconciliationDoubleListSearchController), whose 确定 opens it again on what is typed.
window.addEventListener("load", function () {
    var base = location.pathname.replace(/\/BAPView\/.*$/, "");
    function post(path, headers, body) {
        var x = new XMLHttpRequest(); x.open("POST", base + path, false);
        for (var h in headers) x.setRequestHeader(h, headers[h]);
        x.send(JSON.stringify(body)); return JSON.parse(x.responseText);
    }
    function side(id) {
        var t = document.getElementById(id), rows = [].slice.call(t.rows, 1), head = [].map.call(t.rows[0].cells, function (c) { return c.textContent; });
        var v = head.indexOf("Voucher_ID"), d = head.indexOf("DetailID");
        t.rows[0].insertBefore(document.createElement("th"), t.rows[0].firstChild);
        return rows.map(function (r) {
            var key = r.cells[v < 0 ? 0 : v].textContent + "_" + (d < 0 || !r.cells[d].textContent ? "NoDetail" : r.cells[d].textContent), box = document.createElement("input");
            box.type = "checkbox"; r.insertBefore(document.createElement("td"), r.firstChild).appendChild(box); r.setAttribute("data-id", key);
            return { key: key, box: box };
        });
    }
    var opp = side("Grid1"), tc = side("Grid2"), freed = false;
    function free(wait) {
        var path = "/ajaxpro/Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP.ashx", headers = { "X-AjaxPro-Method": "logOutFunction" };
        if (freed) return; freed = true;
        if (wait || !window.fetch) post(path, headers, {}); else fetch(base + path, { method: "POST", headers: headers, body: "{}", keepalive: true });
    }
    window.addEventListener("pagehide", function () { free(false); });
    function ids(rows, all) { return rows.filter(function (r) { return all || r.box.checked; }).map(function (r) { return r.key; }).join(","); }
    function scheme() {
        var xml = post("/ajaxpro/AjaxSearchHelp,Ufida.T.EAP.SearchControl.ashx", { "X-AjaxPro-Method": "GetCurrentSearchPlanXml" }, { SearchName: "IR_InteRecoDoubleList", sStyle: "Voucher", UserID: "" });
        var m = /FieldName="IRReconciliationSchemeDTO\.Code" BeginValue="([^"]*)"/.exec(xml); return m ? m[1] : "";
    }
    function join(action, all, unTick) {
        var b = document.getElementById(action);
        if (b) b.onclick = function () {
            var data = { oppVoucherIDs: ids(opp, all), tcVoucherIDs: ids(tc, all) };
            if (!all && !data.oppVoucherIDs && !data.tcVoucherIDs) return;
            if (unTick) data.schemeCode = scheme();
            var r = post("/ajaxaction/Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP.ashx?action=" + action, {}, data);
            if (r.error) alert(r.error.Message); free(true); location.reload();
        };
    }
    join("AutoTick", true); join("HandTick", false); join("HandUnTick", false, true); join("AutoUnTick", true, true);
    if (/[?&]IsFirst=Yes(&|$)/.test(location.search)) location.replace(base + "/BAPView/VoucherSearch.aspx?controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListSearchController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList");
});
