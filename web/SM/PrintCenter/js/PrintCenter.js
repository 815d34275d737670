// The print centre's script (PrintCenterBase.ImportJsFile). The type chosen in the tree shows its search condition page in the frame
// searchFrame (GetPrintSolutionPageUrl, then the type's id); 打印 / 预览 are enabled once that page tells it has loaded
// (parent.IsSearchControlLoaded, parent.SetButtonEnabled). 打印 / 预览 first post the page's condition (its ReadySqlWhere: btnReadySqlWhere
// keeps it in the session); its answer calls HandlerSqlWhere with the operation handed on, and the type is printed with that condition
// (printType: BtnPrintOrPrintViewEvent). Leaving the page clears the print session and frees the print centre's lock (ClearCurrentSession,
// LogoutMutex), posted with keepalive so the browser does not cancel them as the page goes (without fetch, waited for).
var IsSearchControlLoaded = false;
function SetButtonEnabled(enabled) { el("btnPrint").disabled = el("btnPreview").disabled = !enabled; }
function ShowSearchPage(id) {
    var url = center.GetPrintSolutionPageUrl();
    if (url.error) return show(url);
    IsSearchControlLoaded = false;
    SetButtonEnabled(false);
    el("searchFrame").src = url.value + encodeURIComponent(id);
}
function ReadySqlWhere(operationType) { if (IsSearchControlLoaded) el("searchFrame").contentWindow.ReadySqlWhere(operationType); }
function HandlerSqlWhere(sql, paras) { printType(+paras); }
window.onpagehide = function () {
    var path = location.pathname.replace(/\/SM\/PrintCenter\/.*$/, "") + "/ajaxpro/Ufida.T.SM.UIP.PrintCenter.PrintCenterController,Ufida.T.SM.UIP.ashx";
    ["ClearCurrentSession", "LogoutMutex"].forEach(function (method) {
        if (!window.fetch) center[method](); else fetch(path, { method: "POST", headers: { "X-AjaxPro-Method": method }, body: "{}", keepalive: true });
    });
};
