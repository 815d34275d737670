// The platform's shared page script (served at ~/v/s/CommonJS.js, the URL Utility.getHtcJSurl gives); here the toolbar creators and the search panels' objects (below) the pages call:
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

// The search panels' and the report query dialog's page objects (016): the scripts that SearchPlanControl, FilterControl, FilterTextBox,
// DivDialog, SearchPlanManager, ReportSearchControl, ReportOptionControl, GroupSumItemControl and ReportFilterItemControl write make and call them.
// loadFromJSON: the settings the server writes become the object's members.
function SearchLoadFromJSON(settings) {
    for (var k in settings) this[k] = settings[k];
    return this;
}

// a plain text box of a filter field: the browser's own box is all it needs
function clsTextBox() { }

// a filter field (its boxes BeginControl, EndControl; its panel Owner)
function FilterControl() { }
FilterControl.prototype.loadFromJSON = SearchLoadFromJSON;

// the filter panel; Init hands it to the page's function OnInited (if named); GetSqlWhere answers the panel's WHERE as the server keeps
// its state (StateKey): SearchSqlWhereHandler.aspx (SqlWhereHandler) rebuilds the panel of that state and answers its WHERE text
function SearchPlanControl() { }
SearchPlanControl.prototype.loadFromJSON = SearchLoadFromJSON;
SearchPlanControl.prototype.Init = function () {
    if (this.OnInited) window[this.OnInited](this);
};
SearchPlanControl.prototype.GetSqlWhere = function () {
    var x = new XMLHttpRequest();
    x.open("POST", this.SqlWhereHandler, false);
    x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
    x.send("__VIEWSTATE=&StateKey=" + encodeURIComponent(this.StateKey) + "&CtrlId=" + encodeURIComponent(this.DomElement.id));
    return x.responseText;
};

// the dialog (its div and background layer, hidden until Show)
function DivDialog(id, bgLayerId) {
    this.DomElement = document.getElementById(id);
    this.BgLayer = document.getElementById(bgLayerId);
    this.Caption = document.getElementById(id + "_caption");
}
DivDialog.prototype.Show = function (caption) {
    this.Caption.textContent = caption;
    this.DomElement.style.display = this.BgLayer.style.display = "";
};
DivDialog.prototype.Close = function () {
    this.DomElement.style.display = this.BgLayer.style.display = "none";
};

// the plan manager: Init draws the plans of the search (AjaxSearchHelp.LoadPlanTreeNodes) as a list and the buttons 保存, 另存, 重命名, 删除;
// each posts back the event its RaisePostBackEvent reads (SelectSearchPlan;<id> on a pick, Save, Delete); 另存 and 重命名 open the dialog,
// whose 确定 posts SaveAs (OverSave;<id> when a plan of the user has the name typed) or Rename with the name and ticks in the dialog
function SearchPlanManager() { }
SearchPlanManager.prototype.loadFromJSON = SearchLoadFromJSON;
SearchPlanManager.prototype.PostBack = function (argument) {
    new Function(this.PostBackOptionsClientString.replace("{eventArgument}", argument))();
};
SearchPlanManager.prototype.Init = function () {
    var me = this, id = this.DomElement.id, bar = this.DomElement.insertBefore(document.createElement("div"), this.DomElement.firstChild);
    var list = bar.appendChild(document.createElement("select")), plans = {}, nodes = AjaxSearchHelp.LoadPlanTreeNodes(this.SearchName, this.SearchStyle);
    list.id = id + "_plans";
    this.Command = "SaveAs";
    if (nodes.error) alert(nodes.error.Message);
    (nodes.value || []).forEach(function (node) {
        var group = list.appendChild(document.createElement("optgroup"));
        group.label = node.Text;
        node.Items.forEach(function (plan) {
            group.appendChild(new Option(plan.Text, plan.Value));
            plans[plan.Value] = plan.Attributes;
        });
    });
    if (this.SearchPlanControl) list.value = this.SearchPlanControl.PlanId;
    list.onchange = function () { me.PostBack("SelectSearchPlan;" + list.value); };
    [["Save", "保存"], ["SaveAs", "另存"], ["Rename", "重命名"], ["Delete", "删除"]].forEach(function (a) {
        var b = bar.appendChild(document.createElement("button"));
        b.type = "button"; b.id = id + "_" + a[0]; b.textContent = a[1];
        b.onclick = function () {
            if (a[0] == "Save" || a[0] == "Delete" && confirm("删除方案 " + list.options[list.selectedIndex].text + "?")) me.PostBack(a[0]);
            if (a[0] != "SaveAs" && a[0] != "Rename") return;
            var plan = a[0] == "Rename" && plans[list.value] || {};
            me.Command = a[0];
            me.PlanNameCtrl.value = plan.PlanName || "";
            me.IsPublicCtrl.checked = plan.IsPublicPlan == "True";
            me.IsDefaultCtrl.checked = plan.IsDefault == "True";
            me.Dialog.Show(a[1]);
        };
    });
    this.SaveDialogOkBtn.onclick = function () {
        var name = me.PlanNameCtrl.value.trim(), same = "";
        if (!name) { alert("请输入方案名称"); return false; }
        for (var p in plans) if (me.Command == "SaveAs" && plans[p].PlanName == name && plans[p].IsSystem == "False" && plans[p].IsPublicPlan == "False") same = p;
        if (same && !confirm("方案 " + name + " 已存在，覆盖?")) return false;
        me.PostBack(same ? "OverSave;" + same : me.Command);
        return false;
    };
};

// the report query dialog (its links' events go to it: RptSearchEventEntry); Init runs _OnInited, which runs OnReadyHandler: the dialog
// is handed to the page's function OnInited (if named)
function ReportSearchControl() { }
ReportSearchControl.prototype.loadFromJSON = SearchLoadFromJSON;
ReportSearchControl.prototype.Init = function () {
    RptSearchEventEntry.Dialog = this;
    this._OnInited();
};
ReportSearchControl.prototype.OnReadyHandler = function () {
    if (this.OnInited) window[this.OnInited](this);
};

// 显示风格: 1 平级 (DisplyStyleCheckBox_H), 0 层级 (_V); the hidden DisplayStyleField carries the one ticked to the server; read-only: neither can change
function ReportOptionControl(id) {
    this.ID = id;
}
ReportOptionControl.prototype.Init = function () {
    var me = this;
    if (!this.DisplyStyleCheckBox_H) return;
    [this.DisplyStyleCheckBox_H, this.DisplyStyleCheckBox_V].forEach(function (box, i) {
        box.checked = me.DisplayStyle == 1 - i;
        box.disabled = me.DisplayStyleReadOnly;
        box.onclick = function () {
            me.DisplayStyle = me.DisplayStyleField.value = 1 - i;
            me.DisplyStyleCheckBox_H.checked = i == 0;
            me.DisplyStyleCheckBox_V.checked = i == 1;
            if (me.OnDisplayStyleChanged) me.OnDisplayStyleChanged(me.DisplayStyle);
        };
    });
};

// a grid's rows: a click picks one (ActiveCellColor), 上移/下移 moves the row picked past its neighbour
function SearchGridRows(grid) {
    grid.onclick = function (e) {
        var row = e.target.closest("tr");
        if (!row || !row.cells.length || row.cells[0].tagName != "TD") return;
        if (grid.CurrentRow) grid.CurrentRow.style.backgroundColor = "";
        grid.CurrentRow = row;
        row.style.backgroundColor = "LightSteelBlue";
    };
    return function (direction) {
        var row = grid.CurrentRow, to = row && (direction == "up" ? row.previousElementSibling : row.nextElementSibling);
        if (to && to.cells.length && to.cells[0].tagName == "TD") row.parentNode.insertBefore(row, direction == "up" ? to : to.nextSibling);
    };
}

// the group items (this: the control's div): drawn from giData when the client binds them (ClientBindData), a row each in their order
// (GroupOrderNum) with the item's title; window['<id>_GridMoveClickHandler'] moves the row picked
function clsGroupSumItem() {
    var grid = document.getElementById(this.getAttribute("gridClientId"));
    if (this.getAttribute("ClientBindData") == "True") window.giData.slice().sort(function (a, b) { return a.GroupOrderNum - b.GroupOrderNum; }).forEach(function (gi) {
        var row = grid.insertRow(-1);
        row.setAttribute("data-id", gi.ID);
        row.insertCell(-1).textContent = gi.GroupTitle;
    });
    window[this.id + "_GridMoveClickHandler"] = SearchGridRows(grid);
}

// the header filters: GridMoveClickHandler moves the row picked of its grid (the table in the control when the grid was given no id)
function ReportFilterItemControl(id, gridId) {
    this.ID = id;
    this.GridId = gridId;
}
ReportFilterItemControl.prototype.Init = function () {
    this.GridMoveClickHandler = SearchGridRows(document.getElementById(this.GridId) || this.DomElement.querySelector("table table"));
};

// the report dialog's links: 更多条件 (ReportFilterSet) opens the panel's filter-set page (FilterSetPage); 横排栏目设置 (ReportColumnSet) has none
function RptSearchEventEntry(eventName) {
    if (eventName == "ReportFilterSet") window.open(RptSearchEventEntry.Dialog.SearchPlanControl.FilterSetPage);
    return false;
}
