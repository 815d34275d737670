// The Open-API log's script (APILogManageController): 查询 posts APILogManageSimpleSearchAction with the search panel's values (UserID ...) and opens
// the list again with them in its address (its load runs the same search); 刷新 posts LoadDataAction and opens the list again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var l = SMPage.list("APILogManageController");
    l.click("Query", function () {
        var d = l.search({}), q = location.search;
        if (l.post("APILogManageSimpleSearchAction", d) === null) return;
        for (var k in d) q = q.replace(new RegExp("&" + k + "=[^&]*", "g"), "") + (d[k] ? "&" + k + "=" + encodeURIComponent(d[k]) : "");
        location.href = location.pathname + q;
    });
    l.click("Refresh", function () { l.post("LoadDataAction", { PageIndex: 0 }); location.reload(); });
});
