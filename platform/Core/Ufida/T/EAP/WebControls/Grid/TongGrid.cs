using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject.TongGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ufida.T.EAP.WebControls.Grid
{
    /// <summary>
    /// The platform's editable grid: a table of the DTOs set by SetDtoList (or the rows of a DataTable DataSource), one column
    /// per TongColumn (the DTO property or column FieldName; LoadTableInfo makes them from the table's columns); a table's row
    /// carries its id (data-id: its ID column, else its first). After the table a hidden field ("&lt;id&gt;_rows", posted under the
    /// grid's UniqueID) holds the rows as JSON (each a field → value object, a DTO's with its ID) and the visible columns
    /// (data-columns); the page's script (web/v/s/CommonJS.js, SearchGridRows) draws the rows from it, and writes back the rows as
    /// the user leaves them (order, ticks, text); an editable grid draws its editable text and list cells as boxes (Cell) that its own script
    /// joins to those rows (CellScript). Posted back, those rows are the grid's (GetDtoList, DataSource) until the page
    /// sets others.
    /// </summary>
    public partial class TongGrid : Lanmeria.TP.EAP.Cloud.DTO.SmartGrid
    {
        private IList dtos = new ArrayList();
        private object dataSource;
        private bool bound; // rows set in this request (SetDtoList, DataSource, Clear): the rows posted back are no longer the grid's
        private bool boxes; // cells drawn as boxes (Cell): the grid's script joins them to its rows

        /// <summary>A grid is read-only until its page makes it editable (ReadOnly false).</summary>
        public TongGrid() : base(System.Web.UI.HtmlTextWriterTag.Table) { ReadOnly = true; }

        public TongColumnCollection Columns { get; } = new TongColumnCollection();
        public List<TongColumn> TongColumns { get { return Columns; } }
        public TableInfo TableInfo { get; set; }
        /// <summary>The table set, else (no rows set) the rows posted back as a table of their fields.</summary>
        public object DataSource
        {
            get { return bound ? dataSource : dataSource ?? (dataSource = PostedTable()); }
            set { dataSource = value; bound = true; }
        }
        public Color ActiveCellColor { get; set; }
        public string AfterLoadGrid { get; set; }
        public string OnEnterRow { get; set; }
        public string OnValueChange { get; set; }
        public string FrozenAlternatingCellStyleName { get; set; }
        public string FrozenAlternatingRowStyleName { get; set; }
        public string FrozenCellStyleName { get; set; }
        public string FrozenRowStyleName { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowDelete { get; set; }
        public bool AutoKeepDtoState { get; set; }
        public bool FillMargins { get; set; }
        public bool IsRenderDefaultRow { get; set; }
        public bool ShowPopToolBar { get; set; }
        public bool StatusBarVisible { get; set; }
        public bool TotalRowVisible { get; set; }
        public int CurrentRowIndex { get; set; }
        public int EmptyRowCount { get; set; }

        /// <summary>The grid's buttons (add row, delete row ...).</summary>
        public System.Collections.ArrayList Buttons { get; } = new System.Collections.ArrayList();

        public TongColumn ColumnFromName(string name)
        {
            return Columns.Find(c => c.ColumnName == name || c.FieldName == name);
        }

        public void AddColumn(TongColumn column)
        {
            Columns.Add(column);
        }

        /// <summary>Takes the grid's columns and rows away (a page building its columns again).</summary>
        public void Clear()
        {
            Columns.Clear();
            dtos = new ArrayList();
            bound = true;
        }

        /// <summary>The table's columns become the grid's: a CheckBox one a CheckBoxColumn, a RefComboBox one a RefComboColumn, else a TextBoxColumn.</summary>
        public void LoadTableInfo(TableInfo tableInfo)
        {
            TableInfo = tableInfo;
            foreach (TableColumnInfo c in tableInfo.Columns)
            {
                TongColumn column = c.ColumnType == "CheckBox" ? new CheckBoxColumn(c.FieldName, c.Title) : c.ColumnType == "RefComboBox" ? new RefComboColumn(c.FieldName, c.Title) : (TongColumn)new TextBoxColumn(c.FieldName, c.Title);
                column.Visible = c.Visible;
                column.ReadOnly = c.ReadOnly;
                Columns.Add(column);
            }
        }

        public void SetDtoList(IList list)
        {
            dtos = list;
            bound = true;
        }

        /// <summary>The DTOs set, else (posted back) the rows posted, each a new item of the list's type with its ID and the fields of the grid's columns.</summary>
        public void GetDtoList(IList list, object filter)
        {
            JArray posted = bound ? null : Posted;
            if (posted == null)
            {
                foreach (object dto in dtos) list.Add(dto);
                return;
            }
            Type type = list.GetType().IsGenericType ? list.GetType().GetGenericArguments()[0] : typeof(object);
            foreach (JObject row in posted) list.Add(new JObject(row.Properties().Where(p => p.Name == "ID" || ColumnFromName(p.Name) != null)).ToObject(type));
        }

        /// <summary>The rows the browser posted back (null when none).</summary>
        private JArray Posted
        {
            get
            {
                string rows = Page != null && Page.IsPostBack ? Page.Request.Form[UniqueID] : null;
                return string.IsNullOrEmpty(rows) ? null : JArray.Parse(rows);
            }
        }

        private System.Data.DataTable PostedTable()
        {
            JArray posted = Posted;
            if (posted == null) return null;
            System.Data.DataTable table = new System.Data.DataTable();
            foreach (JProperty p in posted.Children<JObject>().SelectMany(row => row.Properties()))
                if (!table.Columns.Contains(p.Name)) table.Columns.Add(p.Name, typeof(object));
            foreach (JObject row in posted)
                table.Rows.Add(table.Columns.Cast<System.Data.DataColumn>().Select(c => row[c.ColumnName] is JValue && ((JValue)row[c.ColumnName]).Value != null ? ((JValue)row[c.ColumnName]).Value : DBNull.Value).ToArray());
            return table;
        }

        private static object FieldValue(object dto, string field)
        {
            return dto is DTO ? ((DTO)dto).GetFieldValue(field) : dto.GetType().GetProperty(field) == null ? null : dto.GetType().GetProperty(field).GetValue(dto, null);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID == null) writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, ClientID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<tr>");
            foreach (TongColumn c in Columns) if (c.Visible) writer.Write("<th>" + HttpUtility.HtmlEncode(c.HeaderText) + "</th>");
            writer.Write("</tr>");
            System.Data.DataTable table = DataSource as System.Data.DataTable;
            System.Data.DataColumn key = table == null ? null : table.Columns["ID"] ?? (table.Columns.Count > 0 ? table.Columns[0] : null);
            foreach (object dto in table != null ? (IEnumerable)table.Rows : dtos)
            {
                object id = key != null ? ((System.Data.DataRow)dto)[key] : null;
                writer.Write(id == null || id is DBNull ? "<tr>" : "<tr data-id=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(id)) + "\">");
                foreach (TongColumn c in Columns)
                    if (c.Visible) writer.Write("<td>" + Cell(c, id, table != null ? (table.Columns.Contains(c.FieldName ?? c.ColumnName) ? ((System.Data.DataRow)dto)[c.FieldName ?? c.ColumnName] : null)
                        : FieldValue(dto, c.FieldName)) + "</td>");
                writer.Write("</tr>");
            }
        }

        /// <summary>A cell: its value as text; in a grid not read-only, a cell of a column not read-only of text boxes (TextBoxColumn) is a text box
        /// holding the value, of lists (RefComboColumn) a list of the column's items (EnumItems) picking the value (by name or id), else holding
        /// the value as its one item. A box names its field (data-field), its id is "&lt;grid&gt;_&lt;row id&gt;_&lt;field&gt;"; a list names the page
        /// script's functions that fill it (its editor's BeforeDataLoad; AutoLoadData: as the page loads) and that follow a pick (OnRefChanged).
        /// A text box takes at most its column's MaxLength (else MLength); a box of a column not AllowNull says so (data-allownull, for CheckNull).</summary>
        private string Cell(TongColumn c, object id, object value)
        {
            string text = Convert.ToString(value), field = c.FieldName ?? c.ColumnName;
            RefComboColumn list = c as RefComboColumn;
            if (ReadOnly || c.ReadOnly || !(c is TextBoxColumn || list != null)) return HttpUtility.HtmlEncode(text);
            boxes = true;
            object allowNull = list != null ? list.AllowNull : ((TextBoxColumn)c).AllowNull, maxLength = Length(c);
            string box = " data-field=\"" + HttpUtility.HtmlAttributeEncode(field) + "\"" + (id == null || id is DBNull ? "" : " id=\"" + HttpUtility.HtmlAttributeEncode(ClientID + "_" + id + "_" + field) + "\"")
                + (false.Equals(allowNull) ? " data-allownull=\"false\"" : "");
            if (list == null) return "<input type=\"text\"" + box + (maxLength is int && (int)maxLength > 0 ? " maxlength=\"" + maxLength + "\"" : "") + " value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\" />";
            IList<EnumItem> items = list.EnumItems ?? new List<EnumItem>();
            EnumItem picked = items.FirstOrDefault(i => i.Name == text || i.Id == text);
            string load = ((RefComboBox)list.ControlEditor).Attributes["BeforeDataLoad"], changed = list.OnRefChanged;
            return "<select" + box + (load == null ? "" : " BeforeDataLoad=\"" + HttpUtility.HtmlAttributeEncode(load) + "\"") + (list.AutoLoadData ? " AutoLoadData=\"true\"" : "")
                + (changed == null ? "" : " OnRefChanged=\"" + HttpUtility.HtmlAttributeEncode(changed) + "\"") + ">" + (picked == null ? Option(text, text, true) : "")
                + string.Concat(items.Select(i => Option(i.Id, i.Name, i == picked))) + "</select>";
        }

        /// <summary>The most characters a text column's box takes: its MaxLength, else its MLength (none: null).</summary>
        private static object Length(TongColumn c)
        {
            TextBoxColumn t = c as TextBoxColumn;
            object n = t == null ? null : t.MaxLength ?? t.MLength;
            return n is int && (int)n > 0 ? n : null;
        }

        private static string Option(string value, string text, bool picked)
        {
            return "<option value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"" + (picked ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(text) + "</option>";
        }

        /// <summary>The grid's script where it drew boxes: the table's GridRows are its rows (the hidden field's); a box changed sets its row's
        /// field (a list: the name picked), runs its list's OnRefChanged (box, row) and writes the rows back to the hidden field; a list's
        /// BeforeDataLoad (box, row) fills it once the page has loaded (AutoLoadData), else when it is first entered. The table's CheckNull(use) (the page's
        /// save runs it) answers false, alerting "&lt;header&gt;不能为空", while a box of a column not AllowNull (data-allownull) still in the grid is empty
        /// in its row (of the rows use answers true for).</summary>
        private const string CellScript = @"<script type=""text/javascript"">(function (grid, field) {
    var rows = grid.GridRows = JSON.parse(field.value);
    function run(box, name, row) { var f = window[box.getAttribute(name)]; if (typeof f == ""function"") f(box, row); }
    [].forEach.call(grid.querySelectorAll(""[data-field]""), function (box) {
        var row = rows[box.parentNode.parentNode.rowIndex - 1], load = function () { box.onfocus = null; if (grid.contains(box)) run(box, ""BeforeDataLoad"", row); };
        box.onchange = function () {
            row[box.getAttribute(""data-field"")] = box.tagName == ""SELECT"" ? (box.selectedIndex < 0 ? """" : box.options[box.selectedIndex].text) : box.value;
            run(box, ""OnRefChanged"", row);
            field.value = JSON.stringify(rows);
        };
        if (box.tagName == ""SELECT"" && box.hasAttribute(""AutoLoadData"")) window.addEventListener(""load"", load); else if (box.tagName == ""SELECT"") box.onfocus = load;
    });
    grid.CheckNull = function (use) {
        return [].every.call(grid.querySelectorAll(""[data-allownull=false]""), function (box) {
            var row = rows[box.parentNode.parentNode.rowIndex - 1], value = row[box.getAttribute(""data-field"")];
            if (value != null && value !== """" || use && !use(row)) return true;
            alert(grid.rows[0].cells[box.parentNode.cellIndex].textContent + ""不能为空"");
            box.focus();
            return false;
        });
    };
})(document.getElementById(""@grid""), document.getElementById(""@grid_rows""));</script>";

        /// <summary>The table, then the hidden field of its rows (a DTO's: its ID and its columns' fields; a value not a text or number as its text) and visible columns
        /// (a text column's with its length and DataType), then the grid's script where it drew boxes.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            IEnumerable<string> fields = Columns.Select(c => c.FieldName ?? c.ColumnName).Where(f => f != null);
            object rows = DataSource as System.Data.DataTable ?? (object)dtos.Cast<object>().Select(dto => (dto is DTO ? new[] { "ID" } : new string[0]).Concat(fields).Distinct()
                .ToDictionary(f => f, f => { object v = FieldValue(dto, f); return v == null || v is string || v is ValueType ? v : Convert.ToString(v); })).ToList();
            object columns = Columns.Where(c => c.Visible).Select(c => new { Field = c.FieldName ?? c.ColumnName, Type = c.GetType().Name.Replace("Column", ""), c.ReadOnly, MaxLength = Length(c), DataType = (c as TextBoxColumn)?.DataType });
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_rows\" name=\"" + UniqueID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(JsonConvert.SerializeObject(rows))
                + "\" data-columns=\"" + HttpUtility.HtmlAttributeEncode(JsonConvert.SerializeObject(columns)) + "\" />");
            if (boxes) writer.Write(CellScript.Replace("@grid", ClientID));
        }
    }

    /// <summary>A grid's columns; a column handed in as the base grid's column is the platform column it was made as.</summary>
    public class TongColumnCollection : List<TongColumn>
    {
        public void Add(Lanmeria.TP.EAP.Cloud.DTO.SmartGridColumn column) { base.Add((TongColumn)column); }
    }

    public partial class TongColumn : Lanmeria.TP.EAP.Cloud.DTO.SmartGridColumn
    {
        public TongColumn() { Visible = true; }

        public TongColumn(string fieldName, string headerText) : this()
        {
            FieldName = ColumnName = fieldName;
            HeaderText = headerText;
        }

        public string FieldName { get; set; }
        public string HeaderText { get; set; }
    }

    public partial class TextBoxColumn : TongColumn
    {
        public TextBoxColumn() { }

        public TextBoxColumn(string fieldName, string headerText) : base(fieldName, headerText) { }

        public string DataType { get; set; }
        public int MLength { get; set; }
        public System.Web.UI.WebControls.HorizontalAlign HorizontalAlign { get; set; }
    }

    public partial class CheckBoxColumn : TongColumn
    {
        public CheckBoxColumn() { }

        public CheckBoxColumn(string fieldName, string headerText) : base(fieldName, headerText) { }
    }

    /// <summary>A number column: its cells take a number of at most MaxLength digits and Precision decimals, between MinValue and MaxValue.</summary>
    public class NumTextColumn : TongColumn
    {
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        public int MaxLength { get; set; }
        public int Precision { get; set; }
    }

    /// <summary>A column of links: each cell shows LinkText and calls the page's script OnClientClick.</summary>
    public class LinkColumn : TongColumn
    {
        public LinkColumn(string fieldName, string headerText) : base(fieldName, headerText) { }

        public string OnClientClick { get; set; }
        public string LinkText { get; set; }
    }

    /// <summary>A lookup column: its cells are edited by its ControlEditor, a lookup combo box of the same settings.</summary>
    public class RefColumn : TongColumn
    {
        public RefColumn() { }

        public RefColumn(string fieldName, string headerText) : base(fieldName, headerText) { }

        public System.Web.UI.Control ControlEditor { get; } = new RefComboBox();
        public string RefDtoName { get; set; }
        public string RefWhere { get; set; }
        public string DropDownWhere { get; set; }
        public string RefAddPage { get; set; }
        public string RefBussCode { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowEdit { get; set; }
        public bool ShowRefButton { get; set; }
        public bool ShowComboButton { get; set; }
        public bool RefCategoryTreeVisible { get; set; }
        public bool RefAddButtonVisible { get; set; }
        public bool RefContinuumSelectButtonVisible { get; set; }
    }

    public partial class RefComboColumn : RefColumn
    {
        public RefComboColumn() { }

        public RefComboColumn(string fieldName, string headerText) : base(fieldName, headerText) { }

        public bool AllowInput { get; set; }
        public bool AutoLoadData { get; set; }
        public string DropDownPanelID { get; set; }
        public EnumDropDownStyle DropDownStyle { get; set; }
        public IList<EnumItem> EnumItems { get; set; }
        public string EnumName { get; set; }
        public string IDColumn { get; set; }
        public string OnRefCboClick { get; set; }
        public string RefShowField { get; set; }
    }
}
