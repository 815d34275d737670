// The new-account wizard's functions step (SetupAccountFunctionEnabledSetController): a tick box in each function's IsApply cell; 下一步 posts
// NextStepAction with "ticked#InfoID#" per function (the account's periods give each its start period when it is made); 上一步 (parent.Back: the
// wizard's where the step is its frame, else this one) opens the periods step.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
function Back() { location.href = "CreateAccount/CreateAccountDurationEdit.aspx"; }
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(1);
    document.getElementById("ButtonNext").onclick = function () {
        SMPage.post("SetupAccount.CreateAccount.SetupAccountFunctionEnabledSetController", "NextStepAction",
            { EnableList: JSON.stringify(SMPage.rows().map(function (r) { return ticked(r) + "#" + r.getAttribute("data-id") + "#"; })) });
        return false;
    };
});
