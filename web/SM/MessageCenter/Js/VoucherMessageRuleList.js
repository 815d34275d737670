// The rule lists' script (voucher SYS2501; the warning, report and personal lists' scripts beside it load this one): 新增 opens the card of the
// page's MenuCode (MessageView.aspx beside this folder), 修改 and 复制 the card of the one rule ticked (its grid row's data-id); 删除 is the platform list's.
(function (card) {
    window.addEventListener("load", function () {
        var rows = document.querySelectorAll("tr[data-id]");
        function join(id, action, ticked) {
            var b = document.getElementById(id);
            if (b) b.onclick = function () {
                var t = [].filter.call(rows, function (r) { return r.firstChild.firstChild.checked; });
                if (!ticked) window.open(card + action); else if (t.length == 1) window.open(card + action + "&ID=" + encodeURIComponent(t[0].getAttribute("data-id")));
            };
        }
        join("Add", "add"); join("Edit", "edit", true); join("Copy", "copy", true);
    });
})(document.currentScript.src.replace(/Js\/[^\/]*$/, "MessageView.aspx?MenuCode=" + /[?&]MenuCode=([^&#]*)/i.exec(location.search)[1] + "&Action="));
