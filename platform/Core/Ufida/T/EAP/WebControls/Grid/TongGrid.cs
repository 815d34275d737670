using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject.TongGrid;

namespace Ufida.T.EAP.WebControls.Grid
{
    /// <summary>
    /// The platform's editable grid: a table of the DTOs set by SetDtoList (or the rows of a DataTable DataSource), one column
    /// per TongColumn (the DTO property or column FieldName); a table's row carries its id (data-id: its ID column, else its first).
    /// The browser's grid script is not here, so GetDtoList hands back the DTOs set.
    /// </summary>
    public partial class TongGrid : Lanmeria.TP.EAP.Cloud.DTO.SmartGrid
    {
        private IList dtos = new ArrayList();

        public TongGrid() : base(System.Web.UI.HtmlTextWriterTag.Table) { }

        public TongColumnCollection Columns { get; } = new TongColumnCollection();
        public List<TongColumn> TongColumns { get { return Columns; } }
        public TableInfo TableInfo { get; set; }
        public object DataSource { get; set; }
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
        }

        public void LoadTableInfo(TableInfo tableInfo)
        {
            TableInfo = tableInfo;
        }

        public void SetDtoList(IList list)
        {
            dtos = list;
        }

        public void GetDtoList(IList list, object filter)
        {
            foreach (object dto in dtos) list.Add(dto);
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
                    if (c.Visible) writer.Write("<td>" + HttpUtility.HtmlEncode(Convert.ToString(table != null ? (table.Columns.Contains(c.FieldName ?? c.ColumnName) ? ((System.Data.DataRow)dto)[c.FieldName ?? c.ColumnName] : null)
                        : dto is DTO ? ((DTO)dto).GetFieldValue(c.FieldName) : dto.GetType().GetProperty(c.FieldName) == null ? null : dto.GetType().GetProperty(c.FieldName).GetValue(dto, null))) + "</td>");
                writer.Write("</tr>");
            }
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
