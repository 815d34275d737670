// The system pages' shared lines (their own scripts load it from SM/js/): SMPage.post(controller, action, data) posts the ajaxaction of
// Ufida.T.SM.UIP.<controller> with the page's query (AccountDurationEdit's EditYear) and answers its response, or null after alerting its error;
// SMPage.ticks(col, head) turns a grid column's True/False cells into tick boxes (col -1: a new first column of tick boxes, its header cell in head,
// else in the rows' header row) and answers whether a row is ticked; SMPage.tick(row, col) one row's; SMPage.rows() the grid's rows (tr[data-id]);
// SMPage.click(id, f): the button id (if the page has it) runs f; CancelButton closes the page (the function pages' 取消).
// SMPage.list(controller, fields, ticks) (the task, POS, server and log lists) answers post(action, data): SMPage.post's response data;
// draw(table): the grid (the page's last table) shows the rows of an answered table, a cell per field (fields, else the grid's header texts), data-id
// its ID (else its first field); ticked(): the data-ids of the rows ticked (ticks: a tick on each row); value(id): the value of the page's box id
// (empty: null); search(names): the search panel's values (its items' FieldName, else names[FieldName]); click: SMPage.click.
var SMPage = {
    root: document.currentScript.src.replace(/SM\/js\/[^\/]*$/, ""),
    post: function (controller, action, data) {
        var x = new XMLHttpRequest();
        x.open("POST", SMPage.root + "ajaxaction/Ufida.T.SM.UIP." + controller + ",Ufida.T.SM.UIP.ashx?action=" + action + location.search.replace("?", "&"), false);
        x.send(JSON.stringify(data));
        var r = JSON.parse(x.responseText || "{}");
        if (r.error) alert(r.error.Message);
        return r.error ? null : r;
    },
    rows: function () { return [].slice.call(document.querySelectorAll("tr[data-id]")); },
    tick: function (r, col) {
        var c = col < 0 ? r.insertBefore(document.createElement("td"), r.firstChild) : r.cells[col];
        c.innerHTML = "<input type=\"checkbox\"" + (c.textContent == "True" ? " checked=\"checked\"" : "") + " />";
    },
    ticks: function (col, head) {
        var rows = SMPage.rows();
        head = head || rows.length && rows[0].parentNode.rows[0];
        if (col < 0 && head) head.insertBefore(document.createElement("th"), head.firstChild);
        rows.forEach(function (r) { SMPage.tick(r, col); });
        return function (r) { return r.cells[Math.max(col, 0)].firstChild.checked; };
    },
    click: function (id, f) { var b = document.getElementById(id); if (b) b.onclick = f; },
    list: function (controller, fields, ticks) {
        var grid = [].slice.call(document.getElementsByTagName("table")).pop(), head = grid.rows[0];
        fields = fields || [].map.call(head.cells, function (c) { return c.textContent; });
        var ticked = ticks && SMPage.ticks(-1, head);
        return {
            post: function (action, data) { var r = SMPage.post(controller, action, data || {}); return r && r.Data; },
            draw: function (table) {
                if (!table) return;
                while (grid.rows.length > 1) grid.deleteRow(1);
                (table.DataTable || []).forEach(function (d) {
                    var r = grid.insertRow(-1);
                    r.setAttribute("data-id", d.ID != null ? d.ID : d.id != null ? d.id : d[Object.keys(d)[0]]);
                    if (ticks) SMPage.tick(r, -1);
                    fields.forEach(function (f) { r.insertCell(-1).textContent = d[f] == null ? "" : d[f]; });
                });
            },
            ticked: function () { return SMPage.rows().filter(ticked).map(function (r) { return r.getAttribute("data-id"); }); },
            value: function (id) { return document.getElementById(id).value || null; },
            search: function (names) {
                var d = {};
                [].forEach.call(document.querySelectorAll(".FilterItem"), function (item) {
                    var f = /FieldName:"(\w+)"/.exec(item.nextElementSibling.textContent)[1];
                    d[names[f] || f] = item.querySelector("input, select").value || null;
                });
                return d;
            },
            click: SMPage.click
        };
    }
};
function CancelButton() { window.close(); }
// The close buttons (the lists' 退出 Exit, the pages' 取消 cancel) close the page as CancelButton does where the page's script joins them to nothing else.
// SMPage.periods(change) (the period pages, J098 J109): draw(table) shows the periods of an answered table in the grid (the page's last table), a box for
// the end date of each row whose editable is "true" (change(row number, date) runs when it changes); list() the periods shown as the controllers take
// them, "number,begin,end,enabled" (a period locked before the start, FiTerminalState 3, is not enabled).
window.addEventListener("load", function () {
    ["Exit", "cancel"].forEach(function (id) { var b = document.getElementById(id); if (b && !b.onclick) b.onclick = CancelButton; });
});
SMPage.periods = function (change) {
    var grid = [].slice.call(document.getElementsByTagName("table")).pop();
    return {
        draw: function (table) {
            if (!table) return;
            while (grid.rows.length > 1) grid.deleteRow(1);
            table.DataTable.forEach(function (p, i) {
                var r = grid.insertRow(-1), end;
                r.setAttribute("data-id", p.periodNumber);
                r.setAttribute("data-enabled", p.FiTerminalState != "3");
                r.insertCell(-1).textContent = p.periodNumber;
                r.insertCell(-1).textContent = p.startDate;
                end = r.insertCell(-1);
                if (p.editable != "true") { end.textContent = p.endDate; return; }
                end.innerHTML = "<input type=\"text\" />";
                end.firstChild.value = p.endDate;
                end.firstChild.onchange = function () { change(i + 1, this.value); };
            });
        },
        list: function () {
            return JSON.stringify(SMPage.rows().map(function (r) {
                var end = r.cells[2].firstElementChild;
                return [r.cells[0].textContent, r.cells[1].textContent, end ? end.value : r.cells[2].textContent, r.getAttribute("data-enabled") != "false"].join(",");
            }));
        }
    };
};
