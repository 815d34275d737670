// The inbox's script (InternalMessageListController): a tick on each message of its grid (a row's data-id is its idInBox, the MessageId
// column its message); the toolbar's 标记已读 and 删除 call the controller's methods (its AjaxPro proxy) for the messages ticked, then open the list again;
// 发消息 opens the send card (MessageView.aspx of SYS252501 beside this folder).
var sendCard = document.currentScript.src.replace(/Js\/[^\/]*$/, "MessageView.aspx?MenuCode=SYS252501&Action=add");
window.addEventListener("load", function () {
    var ctl = Ufida.T.SM.UIP.InternalMessageListController, rows = document.querySelectorAll("tr[data-id]"), read = document.getElementById("Read"), del = document.getElementById("Delete"), msg = document.getElementById("Message");
    if (msg) msg.onclick = function () { window.open(sendCard); };
    if (!rows.length) return;
    var head = rows[0].parentNode.rows[0], col = [].map.call(head.cells, function (c) { return c.textContent; }).indexOf("MessageId");
    for (var i = 0; i < rows.length; i++) { var td = document.createElement("td"); td.innerHTML = "<input type=\"checkbox\" />"; rows[i].insertBefore(td, rows[i].firstChild); }
    head.insertBefore(document.createElement("th"), head.firstChild);
    function ticked() { return [].filter.call(rows, function (r) { return r.firstChild.firstChild.checked; }); }
    function done(r) { if (r && r.error) alert(r.error.Message); location.reload(); }
    if (read) read.onclick = function () {
        var ids = ticked().map(function (r) { return r.getAttribute("data-id"); });
        if (ids.length) done(ctl.ReadMessages(ids.join(";")));
    };
    if (del) del.onclick = function () {
        var t = ticked(), r = null;
        for (var i = 0; i < t.length && !(r && r.error); i++) r = ctl.Delete(t[i].getAttribute("data-id"), t[i].cells[col + 1].textContent, internalMessageType == "SendMessage" ? 2 : 1);
        if (t.length) done(r);
    };
});
