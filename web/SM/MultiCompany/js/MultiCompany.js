// The accounts and their sub companies (MultiCompanyController): a tick box on each account; 多账套设置 of the account ticked lists the accounts
// MultiCompanySettingController.Load offers it (ticked: those it holds), and 保存 below them saves those ticked (Save, their ids), then opens the list again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>'
    + '<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "ajaxpro/Ufida.T.SM.UIP.MultiCompanySettingController,Ufida.T.SM.UIP.ashx") + '"></script>');
window.addEventListener("load", function () {
    var ticked = SMPage.ticks(-1);
    document.getElementById("Setting").onclick = function () {
        var row = SMPage.rows().filter(ticked)[0], load = row && SMPage.post("MultiCompanyController", "LoadDataAction", {});
        var acc = load && load.Data.DataTable.filter(function (a) { return a.id == row.getAttribute("data-id"); })[0];
        var set = acc && MultiCompanySettingController.Load(acc.id, acc.cacc_num, acc.dsname, acc.version, acc.versionno).value;
        if (!set) return;
        var box = document.getElementById("SubCompanies") || document.forms[0].appendChild(document.createElement("div"));
        box.id = "SubCompanies";
        box.innerHTML = set.appDataList.map(function (a) { var code = "[" + a.Memo + "]"; return "<label><input type=\"checkbox\" value=\"" + a.AccountID + "\"" + (set.bingArray.indexOf(code) < 0 ? "" : " checked=\"checked\"") + " />" + code + a.AccountName + "</label>"; }).join("")
            + "<input type=\"button\" id=\"SaveSubCompanies\" value=\"保存\" />";
        document.getElementById("SaveSubCompanies").onclick = function () {
            var ids = [].filter.call(box.querySelectorAll("input[type=checkbox]"), function (c) { return c.checked; }).map(function (c) { return c.value; });
            var r = MultiCompanySettingController.Save(acc.id, ids.join(",")).value;
            if (r.flag) location.reload(); else alert(r.Message);
        };
    };
});
