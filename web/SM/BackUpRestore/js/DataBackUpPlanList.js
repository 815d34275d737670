// The backup plans (DataBackUpPlanListController; the store plans' list loads this script too, without a 删除): a tick box on each plan; 删除 deletes
// each plan ticked (the controller's Delete, its id), then opens the list again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var del = document.getElementById("Delete"), ticked = del && SMPage.ticks(-1);
    if (del) del.onclick = function () {
        var plans = SMPage.rows().filter(ticked);
        plans.forEach(function (r) { Ufida.T.SM.UIP.DataBackUpPlanListController.Delete(r.getAttribute("data-id")); });
        if (plans.length) location.reload();
    };
});
