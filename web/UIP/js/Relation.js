// The relation list's grid (UIP/Relation.aspx: GridDoc1, the table its GridView renders) as 051's page script uses it:
// GridDoc1.MasterTableView.Rows[i].KeyValues are the row's cells by column name (in any case: the data's "id" is the return key
// "ID"), MasterTableView.Columns[i].UniqueName the column's name. A row's double-click runs 051's associateDblClickHandler(i);
// dragging the right edge of a column's header sizes the column and, when let go, hands its width to 051's GridColumnResized,
// which keeps it for the user. CreateTab(url, text, code) opens the related voucher: in the portal's tab where a portal (top)
// has CreateTab, else the page opens it itself (the url is the site's path, e.g. WL/LogisticsPieceWageSettleVoucher.aspx?...).
(function () {
    var root = document.currentScript.src.replace(/UIP\/js\/Relation\.js.*$/, "");
    window.CreateTab = function (url, text, code) {
        if (window.top != window && window.top.CreateTab) return window.top.CreateTab(url, text, code);
        window.open(root + url, code);
    };
    window.addEventListener("load", function () {
        var grid = document.getElementById("GridDoc1");
        if (!grid) return;
        var view = grid.MasterTableView = { Columns: [], Rows: [] };
        [].forEach.call(grid.rows[0].cells, function (th, i) {
            view.Columns.push({ UniqueName: th.textContent.trim() });
            var edge = th.appendChild(document.createElement("span"));
            edge.style.cssText = "display:inline-block;width:4px;height:1em;float:right;cursor:col-resize";
            edge.onmousedown = function (down) {
                var width = th.offsetWidth;
                document.onmousemove = function (move) { th.style.width = Math.max(width + move.clientX - down.clientX, 8) + "px"; };
                document.onmouseup = function () {
                    document.onmousemove = document.onmouseup = null;
                    if (th.style.width) GridColumnResized.call(view, i, parseInt(th.style.width, 10));
                };
                return false;
            };
        });
        [].slice.call(grid.rows, 1).forEach(function (tr, index) {
            var values = {};
            [].forEach.call(tr.cells, function (td, i) { values[view.Columns[i].UniqueName] = td.textContent.trim(); });
            view.Rows.push({ KeyValues: new Proxy(values, { get: function (o, key) {
                for (var name in o) if (name.toLowerCase() == String(key).toLowerCase()) return o[name];
            } }) });
            tr.ondblclick = function () { associateDblClickHandler(index); };
        });
    });
})();
