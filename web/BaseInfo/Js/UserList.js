// The users list's script (Privilege.UserList): a click on a node of its group tree (the root: every user) posts the list's AjaxClickEvent with the
// node's value and the first page (the list's 20 rows), and the grid shows the users answered, a tick on each (the list's 删除 takes the rows ticked).
var userClick = document.currentScript.src.replace(/BaseInfo\/Js\/[^\/]*$/, "ajaxaction/Ufida.T.SM.UIP.Privilege.UserList,Ufida.T.SM.UIP.ashx?action=AjaxClickEvent");
window.addEventListener("load", function () {
    var grid = [].slice.call(document.getElementsByTagName("table")).pop();
    [].forEach.call(document.querySelectorAll("#tree-side li"), function (li) {
        li.onclick = function (e) {
            e.stopPropagation();
            var x = new XMLHttpRequest();
            x.open("POST", userClick + location.search.replace("?", "&"), false);
            x.send(JSON.stringify({ Id: li.getAttribute("data-value"), PageIndex: 0, PageSize: 20 }));
            var r = JSON.parse(x.responseText || "{}");
            if (r.error) { alert(r.error.Message); return; }
            var users = r.Data && r.Data.DataTable || [], cols = users.length ? Object.keys(users[0]) : [];
            while (grid.rows.length) grid.deleteRow(0);
            var head = grid.insertRow(-1);
            [""].concat(cols).forEach(function (c) { head.appendChild(document.createElement("th")).textContent = c; });
            users.forEach(function (u) {
                var row = grid.insertRow(-1);
                row.setAttribute("data-id", u.ID != null ? u.ID : u.id != null ? u.id : u[cols[0]]);
                row.insertCell(-1).innerHTML = "<input type=\"checkbox\" />";
                cols.forEach(function (c) { row.insertCell(-1).textContent = u[c] == null ? "" : u[c]; });
            });
        };
    });
});
