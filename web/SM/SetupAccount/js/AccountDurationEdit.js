// The periods of a year (AccountDurationEditController; ?EditYear= changes that year, else the next year is added): 保存 posts SaveAction with
// the year, the periods the grid shows ("number,begin,end,true") and the start period where it may change, then opens the year saved.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    document.getElementById("save").onclick = function () {
        var rows = SMPage.rows(), year = /[?&]EditYear=(\d+)/.exec(location.search), start = document.getElementById("startPeriod");
        year = year ? year[1] : rows[0].cells[1].textContent.substr(0, 4);
        var data = { Year: year, PeriodList: JSON.stringify(rows.map(function (r) { return [r.cells[0].textContent, r.cells[1].textContent, r.cells[2].textContent, true].join(","); })) };
        if (start && !start.disabled) data.StartPeriod = start.value;
        if (SMPage.post("SetupAccount.AccountDurationEditController", "SaveAction", data)) location.href = location.pathname + "?EditYear=" + year;
    };
});
