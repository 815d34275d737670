// The platform's shared page script (served at ~/v/s/CommonJS.js, the URL Utility.getHtcJSurl gives); here the toolbar creators, the splitter and the search panels' objects (below) the pages call:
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
// the splitter of a page's two sides: the first (a tree) takes the width given, the second the rest beside it
$T.Bap.UI.Splitter = {
    Create: function (first, second, width) {
        document.getElementById(first).style.cssFloat = "left";
        document.getElementById(first).style.width = width + "px";
        document.getElementById(second).style.marginLeft = width + "px";
    }
};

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

// the filter panel; Init hands it to the page's function OnInited (if named); GetSqlWhere answers the panel's WHERE of its values as they
// stand: SearchSqlWhereHandler.aspx (SqlWhereHandler) rebuilds the panel of its state (StateKey), loads the panel's fields posted beside the
// key (as a browser posts them) and answers its WHERE text
function SearchPlanControl() { }
SearchPlanControl.prototype.loadFromJSON = SearchLoadFromJSON;
SearchPlanControl.prototype.Init = function () {
    if (this.OnInited) window[this.OnInited](this);
};
SearchPlanControl.prototype.GetSqlWhere = function () {
    var x = new XMLHttpRequest();
    x.open("POST", this.SqlWhereHandler, false);
    x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
    x.send("__VIEWSTATE=&StateKey=" + encodeURIComponent(this.StateKey) + "&CtrlId=" + encodeURIComponent(this.DomElement.id)
        + [].map.call(this.DomElement.querySelectorAll("input[name], select[name], textarea[name]"), function (e) {
            return e.disabled || /^(button|submit|image|reset)$/.test(e.type) || /^(checkbox|radio)$/.test(e.type) && !e.checked ? "" : "&" + encodeURIComponent(e.name) + "=" + encodeURIComponent(e.value);
        }).join(""));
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

// a grid of the platform (TongGrid): the rows given, else those its hidden field <grid id>_rows holds, drawn under its header in its visible
// columns (the field's data-columns): a CheckBox column as tick boxes, a TextBox one not ReadOnly as text boxes (of at most its MaxLength; of
// a System.Int32 column only digits are taken, else the box shows its row's value again), the others as text. A click
// picks a row (ActiveCellColor); a tick or text changes its row; the function returned moves the row picked up or down past its neighbour,
// the two exchanging their order numbers (field order). The field holds the rows as the user leaves them: the form posts them to the grid.
function SearchGridRows(grid, rows, order) {
    var field = document.getElementById(grid.id + "_rows"), columns = JSON.parse(field.getAttribute("data-columns")), picked = null;
    rows = rows || JSON.parse(field.value);
    function draw() {
        field.value = JSON.stringify(rows);
        while (grid.rows.length > 1) grid.deleteRow(-1);
        rows.forEach(function (row) {
            var tr = grid.insertRow(-1);
            tr.style.backgroundColor = row == picked ? "LightSteelBlue" : "";
            tr.onclick = function () {
                picked = row;
                for (var k = 1; k < grid.rows.length; k++) grid.rows[k].style.backgroundColor = grid.rows[k] == tr ? "LightSteelBlue" : "";
            };
            columns.forEach(function (c) {
                var cell = tr.insertCell(-1), value = row[c.Field], box;
                if (c.Type != "CheckBox" && (c.Type != "TextBox" || c.ReadOnly)) { cell.textContent = value == null ? "" : value; return; }
                box = cell.appendChild(document.createElement("input"));
                box.type = c.Type == "CheckBox" ? "checkbox" : "text";
                box.disabled = c.ReadOnly || !!(row.Disabled && row.Disabled[c.Field]);
                if (box.type == "checkbox") box.checked = value === true || value == 1 || String(value).toLowerCase() == "true";
                else box.value = value == null ? "" : value;
                if (c.MaxLength) box.maxLength = c.MaxLength;
                box.onchange = function () {
                    if (box.type == "text" && c.DataType == "System.Int32" && !/^\d+$/.test(box.value)) { box.value = row[c.Field] == null ? "" : row[c.Field]; return; }
                    row[c.Field] = box.type == "text" ? box.value : typeof row[c.Field] == "number" ? +box.checked : box.checked;
                    field.value = JSON.stringify(rows);
                };
            });
        });
    }
    draw();
    grid.GridRows = rows;
    grid.DrawRows = draw;
    return function (direction) {
        var i = rows.indexOf(picked), j = direction == "up" ? i - 1 : i + 1, n;
        if (i < 0 || j < 0 || j >= rows.length) return;
        if (order) { n = rows[i][order]; rows[i][order] = rows[j][order]; rows[j][order] = n; }
        rows[i] = rows[j];
        rows[j] = picked;
        draw();
    };
}

// the group items (this: the control's div), in their order (GroupOrderNum): the client binds them (ClientBindData) from giData, their cells
// greyed as giSetCellEnable says ("row,column,enabled;" ..., the last for a cell counts), else the grid holds them;
// window['<id>_GridMoveClickHandler'] moves the row picked
function clsGroupSumItem() {
    var grid = document.getElementById(this.getAttribute("gridClientId")), rows = this.getAttribute("ClientBindData") == "True" ? window.giData : null;
    if (rows) window.giSetCellEnable.split(";").forEach(function (cell) {
        cell = cell.split(",");
        if (rows[cell[0]]) (rows[cell[0]].Disabled = rows[cell[0]].Disabled || {})[cell[1]] = cell[2] == "false";
    });
    window[this.id + "_GridMoveClickHandler"] = SearchGridRows(grid, rows, "GroupOrderNum");
}

// the header filters, in their order (ShowIndex): GridMoveClickHandler moves the row picked of its grid
function ReportFilterItemControl(id, gridId) {
    this.ID = id;
    this.GridId = gridId;
}
ReportFilterItemControl.prototype.Init = function () {
    this.GridMoveClickHandler = SearchGridRows(document.getElementById(this.GridId), null, "ShowIndex");
};

// the report dialog's links: 更多条件 (ReportFilterSet) opens the panel's filter-set page (FilterSetPage); 横排栏目设置 (ReportColumnSet) lists
// beside its link the columns that may go across (AjaxReportHelp.GetCanMatrixFieldNameList)
function RptSearchEventEntry(eventName) {
    if (eventName == "ReportFilterSet") window.open(RptSearchEventEntry.Dialog.SearchPlanControl.FilterSetPage);
    if (eventName == "ReportColumnSet") RptSearchEventEntry.ColumnSet(RptSearchEventEntry.Dialog);
    return false;
}

// the column picked is laid across: the group item of that column (its ColumnName, else FieldName, as the server gives it the 横排 tick) gets
// IsHorizontalLayout, the others lose it ("(无)": none); the grid's rows field carries it to 保存 / 另存
RptSearchEventEntry.ColumnSet = function (dialog) {
    var link = document.getElementById(dialog.ReportOptionControl.ID + "_ReportColumnSet"), list = document.getElementById(link.id + "_list");
    var grid = document.getElementById(dialog.GroupSumItemControl.getAttribute("gridClientId")), names;
    if (list) return;
    names = AjaxReportHelp.GetCanMatrixFieldNameList(dialog.SearchPlanControl.SearchName);
    if (names.error) alert(names.error.Message);
    list = link.parentNode.insertBefore(document.createElement("select"), link.nextSibling);
    list.id = link.id + "_list";
    [""].concat(names.value || []).forEach(function (name) { list.appendChild(new Option(name || "(无)", name)); });
    grid.GridRows.forEach(function (row) { if (row.IsHorizontalLayout) list.value = row.ColumnName || row.FieldName; });
    list.onchange = function () {
        grid.GridRows.forEach(function (row) { row.IsHorizontalLayout = (row.ColumnName || row.FieldName) == list.value; });
        grid.DrawRows();
    };
};
