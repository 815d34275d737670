/*
 * Builds a tab page holding an editable grid of report filter items with up and down image buttons
 * beside it. Callers read and write the grid's rows as a DataTable through ReportFilterItems.
 * Child controls are built during OnInit, so the grid exists before any property is used. At
 * render time an inline script follows the markup and creates a client object stored under
 * window[ClientID]. The buttons' click handlers and the grid's client callbacks are wired to that
 * object and to functions named after ClientID.
 */
using System;
using System.Drawing;
using System.Text;
using System.Web;
using System.ComponentModel;
using Ufida.T.EAP.WebControls.Grid;
using Smart.Web.UI.WebControls;
using Smart.Web.UI;
using System.Data;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.Common;

namespace Ufida.T.EAP.SearchControl
{
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ReportFilterItemControl : TabPage
    {

        /// <summary>
        /// 客户端事件
        /// </summary>
        private string _OnValueChange = string.Empty;
        /// <summary>
        /// 报表过滤项列表控件
        /// </summary>
        private TongGrid tongGrid;


        public string OnValueChange
        {
            get { return _OnValueChange; }
            set { _OnValueChange = value; }
        }

        /// <summary>
        /// 采用关键字'Skin'来获取样式模式
        /// </summary>
        public string Skin
        {
            get
            {
                // At design time there is no session, so the fixed "Ufida" skin is used; at run
                // time the session "Skin" string wins when it is non-empty.
                if (!this.DesignMode)
                {
                    var skin = Ufida.T.EAP.DataStruct.Context.TPContext.Current.Session["Skin"] as string;
                    if (!String.IsNullOrEmpty(skin))
                        return skin;

                    return "Ufida";
                }
                return "Ufida";
            }
        }

        /// <summary>
        /// 获取或设置报表分析界面选项过滤项列表。
        /// </summary>
        public DataTable ReportFilterItems
        {
            get
            {
                // Builds the grid first, so the getter works even before OnInit.
                EnsureChildControls();
                // Only a DataTable data source is recognised; any other source type, or none,
                // makes the getter return null.
                DataTable dataTable = tongGrid.DataSource as DataTable;

                if (dataTable == null)
                    return null;

                // Commits pending edits on the grid's own table, so every row state becomes
                // Unchanged before the same instance is returned to the caller.
                dataTable.AcceptChanges();

                // A single row whose ItemID is null or empty counts as "no items", so a blank
                // placeholder row yields null; tables with two or more rows are returned without
                // this check.
                if (dataTable.Rows.Count == 1)
                {
                    if (dataTable.Rows[0]["ItemID"] == null || string.IsNullOrEmpty(dataTable.Rows[0]["ItemID"].ToString()))
                    {
                        return null;
                    }
                }
                return dataTable;
            }
            set
            {
                EnsureChildControls();
                // The new table is bound at once, so the grid's rows reflect it within the same
                // request.
                tongGrid.DataSource = value;
                tongGrid.DataBind();
            }
        }


        #region 事件

        protected override void OnInit(EventArgs e)
        {
            // Creates the grid early so ReportFilterItems can be set or read during page
            // initialisation.
            this.EnsureChildControls();
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The fixed key registers the shared script include only once per page, even when
            // several of these controls are present.
            this.Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));
            base.OnPreRender(e);
        }

        ////进入客户端处理
        private void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            // The constructor receives this control's ClientID and the grid's ClientID, and the
            // object is stored under window[ClientID], which the up and down buttons call.
            StringBuilder clientScriptBuilder = new StringBuilder();
            clientScriptBuilder.Append("window['" + ClientID + "'] = new ReportFilterItemControl('" + ClientID + "'," + "'" + tongGrid.ClientID + "'" + "); ");
            clientScriptBuilder.Append("window['" + ClientID + "'].DomElement = document.getElementById('" + ClientID + "'); ");

            clientScriptBuilder.Append("window['" + ClientID + "'].OnValueChange = '" + OnValueChange + "'; ");

            ////初始化客户端组件
            clientScriptBuilder.Append("window['" + ClientID + "'].Init();");

            // The script is written inline right after the control's markup, so
            // document.getElementById can already find the element when it runs.
            writer.Write("<script type=\"text/javascript\">" + clientScriptBuilder.ToString() + "</script>");
        }


        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Must follow base.Render, because the script looks up DOM elements that the base call
            // writes.
            RenderCreateClientObjScript(writer);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // The tab page stretches to fill its container, and the inner table and grid cell are
            // set to 100% as well.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
        }

        protected override void CreateChildControls()
        {
            CreateChildControlsHierarchy();
        }

        private void CreateChildControlsHierarchy()
        {

            // The layout is a single table row: a left cell holding the grid and a right cell
            // holding the move buttons.
            TongGrid grid = CreateGrid();
            this.tongGrid = grid;

            // The grid's view state is turned off, so its state does not round-trip through the
            // page view state.
            grid.EnableViewState = false;

            Table table = new Table();
            table.Style.Add(HtmlTextWriterStyle.Height, "100%");
            table.Style.Add(HtmlTextWriterStyle.Width, "100%");
            TableRow tr = new TableRow();



            TableCell cell = new TableCell();
            cell.Attributes["align"] = "left";
            cell.Attributes["valign"] = "top";
            cell.Style.Add(HtmlTextWriterStyle.Height, "100%");
            cell.Style.Add(HtmlTextWriterStyle.Width, "100%");
            // Hides any grid content that spills beyond the cell.
            cell.Style.Add(HtmlTextWriterStyle.Overflow, "hidden");
            cell.Controls.Add(grid);
            tr.Cells.Add(cell);

            cell = new TableCell();
            cell.Attributes["align"] = "left";
            // The button column is fixed at 100px, and the grid cell takes the remaining width.
            cell.Style.Add(HtmlTextWriterStyle.Width, "100px");

            cell.Style.Add(HtmlTextWriterStyle.PaddingLeft, "10px");


            // An input of type image; its inline mouse handlers swap between the hover and normal
            // icons.
            HtmlGenericControl button = new HtmlGenericControl("input");
            button.ID = "btnUp";
            button.Attributes["type"] = "image";
            button.Attributes["name"] = "btnUp";
            button.Attributes["title"] = "上移";
            button.Attributes["onmouseover"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-hover.png") + "'";
            button.Attributes["onmouseout"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-normal.png") + "'";
            button.Attributes["onmousedown"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-hover.png") + "'";
            button.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            button.Attributes["src"] = this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-normal.png");
            // Calls the client object's move handler and returns false, so clicking the image
            // input does not submit the form.
            button.Attributes["onclick"] = "window['" + ClientID + "'].GridMoveClickHandler('up');" + "return false;";
            cell.Controls.Add(button);

            // An 8px empty div that spaces the up button from the down button.
            HtmlGenericControl div = new HtmlGenericControl("div");
            div.Attributes["type"] = "image";
            div.Attributes["name"] = "btnTop";
            div.Style.Add(HtmlTextWriterStyle.Height, "8px");
            div.Style.Add(HtmlTextWriterStyle.Overflow, "hidden");
            cell.Controls.Add(div);


            button = new HtmlGenericControl("input");
            button.ID = "btnDown";
            button.Attributes["type"] = "image";
            button.Attributes["name"] = "btnDown";
            button.Attributes["title"] = "下移";
            button.Attributes["onmouseover"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-hover.png") + "'";
            button.Attributes["onmouseout"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-normal.png") + "'";
            button.Attributes["onmousedown"] = "this.src='" + this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-hover.png") + "'";



            button.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            button.Attributes["src"] = this.ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-normal.png");
            // Same wiring as the up button, passing 'down'.
            button.Attributes["onclick"] = "window['" + ClientID + "'].GridMoveClickHandler('down');" + "return false;";
            cell.Controls.Add(button);

            tr.Cells.Add(cell);


            table.Rows.Add(tr);
            // The table is the control's only child, and it holds the grid and both buttons.
            this.Controls.Add(table);
        }

        private TongGrid CreateGrid()
        {
            // Configures the grid and its columns. The data source must supply the fields ItemID,
            // FilterItemID, FieldName, DisplayName, Display, MustDisplay, ShowIndex, ColumnID,
            // ColumnName and Width. Only DisplayName, Display and Width are visible.
            TongGrid grid = new TongGrid();
            grid.Height = Unit.Percentage(100);
            grid.Width = Unit.Percentage(100);
            grid.ActiveCellColor = Color.LightSteelBlue;
            // -1 means no row starts as current.
            grid.CurrentRowIndex = -1;
            grid.FillMargins = false;
            grid.FrozenAlternatingCellStyleName = "frozenCellStyle";
            grid.FrozenAlternatingRowStyleName = "frozenRowStyle";
            grid.FrozenCellStyleName = "frozenCellStyle";
            grid.FrozenRowStyleName = "FrozenRowStyleName";
            grid.StatusBarVisible = false;
            grid.ReadOnly = false;
            grid.AutoKeepDtoState = true;
            grid.BorderStyle = BorderStyle.NotSet;
            grid.EmptyRowCount = 0;
            grid.AllowDelete = true;
            grid.ShowPopToolBar = false;
            grid.IsRenderDefaultRow = false;

            // ItemID is hidden, but ReportFilterItems reads it to detect an empty placeholder row.
            var itemIDColumn = new TextBoxColumn("ItemID", "ID");
            itemIDColumn.ReadOnly = true;
            itemIDColumn.HorizontalAlign = HorizontalAlign.Center;
            itemIDColumn.Width = Unit.Pixel(30);
            itemIDColumn.Visible = false;
            grid.Columns.Add(itemIDColumn);

            TextBoxColumn filterItemID = new TextBoxColumn("FilterItemID", "过滤项ID");
            filterItemID.ReadOnly = true;
            filterItemID.Visible = false;
            filterItemID.Width = Unit.Pixel(130);
            grid.Columns.Add(filterItemID);
            TextBoxColumn fieldName = new TextBoxColumn("FieldName", "对应的栏目字段");
            fieldName.ReadOnly = true;
            fieldName.Width = Unit.Pixel(150);
            fieldName.Visible = false;
            grid.Columns.Add(fieldName);
            //DisplayName
            TextBoxColumn displayName = new TextBoxColumn("DisplayName", "显示名称");
            displayName.ReadOnly = true;
            displayName.Width = Unit.Pixel(130);
            grid.Columns.Add(displayName);

            // The editable checkbox column that controls whether each item is shown.
            CheckBoxColumn display = new CheckBoxColumn("Display", "是否显示");
            display.ReadOnly = false;
            display.Width = Unit.Pixel(60);
            grid.Columns.Add(display);

            CheckBoxColumn mustDisplay = new CheckBoxColumn("MustDisplay", "是否必显示");
            mustDisplay.ReadOnly = false;
            mustDisplay.Visible = false;
            mustDisplay.Width = Unit.Pixel(60);
            grid.Columns.Add(mustDisplay);

            //ShowIndex
            TextBoxColumn showIndex = new TextBoxColumn("ShowIndex", "显示顺序");
            showIndex.ReadOnly = false;
            showIndex.Visible = false;
            showIndex.HorizontalAlign = HorizontalAlign.Center;
            showIndex.Width = Unit.Pixel(80);
            grid.Columns.Add(showIndex);

            //栏目ID
            TextBoxColumn columnID = new TextBoxColumn("ColumnID", "栏目ID");
            columnID.ReadOnly = false;
            columnID.Visible = false;
            columnID.Width = Unit.Pixel(130);
            grid.Columns.Add(columnID);
            //栏目名称
            TextBoxColumn columnName = new TextBoxColumn("ColumnName", "栏目名称");
            columnName.ReadOnly = false;
            columnName.Visible = false;
            columnName.Width = Unit.Pixel(130);
            grid.Columns.Add(columnName);



            //栏目宽度
            TextBoxColumn columnWidth = new TextBoxColumn("Width", ResourceHelper.GetResourceValue("Report", "Report2060"));//宽度
            columnWidth.ReadOnly = false;
            columnWidth.Visible = true;
            columnWidth.Width = Unit.Pixel(130);
            columnWidth.DataType = typeof(int).ToString();
            columnWidth.MLength = 4;

            grid.Columns.Add(columnWidth);



            //更改事件
            grid.OnValueChange = ClientID + "_GridOnValueChangeHandler";
            grid.RowHeaderVisible = true;

            grid.ShowPopToolBar = false;
            // The grid's after-load callback follows the same ClientID naming pattern.
            grid.AfterLoadGrid = ClientID + "_GridOnInitHandler";


            return grid;
        }



        #endregion

    }
}
