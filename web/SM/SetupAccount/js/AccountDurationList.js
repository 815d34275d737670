// The accounting years (AccountDurationListController): a click on a year of the tree shows its periods in the grid, as the tree's AjaxClickEvent gives
// them, and turns the menu's 修改 and 删除 on or off as it answers (CanEdit, CanDelete). 新增 opens the period page of a new year (AccountDurationEdit.aspx
// beside this folder), 修改 that of the year clicked (?EditYear=), 删除 deletes the year clicked (DeleteNodeAction: the tree's Delete of its node; a year
// in use is refused) and opens the list again.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
(function (edit) {
    window.addEventListener("load", function () {
        var grid = document.querySelector("form > table"), year = null, ctl = "SetupAccount.AccountDurationListController";
        [].forEach.call(document.querySelectorAll("#tree-side li li"), function (li) {
            li.onclick = function () {
                year = li.getAttribute("data-value");
                var r = SMPage.post(ctl, "AjaxClickEvent", { Year: year });
                [["Edit", "CanEdit"], ["Delete", "CanDelete"]].forEach(function (f) { var b = document.getElementById(f[0]); if (b && r) b.disabled = !r.Infomation[f[1]]; });
                var rows = r && r.Data ? r.Data.DataTable : [], cols = rows.length ? Object.keys(rows[0]) : [];
                grid.innerHTML = "<tr>" + cols.map(function (c) { return "<th>" + c + "</th>"; }).join("") + "</tr>" + rows.map(function (p) {
                    return "<tr data-id=\"" + p[cols[0]] + "\">" + cols.map(function (c) { return "<td>" + (p[c] == null ? "" : p[c]) + "</td>"; }).join("") + "</tr>";
                }).join("");
            };
        });
        SMPage.click("Add", function () { window.open(edit); });
        SMPage.click("Edit", function () { if (year) window.open(edit + "?EditYear=" + year); });
        SMPage.click("Delete", function () { if (year && SMPage.post(ctl, "DeleteNodeAction", { Value: year, Level: 1 })) location.reload(); });
    });
})(document.currentScript.src.replace(/js\/[^\/]*$/, "AccountDurationEdit.aspx"));
