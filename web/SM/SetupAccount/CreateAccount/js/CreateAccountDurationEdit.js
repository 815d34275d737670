// The new-account wizard's periods step (CreateAccountDurationEditController): on opening the grid shows the periods LoadDataAction answers for the
// year, count, start period and start date shown. A change of the count (PeriodChangedAction), the year (YearChangedAction), the start or end date
// (YearDateChangedAction), the start period (EnablePeriodChangedAction) or a period's end date (BodyValueChanged, the grid's handler the controller
// names: PeriodChangedNewAction with its row number and date) posts the boxes and the periods shown ("number,begin,end,true"), draws the periods answered
// and shows the year's dates and start period answered (the start periods offered: 1 to the count). 下一步 posts NextStepAction with the year, the
// start period and the periods shown, then opens the functions step (SetupAccountFunctionEnabledSet.aspx).
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
var grid, ctl = "SetupAccount.CreateAccount.CreateAccountDurationEditController";
function box(id) { return document.getElementById(id); }
function values(data) {
    data.Year = box("yearList").value; data.EnablePeriod = box("enablePeriodList").value; data.Period = box("periodList").value;
    data.StartDate = box("startDate").value; data.PeriodList = grid.list();
    return data;
}
function post(action, data) {
    var r = SMPage.post(ctl, action, values(data || {})), info = r ? r.Infomation || {} : {}, start = box("enablePeriodList"), v = info.EnablePeriod || start.value;
    if (!r) return;
    grid.draw(r.Data);
    if (info.StartDate) box("startDate").value = info.StartDate;
    if (info.EndDate) box("endDate").value = info.EndDate;
    while (start.options.length) start.remove(0);
    for (var i = 1; i <= +box("periodList").value; i++) start.add(new Option(i, i));
    start.value = v;
}
function BodyValueChanged(row, date) { post("PeriodChangedNewAction", { CurrentRow: row, RowEndDate: date }); }
window.addEventListener("load", function () {
    grid = SMPage.periods(BodyValueChanged);
    post("LoadDataAction");
    box("periodList").onchange = function () { post("PeriodChangedAction"); };
    box("yearList").onchange = function () { post("YearChangedAction"); };
    box("startDate").onchange = box("endDate").onchange = function () { post("YearDateChangedAction"); };
    box("enablePeriodList").onchange = function () { post("EnablePeriodChangedAction"); };
    box("nextStep").onclick = function () {
        if (SMPage.post(ctl, "NextStepAction", values({}))) location.href = "../SetupAccountFunctionEnabledSet.aspx";
    };
});
