// The inbox's script (InternalMessageListController): its messages (the first page its load action answers), a tick each;
// the toolbar's 标记已读 and 删除 call the controller's methods (its AjaxPro proxy) for the messages ticked, then the list again.
var inbox = { rows: [], box: null };
function inboxList() {
    var x = new XMLHttpRequest(), d, html = "";
    x.open("POST", location.pathname.replace(/[^\/]*\/[^\/]*$/, "") + "ajaxaction/Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP.ashx?action=LoadDataAction&MenuCode="
        + encodeURIComponent(new URLSearchParams(location.search).get("MenuCode") || ""), false);
    x.send("{}");
    d = JSON.parse(x.responseText);
    inbox.rows = (d.Data || d).DataTable || [];
    function esc(s) { return String(s == null ? "" : s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
    for (var i = 0; i < inbox.rows.length; i++) {
        var r = inbox.rows[i];
        html += "<div><input type=\"checkbox\" id=\"tick_" + esc(r.idInBox) + "\" /> " + (r.isUnread == 1 ? "<b>" + esc(r.Subject) + "</b>" : esc(r.Subject))
            + " | " + esc(r.Category) + " | " + esc(r.Priority) + " | " + esc(r.SendTime) + " | " + (r.isUnread == 1 ? "未读" : "已读") + "</div>";
    }
    inbox.box.innerHTML = (d.error ? esc(d.error.Message) : "") + html;
}
function inboxTicked() {
    var ticked = [];
    for (var i = 0; i < inbox.rows.length; i++) if (document.getElementById("tick_" + inbox.rows[i].idInBox).checked) ticked.push(inbox.rows[i]);
    return ticked;
}
function inboxDone(r) {
    if (r && r.error) alert(r.error.Message);
    inboxList();
}
window.onload = function () {
    var ctl = Ufida.T.SM.UIP.InternalMessageListController, read = document.getElementById("Read"), del = document.getElementById("Delete");
    inbox.box = document.getElementById("inboxList") || document.forms[0].appendChild(document.createElement("div"));
    if (read) read.onclick = function () {
        var ids = inboxTicked().map(function (r) { return r.idInBox; });
        if (ids.length) ctl.ReadMessages(ids.join(";"), inboxDone);
    };
    if (del) del.onclick = function () {
        var ticked = inboxTicked(), r = null;
        for (var i = 0; i < ticked.length && !(r && r.error); i++) r = ctl.Delete(ticked[i].idInBox, ticked[i].MessageId, internalMessageType == "SendMessage" ? 2 : 1);
        if (ticked.length) inboxDone(r);
    };
    inboxList();
};
