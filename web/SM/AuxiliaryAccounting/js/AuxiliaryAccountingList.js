// The auxiliary-accounting items (AuxiliaryAccountingListController): a tick box in each item's 使用 cell; 保存 posts SaveAction with the items of
// the page's load, each used as ticked, then opens the page again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(0);
    document.getElementById("save").onclick = function () {
        var load = SMPage.post("AuxiliaryAccountingListController", "LoadDataAction", {}), rows = SMPage.rows();
        if (!load) return;
        load.Data.DataTable.forEach(function (a) { rows.forEach(function (r) { if (r.getAttribute("data-id") == a.id) a.isapply = ticked(r); }); });
        if (SMPage.post("AuxiliaryAccountingListController", "SaveAction", { saveData: load.Data.DataTable })) location.reload();
    };
});
