// The tick search panel's script (IRTickSearchController, search IR_Tick): 确定 keeps what is typed as the search's current plan (the panel's
// GetSqlWhere: SearchSqlWhereHandler.aspx sets the panel's plan as the current one). The list that reads it is not in the repo.
window.addEventListener("load", function () {
    var ok = window.spc.DomElement.parentNode.appendChild(document.createElement("input"));
    ok.type = "button"; ok.id = "OK"; ok.value = "确定";
    ok.onclick = function () { window.spc.GetSqlWhere(); };
});
