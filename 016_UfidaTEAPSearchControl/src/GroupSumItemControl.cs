/*
 * Edits how a report search groups and subtotals its fields, as rows of an editable grid with a
 * report-option sub-control beneath it. CreateChildControls builds the grid columns, the up/down
 * buttons and the option control. The item collection is either assigned by the host or, on
 * postback, read back from the grid's rows. In OnPreRender the column visibility follows the show
 * flags, each row's cells are enabled or locked by rules keyed on ReportType "0" to "4", and the
 * items are then bound on the server or serialized into a client script variable. The flags
 * survive postbacks through positional control state, and Render and AddAttributesToRender hand
 * every setting to a client-side object.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Security.Permissions;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.QueryExt.Interface;
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using AjaxPro;
using Ufida.T.EAP.Aop;
using System.Linq;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// Tab page holding the group/subtotal grid. The hosting permission attributes require minimal
    /// ASP.NET hosting permission from direct callers and from subclasses.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class GroupSumItemControl : TabPage
    {
        /// <summary>
        /// Report type code as a string, "0" to "4". The ReportType setter also switches the show
        /// flags. It is kept in control state slot 10 and rendered as the ReportType attribute.
        /// </summary>
        private string reportType = string.Empty;
        private string searchPlanId = string.Empty;
        /// <summary>
        /// Name of a client-side function, passed unchanged in the OnConfigGrid attribute.
        /// </summary>
        private string _OnConfigGrid = string.Empty;
        /// <summary>
        /// Defaults to true; the ReportType setter sets it true again for "0", "1" and "2". Kept in
        /// control state slot 6.
        /// </summary>
        private bool _IsShowSum =true;//汇总列是否显示
        /// <summary>
        /// When true, OnPreRender writes the items into the giData script variable for the client
        /// to bind; when false, the grid is bound on the server. It is not kept in control state,
        /// so it is back to its initializer on every request unless set again.
        /// </summary>
        private bool _isClientBindData = true;
        /// <summary>
        /// Rendered as the maxHorizontalCount attribute; defaults to 2 and is not kept in control
        /// state.
        /// </summary>
        private int _maxHorizontalCount = 2;
        private bool _isMutexWithFilter = true;
        /// <summary>
        /// Built by CreateChildControlsHierarchy, so it is null until EnsureChildControls has run.
        /// Every member that touches it depends on that call.
        /// </summary>
        private TongGrid tongGrid;
        /// <summary>
        /// Filled on first use by the SearchService property.
        /// </summary>
        private ISearchService _searchService;
        /// <summary>
        /// The item list for this request. It is set by the GroupSumItemCollection setter, or
        /// filled from the grid's rows the first time it is read on a postback.
        /// </summary>
        private GroupItemInfoCollection _GroupSumItemCollection;
        /// <summary>
        /// True once _GroupSumItemCollection is current for this request. A new control instance
        /// starts each request with false, so the first read on a postback goes back to the grid.
        /// </summary>
        private bool getDtoFlag;
        /// <summary>
        /// Column name mapped to the row indexes added by AddVisibleCell while rows are configured
        /// in OnPreRender. AddAttributesToRender runs later and sends it through GetVisibleCells as
        /// the visibleCells attribute.
        /// </summary>
        private Dictionary<string, List<int>> visibleCells = new Dictionary<string, List<int>>();

        #region  SearchService
        /// <summary>
        /// Resolves ISearchService from ServiceFactory on first access and returns the same
        /// instance afterwards.
        /// </summary>
        private ISearchService SearchService
        {
            get
            {
                if (_searchService == null)
                {
                    _searchService = ServiceFactory.getService<ISearchService>();
                }
                return _searchService;
            }
        }
        #endregion
        /// <summary>
        /// Kept in control state slot 12 and rendered as the PlanID attribute.
        /// </summary>
        public string SearchPlanId
        {
            get{ return searchPlanId; }
            set { searchPlanId = value; }
        }

        /// <summary>
        /// Not kept in control state; it must be set again on every request if it is needed.
        /// </summary>
        public string OnConfigGrid
        {
            get { return _OnConfigGrid;  }
            set { _OnConfigGrid = value; }
        }

        /// <summary>
        /// The getter calls EnsureChildControls because the postback path reads tongGrid. The
        /// setter stores the list and sets getDtoFlag, so later reads in the same request return
        /// this list rather than the grid contents. It then recomputes the multi-level, date-style
        /// and horizontal column flags. CheckHasMutiGroupLevel reads ReportType, so ReportType
        /// should be assigned first. The value must not be null, because the checks enumerate it.
        /// </summary>
        public GroupItemInfoCollection GroupSumItemCollection
        {
            get
            {
                this.EnsureChildControls();

                return this.GetGroupSumItemList();
            }
            set
            {
                this.EnsureChildControls();
                _GroupSumItemCollection = value;
                this.getDtoFlag=true;
                this.CheckHasMutiGroupLevel(value);
                CheckHasGroupStyleColumns(value);
    
                CheckHorizontalGroup();
            }
        }

        /// <summary>
        /// On a first request this returns whatever the setter stored, or null. On a postback with
        /// the control visible and the grid not yet read, it collects the grid's DTOs, sorts them
        /// by GroupOrderNum and drops rows whose status is Deleted. For example, rows with
        /// GroupOrderNum 2, 0 and 1, where the row with 1 was deleted, give [0, 2]. The result is
        /// cached and returned; an invisible control just returns the cached field.
        /// </summary>
        private GroupItemInfoCollection GetGroupSumItemList()
        {
            if (this.Page.IsPostBack)
            {
                if (this.Visible && !getDtoFlag)
                {
                    GroupItemInfoCollection resultlist = new GroupItemInfoCollection();
                    List<GroupItemInfo> tempList = new List<GroupItemInfo>();
                    // GetDtoList fills tempList from the grid rows. Its second argument is passed
                    // as null here.
                    tongGrid.GetDtoList(tempList, null);
                    // OrderBy is a stable sort, so rows with the same GroupOrderNum keep their
                    // grid order.
                    tempList = tempList.OrderBy(t => t.GroupOrderNum).ToList();
                    for (int gi = 0; gi < tempList.Count; gi++)
                    {
                        GroupItemInfo item = tempList[gi];
                        // The grid allows deletion (AllowDelete), so deleted rows still come back
                        // with a Deleted status and must be filtered out here.
                        if (item.Status != Ufida.T.EAP.Domains.DTOStatus.Deleted)
                        {
                            resultlist.Add(item);
                        }
                    }
                    _GroupSumItemCollection =  resultlist;
                    // Later reads in this request, such as the per-row scans in
                    // GetHasSelectedForIsSum, get this same list. The edits ConfigRow makes to its
                    // items are therefore the ones serialized in OnPreRender.
                    this.getDtoFlag = true;
                    return resultlist;
                }
                return _GroupSumItemCollection;
            }
            return _GroupSumItemCollection;
        }

        /// <summary>
        /// Turns IsShowDateFieldGrpStyle on if any non-system date item has a style other than
        /// Null, and stops at the first such item. It never turns the flag off, so a true value
        /// loaded from control state stays true.
        /// </summary>
        public void CheckHasGroupStyleColumns(GroupItemInfoCollection grpList)
        {
            foreach (GroupItemInfo item in grpList)
            {
                if (!item.IsSystem && item.GrpFieldType == GroupedFieldType.Date && item.DateFieldGrpStyle != DateFieldGroupStyle.Null)
                {
                    this.IsShowDateFieldGrpStyle = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The setter changes the flags: "0" hides the group column and shows subtotals; "1" and
        /// "2" show both; "3" only turns the row-group column on; "4" and any other value change
        /// nothing. No flag is reset except IsShowGroup for "0". LoadControlState writes the field
        /// directly, so this switch does not run on postback restore.
        /// </summary>
        public string ReportType
        {
            get { return reportType; }
            set
            {
                reportType = value;
                switch (reportType)
                {
                    case "0":
                        _IsShowGroup = false;
                        _IsShowSum = true;
                        break;
                    case "1":
                        _IsShowGroup = true;
                        _IsShowSum = true;
                        break;
                    case "2":
                        _IsShowGroup = true;
                        _IsShowSum = true;
                        break;
                    case "3":
                        _IsShowRowGroup = true;
                        break;
                    case "4":
                        break;
                }
            }
        }

        /// <summary>
        /// 是否必须有分组小计项
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("是否必须有分组")]
        public bool MustHasGroup
        {
            get { return mustHasGroup; }
            set { mustHasGroup = value; }
        }

        /// <summary>
        /// 是否必须有小计项(默认不校验)
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("校验必有一个分组小计")]
        public bool CheckSumCount
        {
            get { return checkSumCount; }
            set { checkSumCount = value; }
        }

        /// <summary>
        /// 是否必须有分组项(默认不校验)
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("校验必有一个分组汇总")]
        public bool CheckGroupCount
        {
            get { return checkGroupCount; }
            set { checkGroupCount = value; }
        }

        /// <summary>
        /// mustHasGroup and checkSumCount are kept in control state slots 8 and 9. checkGroupCount
        /// is not, so it reverts to false on each request unless set again.
        /// </summary>
        private bool mustHasGroup = false;
        private bool checkSumCount = false;
        private bool checkGroupCount = false;

        /// <summary>
        /// Kept in control state slot 2; the ReportType setter changes it for "0", "1" and "2".
        /// </summary>
        private bool _IsShowGroup = false;//分组列是否显示
        [Category("自定义信息区"), Browsable(true), Description("是否显示分组列")]
        public bool IsShowGroup
        {
            get { return _IsShowGroup; }
            set { _IsShowGroup = value; }
        }

        [Category("自定义信息区"), Browsable(true), Description("是否显示小计列")]
        public bool IsShowSum
        {
            get { return _IsShowSum; }
            set { _IsShowSum = value; }
        }

        /// <summary>
        /// Kept in control state slot 5; ReportType "3" turns it on.
        /// </summary>
        private bool _IsShowRowGroup = false;
        [Category("自定义信息区"), Browsable(true), Description("是否显示行组列")]
        public bool IsShowRowGroup
        {
            get { return _IsShowRowGroup; }
            set { _IsShowRowGroup = value; }
        }

        /// <summary>
        /// Kept in control state slot 1; it controls whether the ColumnGroup grid column is
        /// visible.
        /// </summary>
        private bool _IsShowColumnGroup = false;
        /// <summary>
        /// 配置矩阵时应显示列组列
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("是否显示列组")]
        public bool IsShowColumnGroup
        {
            get { return _IsShowColumnGroup; }
            set { _IsShowColumnGroup = value; }
        }

        /// <summary>
        /// Kept in control state slot 3. CheckHorizontalGroup recomputes it whenever a new
        /// collection is assigned.
        /// </summary>
        private bool _IsShowHorizontalLayoutColumn = false;
        /// <summary>
        /// 横向排列列是否显示
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("是否隐藏横向排列列")]
        public bool IsShowHorizontalLayoutColumn
        {
            get { return _IsShowHorizontalLayoutColumn; }
            set { _IsShowHorizontalLayoutColumn = value; }
        }

        /// <summary>
        /// Kept in control state slot 4. CheckHasMutiGroupLevel sets it; while it is false,
        /// ConfigRow_MultiGroupLevel does nothing.
        /// </summary>
        private bool _IsShowMultiGroupLevelColumn = false;
        /// <summary>
        /// 级次列是否显示
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("是否显示级次列")]
        public bool IsShowMultiGroupLevelColumn
        {
            get { return _IsShowMultiGroupLevelColumn; }
            set { _IsShowMultiGroupLevelColumn = value; }
        }

        /// <summary>
        /// Kept in control state slot 7 and rendered as the mustNotCheckHasGroup attribute.
        /// </summary>
        private bool _MustNotCheckHasGroup = false;
        /// <summary>
        /// 如果设置了MustNotCheckHasGroup=true，那么分组小计不用必选一个分组项
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("如果设置MustNotCheckHasGroup属性为true，则不校验“必有分组”限制")]
        public bool MustNotCheckHasGroup
        {
            get { return _MustNotCheckHasGroup; }
            set { _MustNotCheckHasGroup = value; }
        }

        /// <summary>
        /// Kept in control state slot 11. CheckHasGroupStyleColumns can turn it on, and OnPreRender
        /// applies it to the DateFieldGrpStyleText column.
        /// </summary>
        private bool _IsShowDateFieldGrpStyle = false;
        /// <summary>
        /// 是否显示日期字段
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("如果设置IsShowDateFieldGrpStyle属性为true，则显示“日期统计方式”列")]
        public bool IsShowDateFieldGrpStyle
        {
            get { return _IsShowDateFieldGrpStyle; }
            set { _IsShowDateFieldGrpStyle = value; }
        }

        public bool ClientBindData
        {
            get { return _isClientBindData; }
            set { _isClientBindData = value; }
        }
        
        /// <summary>
        /// Only sent to the client as an attribute; the server does not enforce the limit.
        /// </summary>
        [Category("自定义信息区"), Browsable(true), Description("设置最多允许勾选几个横排项")]
        public int MaxHorizontalCount
        {
            get { return _maxHorizontalCount; }
            set { _maxHorizontalCount = value; }
        }

        [Category("自定义信息区"), Browsable(true), Description("设置二次过滤项是否和分组小计互斥。默认互斥")]
        public bool IsMutexWithFilter
        {
            get { return _isMutexWithFilter; }
            set { _isMutexWithFilter = value; }
        }
        
        /// <summary>
        /// The base output is written first, so the element with this ClientID exists before the
        /// script that follows it. clsGroupSumItem must already be defined on the page when this
        /// inline script runs.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            writer.Write("<script>clsGroupSumItem.call(document.getElementById('" + ClientID + "'));</script>");
        }

        /// <summary>
        /// 获取日期分组方式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private DateFieldGroupStyle GetDateFieldGroupStyle(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DateFieldGroupStyle.Day;
            }

            if (value.Equals("year", StringComparison.CurrentCultureIgnoreCase) || value.Equals("年", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Year;
            }
            else if (value.Equals("quarter", StringComparison.CurrentCultureIgnoreCase) || value.Equals("季", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Quarter;
            }
            else if (value.Equals("month", StringComparison.CurrentCultureIgnoreCase) || value.Equals("月", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Month;
            }
            else if (value.Equals("week", StringComparison.CurrentCultureIgnoreCase) || value.Equals("周", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Week;
            }
            else if (value.Equals("day", StringComparison.CurrentCultureIgnoreCase) || value.Equals("天", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Day;
            }
            else if (value.Equals("null", StringComparison.CurrentCultureIgnoreCase) || value.Equals("无", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Null;
            }

                return DateFieldGroupStyle.Day;
        }

        /// <summary>
        /// Saves a positional list of 13 entries: the base state at index 0, then the flags,
        /// reportType and searchPlanId. LoadControlState reads the same indexes, so any new entry
        /// must be appended in the same place in both methods.
        /// </summary>
        protected override object SaveControlState()
        {
            object state = base.SaveControlState();

            ArrayList list = new ArrayList();
            list.Add(state);
            list.Add(_IsShowColumnGroup);
            list.Add(_IsShowGroup);
            list.Add(_IsShowHorizontalLayoutColumn);
            list.Add(_IsShowMultiGroupLevelColumn);
            list.Add(_IsShowRowGroup);
            list.Add(_IsShowSum);
            list.Add(_MustNotCheckHasGroup);
            list.Add(mustHasGroup);
            list.Add(checkSumCount);
            list.Add(reportType);
            list.Add(_IsShowDateFieldGrpStyle);
            list.Add(searchPlanId);

            return list;
        }

        /// <summary>
        /// A null or empty list returns without calling base.LoadControlState. Otherwise each slot
        /// is cast back to its type, and a list shorter than 13 entries or holding the wrong types
        /// throws.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            ArrayList list = savedState as ArrayList;
            if (list == null || list.Count <= 0)
            {
                return;
            }
            base.LoadControlState(list[0]);
            _IsShowColumnGroup = (bool)list[1];
            _IsShowGroup = (bool)list[2];
            _IsShowHorizontalLayoutColumn = (bool)list[3];
            _IsShowMultiGroupLevelColumn = (bool)list[4];
            _IsShowRowGroup = (bool)list[5];
            _IsShowSum = (bool)list[6];
            _MustNotCheckHasGroup = (bool)list[7];
            mustHasGroup = (bool)list[8];
            checkSumCount = (bool)list[9];
            reportType = (string)list[10];
            _IsShowDateFieldGrpStyle = (bool)list[11];
            searchPlanId = (string)list[12];
        }

        /// <summary>
        /// RegisterRequiresControlState is what makes ASP.NET call SaveControlState and
        /// LoadControlState for this control. The children are created here, before state loading
        /// and postback processing, so tongGrid exists when its posted data is read.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Page.RegisterRequiresControlState(this);
            this.EnsureChildControls();

            base.OnInit(e);
        }

        /// <summary>
        /// All child creation is done by CreateChildControlsHierarchy.
        /// </summary>
        protected override void CreateChildControls()
        {
            CreateChildControlsHierarchy();
        }

        #region 前端设计需要的皮肤类型控制(写死)

        /// <summary>
        /// Outside design mode it returns the Session "Skin" value when that value is a string.
        /// Otherwise, including in design mode and for a missing or non-string value, it returns
        /// the fixed default skin name.
        /// </summary>
        public string Skin
        {
            get
            {
                if (!base.DesignMode)
                {
                    string skin = TPContext.Current.Session["Skin"] as string;
                    if (skin != null)
                    {
                        return skin;
                    }
                    return "Ufida";
                }
                return "Ufida";
            }
        }

        #endregion
        
        /// <summary>
        /// 判断是否启用分级汇总显示选项
        /// </summary>
        private void CheckHasMutiGroupLevel(IList<GroupItemInfo> list)
        {
            if (string.IsNullOrEmpty(ReportType) || ReportType == "0")
            {//统计方式是明细表或者账簿
                _IsShowMultiGroupLevelColumn = false;
            }
            bool hasMultiLevelGroup = false;//默认false

            foreach (GroupItemInfo item in list)
            {
                if (item.IsMutiLevelGroup)
                {
                    hasMultiLevelGroup = true;
                    break;
                }
            }
            if (hasMultiLevelGroup)
            {
                _IsShowMultiGroupLevelColumn = true;
            }
        }

        /// <summary>
        /// 决定横向单选项选项是否显示，如果存在横向项，则显示
        /// </summary>
        private void  CheckHorizontalGroup()
        {
            IsShowHorizontalLayoutColumn = (string.IsNullOrEmpty(HorizontalGroupNameList) == false);
        }

        /// <summary>
        /// Each attribute is read by the client script started in Render. tongGrid and
        /// ReportOptionControl must already exist. Booleans render as "True" or "False",
        /// maxGroupCount is always "10", and visibleCells holds the rows collected during
        /// OnPreRender.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            writer.AddAttribute("ReportType", reportType);
            writer.AddAttribute("PlanID", SearchPlanId);
            writer.AddAttribute("mustNotCheckHasGroup", MustNotCheckHasGroup.ToString());
            writer.AddAttribute("checkSumCount", CheckSumCount.ToString());
            writer.AddAttribute("checkGroupCount", CheckGroupCount.ToString());
            writer.AddAttribute("mustHasGroup", MustHasGroup.ToString());
            writer.AddAttribute("gridClientId", tongGrid.ClientID);
            writer.AddAttribute("maxHorizontalCount", MaxHorizontalCount.ToString());
            writer.AddAttribute("isMutexWithFilter", IsMutexWithFilter.ToString());
            writer.AddAttribute("maxGroupCount", "10");
            writer.AddAttribute("visibleCells", GetVisibleCells());
            writer.AddAttribute("OnConfigGrid", OnConfigGrid);
            writer.AddAttribute("ClientBindData", ClientBindData.ToString());
            writer.AddAttribute("ReportOptionControlId", ReportOptionControl.ClientID);
            writer.AddAttribute("IsShowHorizontalLayoutColumn", this.IsShowHorizontalLayoutColumn.ToString());
         }

        private HtmlGenericControl btnUp;
        private HtmlGenericControl btnDown;
        private DefaultTemplate _defaultTemplate;
        private ReportOptionControl optionCtrl;
        /// <summary>
        /// Calls EnsureChildControls first, so callers never receive a null control before the
        /// children are built.
        /// </summary>
        public ReportOptionControl ReportOptionControl
        {
            get
            {
                this.EnsureChildControls();
                return optionCtrl;
            }
        }

        /// <summary>
        /// Builds a one-row table: the left 444px cell holds the grid, and the right cell holds the
        /// up and down image inputs with an 8px spacer between them. The ReportOptionControl is
        /// then added after the table with ID "rpo". That fixed ID appears in its client ID, which
        /// is rendered as ReportOptionControlId.
        /// </summary>
        private void CreateChildControlsHierarchy()
        {
            tongGrid = CreateGrid();
            // The grid keeps no view state. Its rows are set again every request in OnPreRender,
            // on the server or through giData.
            tongGrid.EnableViewState = false;
            tongGrid.Style.Add(HtmlTextWriterStyle.Overflow, "auto");
            tongGrid.Style.Add(HtmlTextWriterStyle.Height, "100%");

            Table tableBody = new Table();
            tableBody.Style.Add(HtmlTextWriterStyle.Height, "85%");
            tableBody.Style.Add(HtmlTextWriterStyle.Width, "100%");

            TableRow tr = new TableRow();

            TableCell td = new TableCell();
            td.Attributes["align"] = "left";
            td.Attributes["valign"] = "top";
            td.Style.Add(HtmlTextWriterStyle.Height, "100%");
            td.Style.Add(HtmlTextWriterStyle.Width, "444px");
            td.Style.Add(HtmlTextWriterStyle.Overflow, "hidden");
            tongGrid.Style.Add(HtmlTextWriterStyle.Width, "inherit");
            td.Controls.Add(tongGrid);
            tr.Cells.Add(td);

            td = new TableCell();
            td.Attributes["align"] = "left";
            td.Style.Add(HtmlTextWriterStyle.Width, "100px");
            td.Style.Add(HtmlTextWriterStyle.PaddingLeft, "10px");

            HtmlGenericControl imgUp = new HtmlGenericControl("input");
            imgUp.Attributes["type"] = "image";
            imgUp.Attributes["name"] = "btnUp";
            imgUp.Attributes["title"] = "上移";
            imgUp.Attributes["onmouseover"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-hover.png") + "'";
            imgUp.Attributes["onmouseout"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-normal.png") + "'";
            imgUp.Attributes["onmousedown"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-hover.png") + "'";

            imgUp.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            imgUp.Attributes["src"] = ResolveUrl("~/UFControls/Ufida/images/RefControlImages/up-normal.png");
            // Clicking calls the page function named ClientID plus "_GridMoveClickHandler" with
            // 'up'. Returning false stops the image input's default form submission.
            imgUp.Attributes["onclick"] = "window['" + this.ClientID + "_GridMoveClickHandler']('up');return false;";

            td.Controls.Add(imgUp);
            // Empty 8px block that only spaces the two buttons apart.
            HtmlGenericControl divSpace = new HtmlGenericControl("div");
            divSpace.Attributes["type"] = "image";
            divSpace.Attributes["name"] = "btnTop";
            divSpace.Style.Add(HtmlTextWriterStyle.Height, "8px");
            divSpace.Style.Add(HtmlTextWriterStyle.Overflow, "auto");
            td.Controls.Add(divSpace);

            HtmlGenericControl imgDown = new HtmlGenericControl("input");
            imgDown.Attributes["type"] = "image";
            imgDown.Attributes["name"] = "btnDown";
            imgDown.Attributes["title"] = "下移";
            imgDown.Attributes["onmouseover"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-hover.png") + "'";
            imgDown.Attributes["onmouseout"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-normal.png") + "'";
            imgDown.Attributes["onmousedown"] = "this.src='" + ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-hover.png") + "'";

            imgDown.Style.Add(HtmlTextWriterStyle.BorderWidth, "0px");
            imgDown.Attributes["src"] = ResolveUrl("~/UFControls/Ufida/images/RefControlImages/down-normal.png");
            // Same handler as the up button, called with 'down'; returning false again stops the
            // submit.
            imgDown.Attributes["onclick"] = "window['" + this.ClientID + "_GridMoveClickHandler']('down');return false;";
            td.Controls.Add(imgDown);

            tr.Cells.Add(td);
            tableBody.Rows.Add(tr);

            this.Controls.Add(tableBody);

            #region 二次过滤
            optionCtrl = new ReportOptionControl();
            this.optionCtrl.ID = "rpo";
            this.Controls.Add(optionCtrl);
            #endregion
        }

        /// <summary>
        /// Loads the columns from CreateTableInfo and sets the grid options. The client event
        /// handlers are named ClientID plus a suffix, so several instances on one page do not
        /// clash; those functions must exist on the client. The loop then sets up the combo
        /// columns. The two level columns do not load data themselves and get their items from the
        /// _BindGroupLevel callback when clicked. The date-style column gets a fixed list of eight
        /// periods.
        /// </summary>
        private TongGrid CreateGrid()
        {
            TongGrid grid = new TongGrid();
            grid.ID = "tongGrid";

            grid.Columns.Clear();
            grid.LoadTableInfo(CreateTableInfo());

            grid.Height = new Unit(100, UnitType.Percentage);
            grid.Width = new Unit(100, UnitType.Percentage);
            grid.ActiveCellColor = Color.LightSteelBlue;
            // -1 means no row starts selected.
            grid.CurrentRowIndex = -1;
            grid.FillMargins = false;
            grid.FrozenAlternatingCellStyleName = "frozenCellStyle";
            grid.FrozenAlternatingRowStyleName = "frozenRowStyle";
            grid.FrozenCellStyleName = "frozenCellStyle";
            grid.FrozenRowStyleName = "FrozenRowStyleName";
            grid.StatusBarVisible = false;
            grid.ReadOnly = false;
            grid.BorderStyle = BorderStyle.NotSet;
            grid.AutoKeepDtoState = true;
            grid.BackColor = Color.White;
            // With no empty rows and AllowAdd false, the grid only ever shows the item
            // collection's rows. AllowDelete lets rows be removed, and GetGroupSumItemList later
            // drops them by their Deleted status.
            grid.EmptyRowCount = 0;
            grid.ShowPopToolBar = false;
            grid.AllowDelete = true;

            grid.IsRenderDefaultRow = false;
            grid.StatusBarVisible = false;
            grid.OnRowClicked = this.ClientID + "_GridOnRowClickedHandler";
            grid.AllowAdd = false;
            grid.OnValueChange = this.ClientID + "_GridOnValueChangeHandler";
            grid.OnEnterRow = this.ClientID + "_GridOnEnterRowHandler";
            grid.RowHeaderVisible = true;
            grid.TotalRowVisible = false;

            foreach (TongColumn column in grid.TongColumns)
            {
                // Both level columns get the same setup: a drop-down only, with no free typing.
                if (column.FieldName.Equals("BeginGroupLevel") || column.FieldName.Equals("EndGroupLevel"))
                {
                    RefComboColumn comboColumn = column as RefComboColumn;
                    if (comboColumn != null)
                    {
                        comboColumn.AutoLoadData = false;
                        comboColumn.AllowInput = false;
                        comboColumn.DropDownPanelID = "DropDownComboList";
                        comboColumn.DropDownStyle = EnumDropDownStyle.DropDownList;
                        comboColumn.OnRefCboClick = this.ClientID + "_BindGroupLevel";
                    }
                }
                // The text column shows each item's Name. IDColumn stores the selected item's Id
                // in the hidden DateFieldGrpStyle column, which is the value carried back in the
                // DTO.
                if (column.FieldName.Equals("DateFieldGrpStyleText"))
                {
                    RefComboColumn comboColumn = column as RefComboColumn;
                    comboColumn.AllowInput = false;
                    if (comboColumn != null)
                    {
                        comboColumn.IDColumn = "DateFieldGrpStyle";
                        comboColumn.DropDownPanelID = "DropDownComboList";
                        comboColumn.DropDownStyle = EnumDropDownStyle.DropDownList;
                        comboColumn.EnumName = "DateFieldGrpStyle1";
                        comboColumn.RefShowField = "Name";
                        // Entries are Year, Quarter, Month, Week, Day and three hour periods. Id
                        // and Code are the same word and Name is the displayed label.
                        IList<Ufida.T.EAP.Domains.EnumItem> enumItemList = new List<Ufida.T.EAP.Domains.EnumItem>();
                        Ufida.T.EAP.Domains.EnumItem enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        #region
                        enumItem.Id = "Year";
                        enumItem.Code = "Year";
                        enumItem.Name = "年";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "Quarter";
                        enumItem.Code = "Quarter";
                        enumItem.Name = "季";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "Month";
                        enumItem.Code = "Month";
                        enumItem.Name = "月";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "Week";
                        enumItem.Code = "Week";
                        enumItem.Name = "周";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "Day";
                        enumItem.Code = "Day";
                        enumItem.Name = "天";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "OneHours";
                        enumItem.Code = "OneHours";
                        enumItem.Name = "1小时";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "TwoHours";
                        enumItem.Code = "TwoHours";
                        enumItem.Name = "2小时";
                        enumItemList.Add(enumItem);
                        enumItem = new Ufida.T.EAP.Domains.EnumItem();
                        enumItem.Id = "ThreeHours";
                        enumItem.Code = "ThreeHours";
                        enumItem.Name = "3小时";
                        enumItemList.Add(enumItem);
                        comboColumn.EnumItems = enumItemList;
                        comboColumn.AutoLoadData = false;
                        #endregion
                    }
                }
            }

            return grid;
        }

        /// <summary>
        /// 创建列信息
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="title"></param>
        /// <param name="fieldType"></param>
        /// <param name="ctrlType"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        private Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo CreateTableColumnInfo(string fieldName, string title, string fieldType, string ctrlType, bool visible)
        {
            // Name is copied from FieldName, so each column is found by the same string under
            // either property.
            Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo sc = new Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo
            {
                FieldName = fieldName,
                Title = title,
                FieldType = fieldType,
                ColumnType = ctrlType,
                Visible = visible
            };
            sc.Name = sc.FieldName; 

            return sc;
        }

        /// <summary>
        /// 创建列信息列表
        /// </summary>
        /// <returns></returns>
        private Ufida.T.EAP.SystemObject.TongGrid.TableInfo CreateTableInfo()
        {
            // Visible columns come first, then hidden ones that carry the rest of each item's
            // fields to the client and back. This lets GetDtoList rebuild complete items on
            // postback. Every column ID is the table ID, an underscore and the field name.
            // OnPreRender later switches the optional visible columns on or off.
            Ufida.T.EAP.SystemObject.TongGrid.TableInfo tableInfo = new Ufida.T.EAP.SystemObject.TongGrid.TableInfo
            {
                ID = "ReportSearchGroupItemTable",
                Name = "ReportSearchGroupItemTable",
                ShowAssistToolBar = false,
                StatusBarVisible = false,
                IsRenderDefaultRow = false,
                EmptyRowCount = 0,
                AllowDelete = true
            };

            #region 创建列信息
            // Group titles come from the "Report" resources through GetRS; the column is read-only
            // because titles are fixed by the items.
            Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo t = CreateTableColumnInfo("GroupTitle", GetRS("Report3018"), "String", "TextBox", true);
            t.ReadOnly = true;
            t.ID = "ReportSearchGroupItemTable_GroupTitle";
            t.Width = 90;
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsGroup", GetRS("Report3019"), "Bool", "CheckBox", true);
            t.ID = "ReportSearchGroupItemTable_IsGroup";
            t.Width = 60;
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsSum", GetRS("Report3020"), "Bool", "CheckBox", true);
            t.Width = 60;
            t.ID = "ReportSearchGroupItemTable_IsSum";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsHorizontalLayout", "横向排列", "Bool", "CheckBox", true);
            t.Width = 60;
            t.ID = "ReportSearchGroupItemTable_IsHorizontalLayout";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("DateFieldGrpStyleText", "分组周期", "String", "RefComboBox", true);
            t.ID = "ReportSearchGroupItemTable_DateFieldGrpStyleText";
            t.Width = 60;
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("RowGroup", "行组", "String", "CheckBox", true);
            t.ID = "ReportSearchGroupItemTable_RowGroup";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("ColumnGroup", "列组", "String", "CheckBox", true);
            t.ID = "ReportSearchGroupItemTable_ColumnGroup";
            tableInfo.Columns.Add(t);

            // Zero precision with a minimum of "0" limits the level to whole, non-negative
            // numbers; sorting is turned off.
            t = CreateTableColumnInfo("BeginGroupLevel", "分组开始级次", "Int", "RefComboBox", true);
            t.Width = 80;
            t.Precision = 0;
            t.MinValue = "0";
            t.AllowSorting = false;
            t.ID = "ReportSearchGroupItemTable_BeginGroupLevel";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("EndGroupLevel", "分组结束级次", "Int", "RefComboBox", true);
            t.Width = 80;
            t.Precision = 0;
            t.MinValue = "0";
            t.AllowSorting = false;
            t.ID = "ReportSearchGroupItemTable_EndGroupLevel";
            tableInfo.Columns.Add(t);

            // 以下为不可见属性//////////////////////////////////////////////////////////////////////////
            t = CreateTableColumnInfo("PlanID", "PlanID", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_PlanID";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("MaxGroupLevel", "MaxGroupLevel", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_MaxGroupLevel";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("ParentDataField", "ParentDataField", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_ParentDataField";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("MutiGroupLevelOper", "MutiGroupLevelOper", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_MutiGroupLevelOper";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("ItemID", "ItemID", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_ItemID";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("FieldName", "FieldName", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_FieldName";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("ColumnName", "ColumnName", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_ColumnName";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsSystem", "IsSystem", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_IsSystem";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("LastLevelIndetifyField", "LastLevelIndetifyField", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_LastLevelIndetifyField";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("GrpFieldType", "GrpFieldType", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_GrpFieldType";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("DateFieldGrpStyle", "DateFieldGrpStyle", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_DateFieldGrpStyle";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("CanRowGroup", "CanRowGroup", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_CanRowGroup";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("CanColumnGroup", "CanColumnGroup", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_CanColumnGroup";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("GroupOrderNum", "GroupOrderNum", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_GroupOrderNum";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("MutiGroupLevel", "汇总级次", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_MutiGroupLevel";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsMutiLevelGroup", "是否可分级次", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_IsMutiLevelGroup";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsStaticGroup", "是否固有分组", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_IsStaticGroup";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("RefDTOProp", "RefDTOProp", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_RefDTOProp";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("DTOProp", "DTOProp", "String", "TextBox", false);
            t.ID = "ReportSearchGroupItemTable_DTOProp";
            tableInfo.Columns.Add(t);

            t = CreateTableColumnInfo("IsFixed", "IsFixed", "Bool", "CheckBox", false);
            t.ID = "ReportSearchGroupItemTable_IsFixed";
            tableInfo.Columns.Add(t);

            #endregion

            return tableInfo;
        }

        /// <summary>
        /// 初始化分组小计
        /// </summary>
        private void InitiGroupItem()
        {
            GroupItemInfoCollection gslList = GroupSumItemCollection;
            bool hasHorizontal = false; //判断是否有横向排列项
            if (gslList != null)
            {
                for (int gi = 0; gi < gslList.Count; gi++)
                {
                    ConfigRow(gi, gslList[gi]);
                    if (gslList[gi].IsHorizontalLayout)
                    {
                        hasHorizontal = true;
                    }
                }

                if (IsShowHorizontalLayoutColumn && hasHorizontal)
                {
                    /*当存在横向排列项时，只有横向排列项可以设置小计、和分组生成列，其它的则不可以设置，替换以前的pop4
                    设置方式如下：
                    1 创建矩阵统计 或者创建分析统计表时（横向排列列显示），列表中默认都不选中
                    2 直到用户设置了横向排列项后，此时（横向排列项的小计分组都是可选择的，其它的置灰）
                    3 用户设置的时候遵守校验规则
                    4 已经设置好横向排列项后，若用户取消了横向排列项的选择，则横向排列项的置灰、小计分组都不选的情况都会消失
                     */
                    for (int gi = 0; gi < gslList.Count; gi++)
                    {
                        //此处小计置灰，分组保持原来不变
                        setCellEnable(gi, "IsSum", false);
                    }
                }
            }
        }

        /// <summary>
        /// Passes through to the grid's TableInfo; the nullable flag is forwarded unchanged.
        /// </summary>
        private void setCellEnable(int rowIndex, string colName, bool? Enabled)
        {
            tongGrid.TableInfo.setCellEnable(rowIndex, colName, Enabled);
        }

        /// <summary>
        /// 配置单行
        /// </summary>
        /// <param name="rowIndex">行所在索引</param> 
        /// <param name="gi">数据对象</param>
        private void ConfigRow(int rowIndex, GroupItemInfo gi)
        {
            ConfigRow_DetailReport(rowIndex, gi);
            ConfigRow_GratherReport(rowIndex, gi);
            ConfigRow_AnalyseReport(rowIndex, gi);
            ConfigRow_AccountReport(rowIndex, gi);
            ConfigRow_Horizontal(rowIndex, gi);
            ConfigRow_DateFieldGroup(rowIndex, gi);
            ConfigRow_MultiGroupLevel(rowIndex, gi);
        }

        //DateFieldGrpStyleText
        private void ConfigRow_DateFieldGroup(int rowIndex, GroupItemInfo gi)
        {
            GroupedFieldType fieldType = gi.GrpFieldType;
            if (this.reportType == "0")
            { //现金日记账统计方式是按明细项的设置，此时不能设置日期统计方式
                gi.IsGroup = false;
            }
            bool isSumChecked = gi.IsSum;
            bool isGroupChecked = gi.IsGroup;
            if(fieldType == GroupedFieldType.Date)
            {
                if (isSumChecked || isGroupChecked) 
                {
                    gi.DateFieldGrpStyle = gi.DateFieldGrpStyle; 
                    this.setCellEnable(rowIndex, "DateFieldGrpStyleText", true);
                }
                else
                {
                    gi.DateFieldGrpStyleText = string.Empty;
                    this.setCellEnable(rowIndex, "DateFieldGrpStyleText", false);
                }
            }
            else
            {
                gi.DateFieldGrpStyleText = string.Empty;
                this.setCellEnable(rowIndex, "DateFieldGrpStyleText", false);
            }
        }

        /// <summary>
        /// Does nothing while the level columns are hidden. An item that cannot be split into
        /// levels has both level cells added to visibleCells and locked. A multi-level item gets
        /// enabled level cells only when it is grouped or subtotaled.
        /// </summary>
        private void ConfigRow_MultiGroupLevel(int rowIndex, GroupItemInfo gi)
        {
            if (!IsShowMultiGroupLevelColumn)
            {
                return;
            }
            if (!gi.IsMutiLevelGroup)
            {
                this.AddVisibleCell("BeginGroupLevel", rowIndex);
                this.AddVisibleCell("EndGroupLevel", rowIndex);
                this.setCellEnable(rowIndex, "BeginGroupLevel", false);
                this.setCellEnable(rowIndex, "EndGroupLevel", false);
            }
            else 
            {
                if (gi.IsGroup || gi.IsSum)
                {
                    this.setCellEnable(rowIndex, "BeginGroupLevel", true);
                    this.setCellEnable(rowIndex, "EndGroupLevel", true);
                }
                else
                {
                    this.setCellEnable(rowIndex, "BeginGroupLevel", false);
                    this.setCellEnable(rowIndex, "EndGroupLevel", false);
                }
            }
        }

        #region 统计方式控制列
        
        /// <summary>
        /// 分组汇总表
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="gi"></param>
        private void ConfigRow_GratherReport(int rowIndex, GroupItemInfo gi)
        {
            if (this.ReportType != "1")
            {
                return;
            }
            int displayStyle = (this.Owner as ReportSearchControl).GroupSumItemControl.ReportOptionControl.DisplayStyle;
            if (gi.IsStaticGroup == true)
            {
                gi.IsGroup = true;
                setCellEnable(rowIndex, "IsGroup", false);
            }
            else
            {
                setCellEnable(rowIndex, "IsGroup", true);
            }

            if (displayStyle == 0)
            { //分组汇总表--按列显示
                gi.IsSum = false;
                setCellEnable(rowIndex, "IsSum", false);
                return;
            }
            if (displayStyle == 1)
            { //分组汇总表--按行显示
                if (gi.IsGroup)
                {
                    setCellEnable(rowIndex, "IsSum", true); 
                }
                else
                {
                    gi.IsSum = false;
                    setCellEnable(rowIndex, "IsSum", false);
                }
                return;
            }
        }

        /// <summary>
        /// Scans the whole current collection on every call, so changes already made to earlier
        /// rows in this pass are seen.
        /// </summary>
        private bool GetHasSelectedForIsSum()
        {
            foreach (GroupItemInfo item in GroupSumItemCollection)
            {
                if (item.IsSum)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as GetHasSelectedForIsSum, but for IsGroup.
        /// </summary>
        private bool GetHasSelectedForIsGroup()
        {
            foreach (GroupItemInfo item in GroupSumItemCollection)
            {
                if (item.IsGroup)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 分析统计表
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="gi"></param>
        private void ConfigRow_AnalyseReport(int rowIndex, GroupItemInfo gi)
        {
            if (this.ReportType != "2")
            {
                return;
            }
            int displayStyle = (this.Owner as ReportSearchControl).GroupSumItemControl.ReportOptionControl.DisplayStyle;
            bool flag1 = gi.IsHorizontalLayout;
            bool flag2 = gi.IsHorizontalLayout;

            //新的二选一设置逻辑
            if (displayStyle == 0)
            {
                bool hasSum = GetHasSelectedForIsSum();
                bool hasGroup = GetHasSelectedForIsGroup();
                if (hasSum == false && hasGroup == false)
                {
                    this.setCellEnable(rowIndex, "IsSum", true);
                    this.setCellEnable(rowIndex, "IsGroup", true);
                }
                else if (hasSum == false && hasGroup == true)
                {
                    this.setCellEnable(rowIndex, "IsSum", false);
                    this.setCellEnable(rowIndex, "IsGroup", true);
                }
                else if (hasSum == true && hasGroup == false)
                {
                    this.setCellEnable(rowIndex, "IsSum", true);
                    this.setCellEnable(rowIndex, "IsGroup", false);
                }
                else if (hasSum == true && hasGroup == true)
                {
                    this.setCellEnable(rowIndex, "IsSum", false);
                    this.setCellEnable(rowIndex, "IsGroup", true);
                    gi.IsSum = false;
                }
            }
            else if (displayStyle == 1)
            { //分析统计表--分析确定
                setCellEnable(rowIndex, "IsSum", true); //维持设置
                setCellEnable(rowIndex, "IsGroup", true); //维持设置
            }

            if (flag1 && flag2) 
            { //横向排列项即是分组列又是小计列
                gi.IsGroup = true; 
            }
        }

        /// <summary>
        /// 科目余额表
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="gi"></param>
        private void ConfigRow_AccountReport(int rowIndex, GroupItemInfo gi)
        {
            if (this.ReportType != "4")
            {//科目余额表
                return;
            }
            if (gi.IsStaticGroup == true)
            {
                setCellEnable(rowIndex, "IsGroup", false);
                setCellEnable(rowIndex, "IsSum", false);
            }
            else
            {
                setCellEnable(rowIndex, "IsGroup", true);
                setCellEnable(rowIndex, "IsSum", true);
            }
        }

        /// <summary>
        /// 明细统计表
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="gi"></param>
        private void ConfigRow_DetailReport(int rowIndex, GroupItemInfo gi)
        {
            if (this.ReportType != "0")
            {
                return;
            }

            if (gi.IsStaticGroup == true)
            {
                setCellEnable(rowIndex, "IsSum", false);
            }
            else
            {
                setCellEnable(rowIndex, "IsSum", true);
            }
        }
        #endregion

        #region 维护需要隐藏的单元格列表
        /// <summary>
        /// 序列化需要隐藏的单元格Cell
        /// </summary>
        /// <returns></returns>
        private string GetVisibleCells()
        {
            StringBuilder result = new StringBuilder();
            result.Append("[");
            foreach(string colName in visibleCells.Keys){
                result.Append("{");
                result.Append(string.Format("colName:'{0}',",colName));
                result.Append("rows:[");
                for(int i=0;i<visibleCells[colName].Count;i++){
                    result.Append(visibleCells[colName][i].ToString());
                    if (i<visibleCells[colName].Count-1){
                        result.Append(",");
                    }
                }
                result.Append("]},");
            }
            if (visibleCells.Count > 0)
            {
                result.Remove(result.Length - 1, 1);
            }
            result.Append("]");
            return result.ToString();
        }

        /// <summary>
        /// 添加需要隐藏的单元格（设置隐藏行playgrid里面通过visibleCells删除隐藏单元格）
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="rowIndex"></param>
        private void AddVisibleCell(string colName, int rowIndex)
        {
            if (!visibleCells.ContainsKey(colName))
            {
                visibleCells.Add(colName, new List<int>());
            }
            visibleCells[colName].Add(rowIndex);
        }
        #endregion

        #region 横向排列的处理
        /// <summary>
        /// Does nothing when no field can be laid out horizontally. Otherwise the horizontal cell
        /// is enabled if the item's column name, or its FieldName when that is empty, is in the
        /// list or CanColumnGroup is set; other rows are added to visibleCells and locked. A
        /// checked horizontal item with the column shown forces the owner's display style to 1 and
        /// makes it read-only. Because ConfigRow_AnalyseReport runs first, the change only affects
        /// later rows.
        /// </summary>
        private void ConfigRow_Horizontal(int rowIndex, GroupItemInfo gi)
        {
            #region 判断逻辑
            string horiString = HorizontalGroupNameList;
            if (horiString == string.Empty)
            { // 没有横向指定，不设置横向排列
                return;
            }
            // Wrapping the list and the name in commas makes the match whole-token. For
            // "Dept,Product", "Dept" matches ",Dept," but "Dep" finds nothing.
            horiString = "," + horiString + ",";
            string columnName = gi.ColumnName;
            if (string.IsNullOrEmpty(columnName))
            {
                columnName = gi.FieldName;
            }
            if (horiString.IndexOf("," + columnName + ",") != -1 || gi.CanColumnGroup)
            {
                setCellEnable(rowIndex, "IsHorizontalLayout", true);
            }
            else
            {
                this.AddVisibleCell("IsHorizontalLayout", rowIndex);
                setCellEnable(rowIndex, "IsHorizontalLayout", false);
            }
            #endregion

            #region 设置
            bool flagShow = this.IsShowHorizontalLayoutColumn;
            bool flagChecked = gi.IsHorizontalLayout;
            if (flagShow && flagChecked)
            {
                (this.Owner as ReportSearchControl).GroupSumItemControl.ReportOptionControl.DisplayStyleReadOnly = true;
                (this.Owner as ReportSearchControl).GroupSumItemControl.ReportOptionControl.DisplayStyle = 1;
            }
            #endregion
        }

        private IList<string> _HorizontalGroupName;
        private string horizontalGroupNameList;
        /// <summary>
        /// 获取所有的横向排列项
        /// </summary>
        public string HorizontalGroupNameList
        {
            get
            {
                if (_HorizontalGroupName == null)
                {
                    _HorizontalGroupName = this.GetCanMatrixFieldNameList(this.Owner.SearchName);
                }
                if (horizontalGroupNameList == null)
                {
                    string str = string.Empty;
                    foreach (string name in _HorizontalGroupName)
                    {
                        // Each name is followed by a comma, and TrimEnd then removes the last one.
                        str += name + ",";
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        str = str.TrimEnd(',');
                    }
                    horizontalGroupNameList = str;
                }

                return horizontalGroupNameList;
            }
        }

        private IList<string> GetCanMatrixFieldNameList(string searchName)
        {
            // An empty string is passed as the second argument.
            return ServiceFactory.getService<IReportFilterItem>().GetCanMatrixFieldNameList(searchName, string.Empty);
        }

        /// <summary>
        /// True exactly when at least one field can be laid out horizontally.
        /// </summary>
        private bool CheckReportCanMatrix()
        {
            if (string.IsNullOrEmpty(this.HorizontalGroupNameList))
                return false;
            return true;
        }

        #endregion
        
        /// <summary>
        /// Column visibility is set first, by ColumnName. InitiGroupItem then edits the items and
        /// fills visibleCells, before the collection is bound and before attributes are rendered.
        /// When binding on the client, the script blocks are keyed by the string type and a fixed
        /// name, so on one page only the first registration of each key takes effect.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            foreach (TongColumn column in this.tongGrid.Columns)
            {
                switch (column.ColumnName)
                {
                    case "IsHorizontalLayout":
                        column.Visible = IsShowHorizontalLayoutColumn;
                        break;
                    case "BeginGroupLevel":
                        column.Visible = IsShowMultiGroupLevelColumn;
                        break;
                    case "EndGroupLevel":
                        column.Visible = IsShowMultiGroupLevelColumn;
                        break;
                    case "ColumnGroup":
                        column.Visible = IsShowColumnGroup;
                        break;
                    case "RowGroup":
                        column.Visible = IsShowRowGroup;
                        break;
                    case "IsGroup":
                        column.Visible = IsShowGroup; 
                        break;
                    case "IsSum":
                        column.Visible = IsShowSum;
                        break;
                    case "DateFieldGrpStyleText":
                        column.Visible = IsShowDateFieldGrpStyle;
                        break;
                }
            }
            InitiGroupItem();
            GroupItemInfoCollection gslList = GroupSumItemCollection;
            if (!_isClientBindData)
            {
                this.tongGrid.SetDtoList(gslList);
            }

            if (_isClientBindData)
            {
                string collection = "[]";
                if (gslList != null && gslList.Count > 0)
                {
                    // The converter is registered before Serialize so it applies to this
                    // serialization. A null or empty collection skips both steps and leaves "[]".
                    Utility_RWS.RegisterConverterForAjax(new MyEnumConverter());
                    collection = new IListConverter().Serialize(gslList);
                }
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), "giData", @"
var giData = " + collection + @";
", true);
                // The grid's setCellEnable field value is placed inside single quotes; a null
                // value becomes an empty string because of ?. and string concatenation.
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), "giSetCellEnable", @"
var giSetCellEnable='" + tongGrid.TableInfo.GetFieldValue("setCellEnable")?.ToString() + @"';
", true);
            }
        }

        /// <summary>
        /// Looks the key up in the "Report" resource set, which supplies the localized column
        /// titles.
        /// </summary>
        private string GetRS(string resourceKey)
        {
            return ResourceHelper.GetResourceValue("Report", resourceKey);
        }
    }
}
