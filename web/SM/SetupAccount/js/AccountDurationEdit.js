// The periods of a year (AccountDurationEditController; ?EditYear= changes that year, else the next year is added). The grid's handlers the controller
// names: AfterGridLoad (on opening) posts LoadDataAction and shows the year, count, start and end dates it answers in their boxes (the end date read-only
// where its EndDateState says so) and its periods in the grid; BodyValueChanged (a period's end date changed: its row number and date) posts
// PeriodChangedAction. A count changed posts PeriodListChangedAction, the year's end date YearEndDateChangedAction; each sends the boxes and the periods
// shown ("number,begin,end,enabled") and draws the periods answered. 保存 posts SaveAction with the year, the periods shown and the start period where
// it may change, then opens the year saved.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
var grid, ctl = "SetupAccount.AccountDurationEditController";
function box(id) { return document.getElementById(id); }
function post(action, data) {
    data.Year = box("year").value; data.Period = box("period").value; data.StartDate = box("startDate").value; data.EndDate = box("endDate").value;
    data.PeriodList = grid.list();
    var r = SMPage.post(ctl, action, data);
    if (r) grid.draw(r.Data);
    return r;
}
function AfterGridLoad() {
    var year = /[?&]EditYear=(\d+)/.exec(location.search), r = SMPage.post(ctl, "LoadDataAction", year ? { EditYear: year[1] } : {});
    if (!r) return;
    if (!box("period").querySelector("option[value=\"" + r.Infomation.period + "\"]")) box("period").add(new Option(r.Infomation.period, r.Infomation.period));
    ["year", "period", "startDate", "endDate"].forEach(function (id) { box(id).value = r.Infomation[id]; });
    box("endDate").readOnly = r.Infomation.EndDateState == "ReadOnly";
    grid.draw(r.Data);
}
function BodyValueChanged(row, date) { post("PeriodChangedAction", { PeriodRowNumber: row, EndPeriodDate: date }); }
window.addEventListener("load", function () {
    grid = SMPage.periods(BodyValueChanged);
    AfterGridLoad();
    box("period").onchange = function () { post("PeriodListChangedAction", {}); };
    box("endDate").onchange = function () { post("YearEndDateChangedAction", {}); };
    box("save").onclick = function () {
        var year = box("year").value, start = box("startPeriod"), data = { Year: year, PeriodList: grid.list() };
        if (start && !start.disabled) data.StartPeriod = start.value;
        if (SMPage.post(ctl, "SaveAction", data)) location.href = location.pathname + "?EditYear=" + year;
    };
});
