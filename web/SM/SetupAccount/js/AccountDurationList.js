// The accounting years (AccountDurationListController): a click on a year of the tree shows its periods in the grid, as its LoadDataAction gives them.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var grid = document.querySelector("form > table");
    [].forEach.call(document.querySelectorAll("#tree-side li li"), function (li) {
        li.onclick = function () {
            var r = SMPage.post("SetupAccount.AccountDurationListController", "LoadDataAction", { Year: li.getAttribute("data-value") });
            var rows = r && r.Data ? r.Data.DataTable : [], cols = rows.length ? Object.keys(rows[0]) : [];
            grid.innerHTML = "<tr>" + cols.map(function (c) { return "<th>" + c + "</th>"; }).join("") + "</tr>" + rows.map(function (p) {
                return "<tr data-id=\"" + p[cols[0]] + "\">" + cols.map(function (c) { return "<td>" + (p[c] == null ? "" : p[c]) + "</td>"; }).join("") + "</tr>";
            }).join("");
        };
    });
});
