// The auxiliary-accounting items (AuxiliaryAccountingListController): a tick box in each item's 使用 cell; the grid draws 名称 as a text box and
// 关联信息 as a list. The grid's handlers the controller names: AfterGridLoad (on opening) leaves them as text on a row that may not be edited
// (isEnable false); the list's BeforeDataLoad LoadDropDownData fills it with the archives of LoadDataAction's DropDownSource, after the row's own (picked);
// its OnRefChanged keeps the archive picked (dtoID, dtoName, description, aatype) on the row. 保存 posts SaveAction with the grid's rows as left
// (name typed, archive picked), each used as ticked, then opens the page again; while a row ticked has an empty 名称 or 关联信息 box (the columns'
// AllowNull false) the grid's CheckNull alerts and nothing is posted.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
var archives = null;
function grid() { var rows = SMPage.rows(); return rows.length ? rows[0].closest("table") : null; }
function AfterGridLoad() {
    SMPage.rows().forEach(function (r) {
        var row = grid().GridRows[r.rowIndex - 1];
        if (!row.isEnable) [].forEach.call(r.querySelectorAll("[data-field]"), function (b) { b.parentNode.textContent = row[b.getAttribute("data-field")]; });
    });
}
function LoadDropDownData(box, row) {
    if (!archives) {
        var load = SMPage.post("AuxiliaryAccountingListController", "LoadDataAction", {});
        if (!load) return;
        archives = load.Infomation.DropDownSource || [];
    }
    box.own = { ID: row.dtoID, Code: row.dtoName, Name: row.description, aatype: row.aatype };
    box.options.length = 0;
    box.add(new Option(row.recordtitle || "", row.recordtitle ? row.dtoID : ""));
    archives.forEach(function (a) { if (a.ID != box.options[0].value) box.add(new Option(a.Name, a.ID)); });
}
function OnRefChanged(box, row) {
    var a = box.selectedIndex == 0 ? box.own : archives.filter(function (a) { return a.ID == box.value; })[0];
    row.dtoID = a.ID; row.dtoName = a.Code; row.description = a.Name; row.aatype = +a.aatype;
}
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(0);
    AfterGridLoad();
    document.getElementById("save").onclick = function () {
        var rows = SMPage.rows();
        if (!rows.length) return;
        rows.forEach(function (r) { grid().GridRows[r.rowIndex - 1].isapply = ticked(r); });
        if (!grid().CheckNull(function (row) { return row.isapply; })) return;
        if (SMPage.post("AuxiliaryAccountingListController", "SaveAction", { saveData: grid().GridRows })) location.reload();
    };
});
