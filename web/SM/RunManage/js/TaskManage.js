// The task list's script (TaskManageController): the search boxes account, user and status go as Account, UserID and MutexState;
// 查询 and 刷新 draw the tasks answered (SearchAction, RefreshAction); 解锁 unlocks the tasks ticked (UseLogID: each one's account;lock id, from the
// tasks SearchAction answers) and 清除异常 clears the exceptions of the account chosen (none: all), both drawing the tasks left; 保存 stores the timeout (TimeoutTextBox).
// ComboClick (the account box's OnComboClick, run when it changes) shows the lock time (GetTimeOut) and lists the users (GetAccountUserByAccountNum:
// "userName;PersonName", after the empty choice and 全部) of the account picked (the controller's AjaxPro methods); none or 全部: those shown on opening.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var l = SMPage.list("TaskManage.TaskManageController", ["cacc_Num", "cacc_Name", "HostName", "UserName", "PersonName", "FunctionName", "State1", "BeginTime1", "Description"], true);
    function search(d) { d = d || {}; d.Account = l.value("account"); d.UserID = l.value("user"); d.MutexState = l.value("status"); return d; }
    l.click("SearchButton", function () { l.draw(l.post("SearchAction", search())); });
    l.click("Refresh", function () { l.draw(l.post("RefreshAction", search())); });
    l.click("ClearException", function () { l.draw(l.post("ClearExceptionAction", search())); });
    l.click("Unlock", function () {
        var ids = l.ticked(), tasks = ids.length ? (l.post("SearchAction", search()) || {}).DataTable || [] : [];
        var locks = tasks.filter(function (t) { return ids.indexOf(String(t.id)) >= 0; }).map(function (t) { return t.Acaa_Num + ";" + t.UseLogID; });
        if (locks.length) l.draw(l.post("UnlockAction", search({ UseLogID: locks.join(",") })));
    });
    l.click("save", function () { l.post("SaveAction", { TimeoutValue: document.getElementById("TimeoutTextBox").value, account: document.getElementById("account").value }); });
});
var opening;
function ComboClick() {
    var ctl = Ufida.T.SM.UIP.TaskManage.TaskManageController, account = document.getElementById("account").value;
    var user = document.getElementById("user"), timeout = document.getElementById("TimeoutTextBox");
    opening = opening || { users: user.innerHTML, timeout: timeout && timeout.value };
    if (!account || account == "All") { user.innerHTML = opening.users; if (timeout) timeout.value = opening.timeout; return; }
    if (timeout) timeout.value = ctl.GetTimeOut(account).value;
    user.innerHTML = "";
    user.add(new Option("", ""));
    user.add(new Option("全部", "All"));
    (ctl.GetAccountUserByAccountNum(account).value || []).forEach(function (u) { u = u.split(";"); user.add(new Option(u[1], u[0])); });
}
