// The platform's shared page script (served at ~/v/s/CommonJS.js, the URL Utility.getHtcJSurl gives); here only the toolbar creators the pages call:
// each item is drawn as a button in the element renderTo; a click calls the page's function named clickEvent with the item's Id (Toolbar) or CommandName (ImageToolbar).
var $T = { Bap: { UI: {} } };
$T.Bap.UI.Toolbar = {
    Create: function (renderTo, clickEvent, items) {
        var to = document.getElementById(renderTo);
        items.forEach(function (item) {
            if (item.Visible === false) return;
            var b = to.appendChild(document.createElement("button"));
            b.type = "button"; b.textContent = item.Text; b.disabled = item.Enable === false;
            b.onclick = function () { window[clickEvent](item.CommandName || item.Id); };
        });
    }
};
$T.Bap.UI.ImageToolbar = { Create: function (renderTo, clickEvent, imageUrl, items) { $T.Bap.UI.Toolbar.Create(renderTo, clickEvent, items); } };
