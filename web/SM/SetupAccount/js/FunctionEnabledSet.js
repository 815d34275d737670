// The account's functions (FunctionEnabledSetController): a tick box in each function's 使用 cell; the grid draws each function's 会计期间 as a list,
// filled by the column's BeforeDataLoad loadOperationPeriod with the periods GetAllFunctionPeriod2 offers for the function's PeriodStatusValidate
// (GetFunctionSetList), the row's period picked; its OnRefChanged ComboClicked keeps the period picked as the row's PeriodID. 下一步 posts SaveAction
// with "ticked#InfoID#PeriodID" per function (its period as picked), then opens the page again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
var validate = null, periods = {};
function loadOperationPeriod(box, row) {
    var ctl = Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController, r, status;
    if (!validate) {
        r = ctl.GetFunctionSetList();
        if (r.error) return alert(r.error.Message);
        validate = {};
        JSON.parse(r.value).forEach(function (f) { validate[f.InfoID] = f.PeriodStatusValidate; });
    }
    status = validate[row.InfoID] || "";
    if (!periods[status]) {
        r = ctl.GetAllFunctionPeriod2(status, row.DropDownListPeriodID.split(".")[0]);
        if (r.error) return alert(r.error.Message);
        periods[status] = r.value;
    }
    box.options.length = 0;
    if (!periods[status].some(function (p) { return p.Id == row.PeriodID; })) box.add(new Option(row.DropDownListPeriodID, row.PeriodID));
    periods[status].forEach(function (p) { box.add(new Option(p.Name, p.Id)); });
    box.value = row.PeriodID;
}
function ComboClicked(box, row) { row.PeriodID = box.value; }
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(1), ctl = "SetupAccount.FunctionEnabledSetController";
    document.getElementById("ButtonNext").onclick = function () {
        var rows = SMPage.rows(), grid = rows.length ? rows[0].closest("table") : null;
        if (SMPage.post(ctl, "SaveAction", { DataList: JSON.stringify(rows.map(function (r) { return ticked(r) + "#" + r.getAttribute("data-id") + "#" + grid.GridRows[r.rowIndex - 1].PeriodID; })) }))
            location.reload();
        return false;
    };
});
