// The account lists' script (MaintenanceAccountController; the organisation's list loads it from OrgMaintenanceAccount.js; it loads SM/js/SMPage.js): a tick on each
// account row; each button runs for the accounts ticked (their fields from the list's own load, LoadDataAction) the controller's method
// through the page's AjaxPro proxy, the Web API (api/CarryForward, api/RestoreAccount) or the page it names, shows the answer and opens the
// list again. Asked by prompt: the backup folder (empty: the server's), the carry-forward's new account number (the one proposed), the
// history date, the new account's name (新建, 恢复), the backup's URL (恢复, with the backup's additional XML picked as file) and the cloud
// user's name and password (开通云组织, CreateCloudOrg: the Dec and CCPlus lines' toolbar). The organisation's 恢复 (RecoverDelete) recovers
// a deleted account (已删除), another one to its copy of the date asked.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var name = Ufida.T.SM.UIP.OrgMaintenanceAccountController ? "OrgMaintenanceAccountController" : "MaintenanceAccountController", org = name[0] == "O";
    var ctl = Ufida.T.SM.UIP[name], site = SMPage.root, on = SMPage.click, json = { "Content-Type": "application/json" };
    function req(method, url, body, head) {
        var x = new XMLHttpRequest();
        x.open(method, site + url, false);
        for (var k in head) x.setRequestHeader(k, head[k]);
        x.send(body);
        try { return JSON.parse(x.responseText); } catch (e) { return x.responseText; }
    }
    function wizard(method, data) { return req("POST", "ajaxpro/Ufida.T.SM.UIP.SetupAccount.BaseInfoController,Ufida.T.SM.UIP.ashx", JSON.stringify(data), { "X-AjaxPro-Method": method }); }
    var all = SMPage.post(name, "LoadDataAction", {}).Data.DataTable, ticked = SMPage.ticks(-1);
    function say(r) {
        var m = r == null ? null : r.error ? r.error.Message : r.value !== undefined ? r.value : r.Msg ? r.Msg.Text : r.message !== undefined ? r.message : r;
        if (m != null && m !== "" && m !== true) alert(typeof m == "string" ? m : JSON.stringify(m));
    }
    function each(id, run) {
        on(id, function () {
            var t = SMPage.rows().filter(ticked);
            for (var i = 0; i < t.length; i++) say(run(all.filter(function (a) { return String(org ? a.ID : a.cAcc_Num) == t[i].getAttribute("data-id"); })[0]));
            if (t.length) location.reload();
        });
    }
    function asked(question, value, run) { var v = prompt(question, value); return v == null ? null : run(v); }
    function date(api) { return function (a) { return asked("账套日期 (yyyy-MM-dd)", new Date().toISOString().slice(0, 10), function (d) { return req("GET", "api/RestoreAccount/" + api + "?dsName=" + encodeURIComponent(a.DsName) + "&accountDate=" + d); }); }; }
    each("Delete", function (a) { return ctl.DeleteAccount(a.AccountID, a.DsName, location.href, String(a.cAcc_Num), ""); });
    each("BackUp", function (a) {
        return asked("备份路径", "", function (p) {
            if (org) return ctl.BackAccount(String(a.cAcc_Num), a.cAcc_Name, String(a.iYear), p);
            var r = ctl.BackAccountForReal(String(a.cAcc_Num), a.cAcc_Name, String(a.iYear), p);
            return r.value && r.value.length > 1 ? r.value[0] + r.value[1] + ".zip" : r;
        });
    });
    each("CarryForward", function (a) {
        var info = req("GET", "api/CarryForward/GetCarryForwardInfo?accNum=" + a.cAcc_Num).Data || {};
        return asked("新账套号", info.newAccountNum, function (n) { return req("POST", "api/CarryForward/SaveCarryForward", JSON.stringify({ accnum: a.cAcc_Num, carryforwardtype: 0, newaccnum: n }), json); });
    });
    each("SyncUser", function (a) { return ctl.SyncAccountUserToSysDB(a.DsName); });
    each("Search", function (a) { return ctl.SetSearchAccount(a.AccountID); });
    each("CreateCloudOrg", function (a) { return asked("云用户名", "", function (u) { return asked("密码", "", function (p) { return ctl.CreateCloudOrg(u, p, "", a.DsName); }); }); });
    each("DownLoadHistory", date("DownloadHistoryAccount"));
    each("RecoverDelete", function (a) { return a.IsDelete == "已删除" ? ctl.RecoverDeleteAccount(a.DsName) : date("RecoverDbHistoryAccount")(a); });
    on("Update", function () { window.open(site + "SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx"); });
    on("New", function () {
        var num = wizard("GetCurrentAccountNum", {});
        asked("账套名称", "", function (n) {
            var r = wizard("NextStepMethod", { accInfo: { AccountNum: +num, AccountName: n, Year: new Date().getFullYear() }, logo: "" });
            if (r === 1) window.open(site + "SM/SetupAccount/CreateAccount/CreateAccountDurationEdit.aspx"); else say(r);
        });
    });
    on("Restore", function () {
        var f = document.createElement("input");
        f.type = "file";
        f.onchange = function () {
            var v = req("GET", "api/RestoreAccount/GetVersion"), form = new FormData(), r;
            form.append("file", f.files[0]);
            r = req("POST", "api/RestoreAccount/UploadXml?targetVersion=" + v, form);
            if (r.type != 1) return say(r);
            asked("账套名称", "", function (n) {
                asked("备份文件 URL", "", function (u) {
                    say(req("POST", "api/RestoreAccount/Restore?cacc_name=" + encodeURIComponent(n) + "&url=" + encodeURIComponent(u) + "&guidKey=" + Date.now() + "&targetVersion=" + v + "&ccbackid=" + (r.ccbackupid || ""), form));
                });
            });
        };
        f.click();
    });
});
