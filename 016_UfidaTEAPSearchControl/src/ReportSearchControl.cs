/*
 * Builds a report search panel on top of the advanced search control. It adds a "go straight to
 * the report" checkbox to the footer and two tabs: one for grouping and sum items, which also
 * carries the report options, and one for secondary filters on the report header. When a search
 * plan is selected, BindRptSearchData loads that plan's display style, direct-search flag and
 * filter rows from the report services into these controls. On save or save-as, the Before
 * handlers copy the controls' state onto the plan, and the After handlers write it back through
 * the services, keyed by plan name and ID.
 */
using System;
using System.Text;
using System.ComponentModel;
using Ufida.T.EAP.QueryExt.DTO;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using System.Data;
using System.Web;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
namespace Ufida.T.EAP.SearchControl
{
    [ToolboxData("<{0}:ReportSearchControl runat=server></{0}:ReportSearchControl>")]
    public class ReportSearchControl : AdvancedSearchControl
    {
        /// <summary>
        /// Both services are resolved in field initializers, so each instance of the control gets
        /// them when it is constructed, before any page event runs.
        /// </summary>
        private IReportFilterItem reportFilterItemService =  ServiceFactory.getService<IReportFilterItem>();
        private IReportService reportService = ServiceFactory.getService<IReportService>();
        /// <summary>
        /// The default is the string "false", not a boolean. Through MenuCode it is copied into the
        /// plan attribute "RelsaseMenu" by both Before save handlers.
        /// </summary>
        public string menuCode = "false"; 
        /// <summary>
        /// 不显示查询条件，直接进入报表
        /// </summary>
        public CheckBox chkIsDirectSearch;

        /// <summary>
        /// These fields are set only in CreateChildControls. The public wrappers call
        /// EnsureChildControls first so that the fields exist before they are read.
        /// </summary>
        private GroupSumItemControl _groupSumItemControl;
        private ReportFilterItemControl _reportFilterItemControl;
        private DefaultTemplate _defaultTemplate;      

        /// <summary>
        /// 报表类型
        /// </summary>
        [Category("查询")]
        [Description("报表类型")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string ReportType
        {
            // The report type is stored on the grouping control, not in this class. "-1" is
            // returned when that control is absent.
            get
            {
                EnsureChildControls();
                if (this.GroupSumItemControl != null)
                    return this.GroupSumItemControl.ReportType;
                else
                    return "-1";
            }
            // A value of "0" hides the filter tab. Other values leave its visibility as it is, and
            // BindRptSearchData later recomputes visibility from ReportType.
            set
            {
                EnsureChildControls();
                if (this.GroupSumItemControl != null)
                {
                    this.GroupSumItemControl.ReportType = value;
                    if (value == "0")
                    {
                        _reportFilterItemControl.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// 表头二次过滤控件
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public ReportFilterItemControl ReportFilterItemControl
        {
            get 
            {
                EnsureChildControls();
                return _reportFilterItemControl;
            }
        }
        /// <summary>
        /// 报表选项控件
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public ReportOptionControl ReportOptionControl
        {
            get 
            {
                EnsureChildControls();
                // There is no separate option child: the options are the ones hosted inside the
                // grouping control.
                return this.GroupSumItemControl.ReportOptionControl;
            }
        }
        /// <summary>
        ///分组控件
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public GroupSumItemControl GroupSumItemControl
        {
            get 
            {
                EnsureChildControls();
                return _groupSumItemControl; }
        }
        /// <summary>
        /// 分组且计算项集合
        /// </summary>
        public GroupItemInfoCollection GroupSumItemCollection
        {
            // This reads the field without EnsureChildControls, so CreateChildControls must
            // already have run.
            get 
            {
                return _groupSumItemControl.GroupSumItemCollection;
            }
        }
        /// <summary>
        /// 是否显示横向分析
        /// </summary>
        public bool IsShowHorizontalLayoutColumn
        {
            get
            {
                return _groupSumItemControl.IsShowHorizontalLayoutColumn;
            }
        }
       
        /// <summary>
        /// 获取分组且计算项控件的clientid
        /// </summary>
        /// <returns></returns>
        private string GetGroupSumGridClientId()
        {
            // Returns an empty string, not null, when the grouping control is missing.
            if (this.GroupSumItemControl != null)
                return this.GroupSumItemControl.ClientID;
            else
                return string.Empty;
        }

        /// <summary>
        /// 获取表头二次过滤控件的clientid
        /// </summary>
        /// <returns></returns>
        private string GetFilterItemGridClientId()
        {
            if (this.ReportFilterItemControl != null)
                return this.ReportFilterItemControl.ClientID;
            else
                return string.Empty;
        }

        /// <summary>
        /// ReportType is first reset to "-1" and then taken from the query string when present. For
        /// example, "?ReportType=0" hides the filter tab. Setting ReportType calls
        /// EnsureChildControls, so the child controls are built here during init.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.ReportType = "-1";
            if (!this.DesignMode && !string.IsNullOrEmpty(this.Page.Request.QueryString["ReportType"]))
                this.ReportType = this.Page.Request.QueryString["ReportType"];

            // The plan events are wired here so that each save or select keeps the plan in sync
            // with this control's tabs and checkbox.
            this.SearchPlanControl.UpdatingCurrentPlan += new EventHandler(SearchPlanControl_UpdatingCurrentPlan);
            this.SearchPlanManager.BeforeSaveAsPlan += new EventHandler<PlanManageEventArgs>(SearchPlanManager_BeforeSaveAsPlan);
            this.SearchPlanManager.AfterSaveAsPlan += new EventHandler<PlanManageEventArgs>(SearchPlanManager_AfterSaveAsPlan);
            this.SearchPlanManager.BeforeSavePlan += new EventHandler<PlanManageEventArgs>(SearchPlanManager_BeforeSavePlan);
            this.SearchPlanManager.AfterSavePlan += new EventHandler<PlanManageEventArgs>(SearchPlanManager_AfterSavePlan);
            this.SearchPlanManager.PlanDeleted += new EventHandler<PlanManageEventArgs>(SearchPlanManager_PlanDeleted);
            this.SearchPlanManager.SearchPlanSelected += new EventHandler<SearchPlanSelectedEventArgs>(SearchPlanManager_SearchPlanSelected);
        }

        /// <summary>
        /// Before the current plan is updated, the filter table, display style and checkbox state
        /// are copied onto it. Group items are copied only when the grouping tab is visible, so a
        /// hidden tab leaves the plan's groups as they are. The stored direct-search flag is
        /// updated only when the options are visible.
        /// </summary>
        void SearchPlanControl_UpdatingCurrentPlan(object sender, EventArgs e)
        {
            this.SearchPlanControl.SearchPlan.Attributes["ReportFilterItem"] = this.ReportFilterItemControl.ReportFilterItems;
            //保存当前方案时，用户刷新个列头报表的显示样式
            this.SearchPlanControl.SearchPlan.Attributes["ReportDisplayStyle"] = this.GroupSumItemControl.ReportOptionControl.DisplayStyle;
            this.SearchPlanControl.SearchPlan.IsDirectSearch = this.IsDirectSearch;
            if(this.GroupSumItemControl.Visible)
                this.SearchPlanControl.SearchPlan.GroupItemInfos = this.GroupSumItemControl.GroupSumItemCollection;
            //同时更新此报表列头样式表中的记录
            if (this.GroupSumItemControl.ReportOptionControl.Visible)
                reportService.UpdateIsDirectSearch(this.SearchPlanControl.SearchPlan.SearchInfo.Name, this.IsDirectSearch);
        }

        /// <summary>
        /// Selecting a plan reloads the report-specific settings for that plan.
        /// </summary>
        void SearchPlanManager_SearchPlanSelected(object sender, SearchPlanSelectedEventArgs e)
        {
            BindRptSearchData();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e); //非常中要
            // Registers AjaxSearchHelp so that client script can call it through Ajax after the
            // base load has run.
            AjaxPro.Utility_RWS.RegisterTypeForAjaxNonDefaultScript(typeof(AjaxSearchHelp));
        }

        void SearchPlanManager_PlanDeleted(object sender, PlanManageEventArgs e)
        {

        }

        /// <summary>
        /// Unlike AfterSavePlan, this writes the display style and direct-search flag without
        /// checking whether the options are visible. Filter rows are written only when the table
        /// exists and has at least one row.
        /// </summary>
        void SearchPlanManager_AfterSaveAsPlan(object sender, PlanManageEventArgs e)
        {
            //将当前方案所对应的列头样式Id更新为当前方案的Id
            reportService.UpdateDisplayStyle(e.SearchPlan.SearchInfo.Name, e.SearchPlan.ID, this.GroupSumItemControl.ReportOptionControl.DisplayStyle);
            //同时更新此报表列头样式表中的记录
            reportService.UpdateIsDirectSearch(e.SearchPlan.SearchInfo.Name, this.IsDirectSearch);
            //更新数据
            if (this.ReportFilterItemControl.ReportFilterItems != null && this.ReportFilterItemControl.ReportFilterItems.Rows.Count > 0)
            {
                // Keys the filter rows by e.SearchPlan.ID, the new plan's ID, as AfterSavePlan
                // does.
                reportFilterItemService.UpdateReportFilterItems(e.SearchPlan.ID.ToString(), this.ReportFilterItemControl.ReportFilterItems, e.SearchPlan.SearchInfo.Name,"");
            }
        }

        /// <summary>
        /// Copies the same state as BeforeSavePlan onto the new plan, so that a save-as and a save
        /// store identical attributes.
        /// </summary>
        void SearchPlanManager_BeforeSaveAsPlan(object sender, PlanManageEventArgs e)
        {
            if (this.GroupSumItemControl.Visible)
                e.SearchPlan.GroupItemInfos = this.GroupSumItemControl.GroupSumItemCollection;
            e.SearchPlan.IsDirectSearch = this.IsDirectSearch;
            e.SearchPlan.Attributes["RelsaseMenu"] = this.MenuCode;
            e.SearchPlan.Attributes["ReportFilterItem"] = this.ReportFilterItemControl.ReportFilterItems;
            //保存当前方案时，用户刷新个列头报表的显示样式
            e.SearchPlan.Attributes["ReportDisplayStyle"] = this.GroupSumItemControl.ReportOptionControl.DisplayStyle;
        }

        /// <summary>
        /// Group items are copied only when the grouping tab is visible. The checkbox, menu code,
        /// filter table and display style are always copied.
        /// </summary>
        void SearchPlanManager_BeforeSavePlan(object sender, PlanManageEventArgs e)
        {
                if (this.GroupSumItemControl.Visible)
                    e.SearchPlan.GroupItemInfos = this.GroupSumItemControl.GroupSumItemCollection;
                e.SearchPlan.IsDirectSearch = this.IsDirectSearch;
                e.SearchPlan.Attributes["RelsaseMenu"] = this.MenuCode;
                e.SearchPlan.Attributes["ReportFilterItem"] = this.ReportFilterItemControl.ReportFilterItems;
                //保存当前方案时，用户刷新个列头报表的显示样式
                e.SearchPlan.Attributes["ReportDisplayStyle"] = this.GroupSumItemControl.ReportOptionControl.DisplayStyle;
        }

        /// <summary>
        /// The display style and flag are persisted only when the options are visible. Filter rows
        /// are persisted only when the filter tab is visible and has rows. The last call writes the
        /// plan's IsDirectSearch, which BeforeSavePlan set from the checkbox.
        /// </summary>
        void SearchPlanManager_AfterSavePlan(object sender, PlanManageEventArgs e)
        {
                if (this.GroupSumItemControl.ReportOptionControl.Visible)
                {
                    reportService.UpdateDisplayStyle(e.SearchPlan.SearchInfo.Name, e.SearchPlan.ID, this.ReportOptionControl.DisplayStyle);
                    //同时更新此报表列头样式表中的记录
                    reportService.UpdateIsDirectSearch(e.SearchPlan.SearchInfo.Name, this.IsDirectSearch);
                }
                if (this.ReportFilterItemControl.Visible && this.ReportFilterItemControl.ReportFilterItems != null && this.ReportFilterItemControl.ReportFilterItems.Rows.Count > 0)
                {
                    reportFilterItemService.UpdateReportFilterItems(e.SearchPlan.ID.ToString(), this.ReportFilterItemControl.ReportFilterItems, e.SearchPlan.SearchInfo.Name, "");
                }
                reportService.UpdateIsDirectSearch(e.SearchPlan.SearchInfo.Name, e.SearchPlan.IsDirectSearch);
        }
        /// <summary>
        /// 绑定报表相关数据
        /// </summary>
        private void BindRptSearchData()
        {
            // Without a plan control or a current plan, nothing is bound and the tabs keep their
            // current values.
            if (this.SearchPlanControl == null)
                return;
            // The display style is fetched once and used both by DealWithGroupItems and by the
            // option control, so both agree on the same value.
            SearchPlanInfo plan = this.SearchPlanControl.SearchPlan;
            if(plan == null)
                return;
            //得到当前方案的列头样式id
            int displayStyle = reportService.GetDisplayStyle(plan.SearchInfo.Name, plan.ID);
            this.GroupSumItemControl.GroupSumItemCollection = DealWithGroupItems(plan.GroupItemInfos, displayStyle);
            this.GroupSumItemControl.SearchPlanId = plan.ID.ToString();
            //是否直接进入报表
            this.IsDirectSearch = reportService.GetIsDirectSearch(plan.SearchInfo.Name);   
            //修改列头显示样式
            this.GroupSumItemControl.ReportOptionControl.DisplayStyle = displayStyle;
            //表头二次过滤数据表
            DataTable dt = reportFilterItemService.GetReportFilterItems(plan.ID.ToString());
            // With no filter rows, the tab is hidden and its table cleared. Because the table is
            // null, the later After save handlers skip the filter update.
            if (dt == null || dt.Rows.Count == 0)
            {
                _reportFilterItemControl.Visible = false;
                this.ReportFilterItemControl.ReportFilterItems = null;
                return;
            }
            //循环表头二次过滤datatable，
            //若其中DSiplay字段值等于true或1，则只能进行明细显示
            _reportFilterItemControl.Visible = this.ReportType != "0";
            this.ReportFilterItemControl.ReportFilterItems = dt;
            // A single row whose Display value is "1", or "true" in any case, locks the style to 1
            // and makes it read-only. For example, rows "0" and "True" give a locked style 1. No
            // row can undo that lock within this loop.
            foreach (DataRow dr in dt.Rows)
            {
                string str = dr["Display"].ToString();
                if (str == "1" || str.ToLower() == "true")
                {
                    this.GroupSumItemControl.ReportOptionControl.DisplayStyleReadOnly = true;
                    this.GroupSumItemControl.ReportOptionControl.DisplayStyle = 1;
                }     
            }

        }

        /// <summary>
        /// The checkbox is created and added to the footer container before
        /// base.CreateChildControls runs. The two tabs are added after it, in the order grouping,
        /// then filter.
        /// </summary>
        protected override void CreateChildControls()
        {
            //生成直接进入查询界面的checkbox
            chkIsDirectSearch = new CheckBox();
            FooterTemplateContainer.Controls.Add(chkIsDirectSearch);
            chkIsDirectSearch.Text = "不显示查询条件，直接进入报表";
            chkIsDirectSearch.ID = "NoSearch";
            chkIsDirectSearch.Attributes.Add("class", "chkstyle");

            base.CreateChildControls();
            _groupSumItemControl = new GroupSumItemControl();
            _groupSumItemControl.Title = "分组设置";
            _groupSumItemControl.ID = "gic";
            // The grouping tab clears its overflow style and fills the full height, with automatic
            // width.
            _groupSumItemControl.Style[HtmlTextWriterStyle.Overflow] = string.Empty;
            _groupSumItemControl.Style[HtmlTextWriterStyle.Height] = "100%";
            _groupSumItemControl.Style[HtmlTextWriterStyle.Width] = "auto";
            this.TabPages.Add(_groupSumItemControl);

            _reportFilterItemControl = new ReportFilterItemControl();
            _reportFilterItemControl.Title = "表头二次过滤";
            _reportFilterItemControl.ID = "fic";
            _reportFilterItemControl.Style[HtmlTextWriterStyle.Width] = "auto";
            this.TabPages.Add(_reportFilterItemControl);
        }
    
        #region 设置报表查询控件客户端对象和属性
        /// <summary>
        /// Names the client-side object that is built from the JSON attributes below.
        /// </summary>
        protected override string GetClientObjName()
        {
            return "ReportSearchControl";
        }
        /// <summary>
        /// Each entry ends with a comma so that it can follow the base attributes. A hidden control
        /// is sent as null. For example, a visible grouping control with ClientID "p_gic" yields
        /// "GroupSumItemControl:document.getElementById('p_gic'),". The grouping control is passed
        /// as a DOM element, while the options and filter controls are passed as window globals
        /// keyed by ClientID.
        /// </summary>
        protected override void AddJsonAttributes(StringBuilder jsonSb)
        {
             //调用基类进行属性装配，这里注意，只会装配基类ReportSearchControl中已经增加了的属性
             base.AddJsonAttributes(jsonSb);


             //分组且计算控件  GroupSumItemControl
             jsonSb.Append("GroupSumItemControl:" + (GroupSumItemControl.Visible ? ( "document.getElementById('"+ GroupSumItemControl.ClientID + "'),"): "null,"));
             //负责报表列头显示样式的控件 ReportOptionControl
             jsonSb.Append("ReportOptionControl:" + (ReportOptionControl.Visible ? ("window['" + GroupSumItemControl.ReportOptionControl.ClientID + "'],") : "null,"));
            //表头二次过滤控件
             jsonSb.Append("ReportFilterItemControl:" + (ReportFilterItemControl.Visible ? ( "window['"+ReportFilterItemControl.ClientID+"'],") : "null,"));
             // OnInited is emitted as a quoted string, while _OnInited is a real function.
             jsonSb.Append("OnInited:'" + OnInited + "',");
             // When the client object is ready, _OnInited calls OnReadyHandler on the global whose
             // name is this control's ClientID.
             jsonSb.Append("_OnInited:function(){" + "window['" + this.ClientID + "'].OnReadyHandler();},");
        }
        #endregion
        protected override void OnPreRender(EventArgs e)
        {
            // The first tab is selected after base pre-render, and the shared script include is
            // registered once per page under its key.
            base.OnPreRender(e);
            //增加以下两句代码，可以保证 查询控件 切换至 报表查询页面时，分组计算控件自动选中。
            //获取分组且计算控件
            TabPages[0].Selected = true;

            //注册公共的js文件
            this.Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));

        }
        #region 查询界面上的checkbox对应的属性
        /// <summary>
        /// 是否直接进入报表
        /// </summary>
        public bool IsDirectSearch
        {
            // The value lives entirely in the footer checkbox. There is no EnsureChildControls
            // here, so CreateChildControls must have run before this is read or set.
            get
            {
                return chkIsDirectSearch.Checked;
            }
            set
            {
                chkIsDirectSearch.Checked = value;
            }
        }

        /// <summary>
        /// Backs the "RelsaseMenu" plan attribute that is written on save and save-as.
        /// </summary>
        public string MenuCode
        {
            get
            {
                return menuCode;
            }
            set
            {
                menuCode = value;
            }
        }
        #endregion
        #region 动态筛选器， 得到相应的动态value

        /// <summary>
        /// 处理请求进来的分组且计算项集合
        /// </summary>
        /// <param name="gItems">分组且计算项集合</param>
        /// <param name="displayStyle">报表样式</param>
        /// <returns></returns>
        private GroupItemInfoCollection DealWithGroupItems(GroupItemInfoCollection gItems, int displayStyle)
        {
            //当是业务表查询时，不修改传进来的分组计算项集合
            if (this.ReportType == "1")
            {

            }
            // Hands back the same collection it received. BindRptSearchData assigns the result
            // directly to the grouping control.
            return gItems;
        }
         
        #endregion
    }
     /// <summary>
    /// 默认模版类
    /// </summary>
    sealed class DefaultTemplate : ITemplate
    {
        /// <summary>
        /// Stays null until InstantiateIn runs. Each call replaces it with the newly created
        /// control.
        /// </summary>
        private ReportOptionControl optionCtrl; 
        public ReportOptionControl ReportOptionControl
        {
            get { return optionCtrl; }
        }

        #region ITemplate 成员

        /// <summary>
        /// Creates one option control with ID "rpo" and adds it under the owner passed in.
        /// </summary>
        public void InstantiateIn(Control owner)
        {
            //作为分组且计算控件的子控件
            optionCtrl = new ReportOptionControl();
            optionCtrl.ID = "rpo";
            owner.Controls.Add(optionCtrl);
        }

        #endregion
    }
   
}
