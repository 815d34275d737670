// The new-account wizard's periods step (CreateAccountDurationEditController): 下一步 posts NextStepAction with the year, the start period and the
// periods the grid shows ("number,begin,end,true"), then opens the functions step (SetupAccountFunctionEnabledSet.aspx).
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    document.getElementById("nextStep").onclick = function () {
        var periods = SMPage.rows().map(function (r) { return [r.cells[0].textContent, r.cells[1].textContent, r.cells[2].textContent, true].join(","); });
        if (SMPage.post("SetupAccount.CreateAccount.CreateAccountDurationEditController", "NextStepAction", { Year: document.getElementById("yearList").value,
            EnablePeriod: document.getElementById("enablePeriodList").value, Period: document.getElementById("periodList").value, PeriodList: JSON.stringify(periods) }))
            location.href = "../SetupAccountFunctionEnabledSet.aspx";
    };
});
