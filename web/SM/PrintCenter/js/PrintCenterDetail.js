// The print centre's search condition page (PrintCenterDetailBase), shown in the print centre's frame: the print centre asks for the
// condition through ReadySqlWhere. The parameters given go in txtParas and the page is posted back as btnReadySqlWhere's click; its answer
// keeps the plan's condition in the session and calls parent.HandlerSqlWhere with the condition and the parameters.
function ReadySqlWhere(paras) {
    document.getElementById("txtParas").value = paras;
    document.getElementById("__EVENTTARGET").value = "btnReadySqlWhere";
    document.forms[0].submit();
}
