// The system pages' shared lines (their own scripts load it from SM/js/): SMPage.post(controller, action, data) posts the ajaxaction of
// Ufida.T.SM.UIP.<controller> with the page's query (AccountDurationEdit's EditYear) and answers its response, or null after alerting its error;
// SMPage.ticks(col) turns a grid column's True/False cells into tick boxes (col -1: a new first column of tick boxes) and answers whether a row is
// ticked; SMPage.rows() the grid's rows (tr[data-id]); CancelButton closes the page (the function pages' 取消).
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
    ticks: function (col) {
        var rows = SMPage.rows();
        if (col < 0 && rows.length) rows[0].parentNode.rows[0].insertBefore(document.createElement("th"), rows[0].parentNode.rows[0].firstChild);
        rows.forEach(function (r) {
            var c = col < 0 ? r.insertBefore(document.createElement("td"), r.firstChild) : r.cells[col];
            c.innerHTML = "<input type=\"checkbox\"" + (c.textContent == "True" ? " checked=\"checked\"" : "") + " />";
        });
        return function (r) { return r.cells[Math.max(col, 0)].firstChild.checked; };
    }
};
function CancelButton() { window.close(); }
