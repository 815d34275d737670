// The operation log's script (LogManageController): 查询 posts LogManageSimpleSearchAction with the search panel's values under the keys the
// action reads (用户 UserID, 功能 FunctionName, 模块 ModuleName, 机器 MachineName; no dates or numbers: all) and draws the first page answered; 刷新 draws LoadDataAction's first page.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var l = SMPage.list("LogManageController");
    l.click("Query", function () {
        var d = l.search({ UserName: "UserID", FunctionCode: "FunctionName", ModuleCode: "ModuleName" });
        ["StartTime", "EndTime", "ModuleName", "MachineName", "FunctionName", "UserID", "FunctionStartDate", "FunctionEndDate", "DocNoStart", "DocNoEnd"].forEach(function (k) { if (!(k in d)) d[k] = null; });
        l.draw(l.post("LogManageSimpleSearchAction", d));
    });
    l.click("Refresh", function () { l.draw(l.post("LoadDataAction", { PageIndex: 0 })); });
});
