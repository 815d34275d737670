// The account's functions (FunctionEnabledSetController): a tick box in each function's 使用 cell; 下一步 posts SaveAction with "ticked#InfoID#PeriodID"
// per function (its start period as the page's load gives it), then opens the page again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(1), ctl = "SetupAccount.FunctionEnabledSetController";
    document.getElementById("ButtonNext").onclick = function () {
        var load = SMPage.post(ctl, "LoadDataAction", {}), period = {};
        if (!load) return false;
        load.Data.DataTable.forEach(function (f) { period[f.InfoID] = f.PeriodID; });
        if (SMPage.post(ctl, "SaveAction", { DataList: JSON.stringify(SMPage.rows().map(function (r) { var id = r.getAttribute("data-id"); return ticked(r) + "#" + id + "#" + period[id]; })) }))
            location.reload();
        return false;
    };
});
