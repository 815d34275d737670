// The few lines the task, POS, server and log lists' scripts share (each loads this one): listAction(controller, fields, ticks) answers
// post(action, data): the controller's ajaxaction (ajaxaction/<controller>.ashx?action=<action>, the data as JSON), its response data (an error is alerted, null);
// draw(table): the grid (the page's last table) shows the rows of an answered table, a cell per field (fields, else the grid's header texts), data-id its ID (else its first field);
// ticked(): the data-ids of the rows ticked (ticks: a tick on each row); value(id): the value of the page's box id (empty: null);
// search(names): the search panel's values (its items' FieldName, else names[FieldName]); click(id, f): the button id runs f.
var listAction = (function (root) {
    return function (controller, fields, ticks) {
        var grid = [].slice.call(document.getElementsByTagName("table")).pop(), head = grid.rows[0];
        fields = fields || [].map.call(head.cells, function (c) { return c.textContent; });
        function tick(r) { if (ticks) r.insertCell(0).innerHTML = "<input type=\"checkbox\" />"; }
        if (ticks) { head.insertBefore(document.createElement("th"), head.firstChild); [].forEach.call(grid.querySelectorAll("tr[data-id]"), tick); }
        return {
            post: function (action, data) {
                var x = new XMLHttpRequest();
                x.open("POST", root + "ajaxaction/" + controller + ".ashx?action=" + action, false);
                x.send(JSON.stringify(data || {}));
                var r = JSON.parse(x.responseText);
                if (r.error) alert(r.error.Message);
                return r.error ? null : r.Data;
            },
            draw: function (table) {
                if (!table) return;
                while (grid.rows.length > 1) grid.deleteRow(1);
                (table.DataTable || []).forEach(function (d) {
                    var r = grid.insertRow(-1);
                    r.setAttribute("data-id", d.ID != null ? d.ID : d.id != null ? d.id : d[Object.keys(d)[0]]);
                    tick(r);
                    fields.forEach(function (f) { r.insertCell(-1).textContent = d[f] == null ? "" : d[f]; });
                });
            },
            ticked: function () {
                return [].filter.call(grid.querySelectorAll("tr[data-id]"), function (r) { return r.cells[0].firstChild.checked; }).map(function (r) { return r.getAttribute("data-id"); });
            },
            value: function (id) { return document.getElementById(id).value || null; },
            search: function (names) {
                var d = {};
                [].forEach.call(document.querySelectorAll(".FilterItem"), function (item) {
                    var f = /FieldName:"(\w+)"/.exec(item.nextElementSibling.textContent)[1];
                    d[names[f] || f] = item.querySelector("input").value || null;
                });
                return d;
            },
            click: function (id, f) { var b = document.getElementById(id); if (b) b.onclick = f; }
        };
    };
})(document.currentScript.src.replace(/SM\/RunManage\/js\/[^\/]*$/, ""));
