/*
 * Extends SearchPlanControl so a page can load a search plan by name and style, taken from markup
 * properties or from the SearchName and Style query-string values read in OnInit. LoadSearchPlan
 * picks a plan through SearchService according to the style and binds it. In GET mode, a stateKey
 * from the query string instead restores the control state at the page's InitComplete. SearchName
 * and SearchStyle travel in control state next to the base state, and Render writes the control to
 * a file unless the page reports its resources as registered.
 */
using System;
using Ufida.T.EAP.QueryExt.DTO;
using Lanmeria.EAP.TSystem.Web.UI;
using Smart.Web.UI.WebControls;
using System.ComponentModel;
using Ufida.T.EAP.SearchControl.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Lanmeria.EAP.AopBase.EapPageAop.CommonService.WebClientHolder;
using Ufida.T.EAP.WebComponent;
using System.Text;
using Ufida.T.EAP.QueryExt.DTO.DropDownList;
using Ufida.T.SM.UIP.Interface;
using Ufida.T.EAP.BusinessAdpter.Interface;
using System.Web;
using Ufida.T.EAP.WebComponent.Tools;

namespace Ufida.T.EAP.SearchControl
{
    [ToolboxData("<{0}:SimpleSearchControl runat=server></{0}:SimpleSearchControl>")]
    public class SimpleSearchControl : SearchPlanControl
    {
        #region Members
        string _searchName = string.Empty;
        SearchStyle _searchStyle = SearchStyle.Condition;

        //支持GET模式获取StateKey由控件产生筛选方案.
        string getModeStateKey = string.Empty;
        string getModeFilterSetId = string.Empty;


        bool _IsFilterSetByGET = false;

        #endregion

        #region Property

        [
        Bindable(true),
        Category("查询信息"),
        Description("查询名称"),
        DefaultValue(""),
        PersistenceMode(PersistenceMode.Attribute),
        ]
        public string SearchName
        {
            get { return _searchName; }
            set
            { _searchName = value; }
        }


        [
        Bindable(true),
        Category("查询信息"),
        Description("查询样式"),
        DefaultValue(typeof(SearchStyle), "1"),
        PersistenceMode(PersistenceMode.Attribute),
        ]
        public SearchStyle SearchStyle
        {
            get { return _searchStyle; }
            set { _searchStyle = value; }
        }

        [
        Bindable(true),
        Category("行为"),
        Description("权限控制MenuCode"),
        DefaultValue(""),
        PersistenceMode(PersistenceMode.Attribute),
        ]
        public string MenuCode
        {
            get
            {
                if (string.IsNullOrEmpty(this.menuCode) && DesignMode == false)
                {
                    // The menu code is looked up from the search name on the first read outside
                    // design mode and then kept, so it reflects whatever SearchName was at that
                    // moment.
                    this.menuCode = SearchService.GetSearchCode(this.SearchName);
                }
                return this.menuCode;
            }
            set
            {
                this.menuCode = value;
            }
        }

        public bool IsFilterSetByGET
        {
            get { return _IsFilterSetByGET; }
            set { _IsFilterSetByGET = value; }
        }

        #endregion

        #region Ctor

        #endregion

        #region Override
        protected override void OnInit(EventArgs e)
        {
            if (DesignMode == false)
            {
                #region 处理在一个页面使用多个查询控件的QueryString读取问题

                if (!string.IsNullOrEmpty(this.Page.Request.QueryString["SearchName"]))
                {
                    this.SearchName = this.Page.Request.QueryString["SearchName"];
                }

                if (!string.IsNullOrEmpty(this.Page.Request.QueryString["Style"]))
                {
                    // The style is parsed case-insensitively; a string that is neither a
                    // SearchStyle member name nor a number makes Enum.Parse throw.
                    this.SearchStyle = (SearchStyle)Enum.Parse(typeof(SearchStyle), this.Page.Request.QueryString["Style"], true);
                }
                #endregion

            }
            // Filter-set restoring is turned off and the change handler attached before
            // base.OnInit, so both are in place during the base initialization.
            this.AllowReStoreFilterSet = false;


            this.FilterSetChanged += new EventHandler<FilterSetChangeEventArgs>(SimpleSearchControl_FilterSetChanged);

            base.OnInit(e);

            getModeStateKey = this.Page.Request.QueryString["stateKey"];

            // Appending string.Empty makes a missing stateKey compare as empty.
            if (getModeStateKey + string.Empty != string.Empty)
            {
                Ufida.T.EAP.DataStruct.SystemVo.FilterInfo.FilterParameter(getModeStateKey);
            }


            // GET mode applies only to the first request: default values are suppressed and the
            // key is handed to the base state loading once page initialization completes.
            if (!Page.IsPostBack && this.IsFilterSetByGET && !string.IsNullOrEmpty(getModeStateKey))
            {
                this.IsSetDefaultValue = false;
                this.Page.InitComplete += new EventHandler(Page_InitComplete);
            }

        }

        void Page_InitComplete(object sender, EventArgs e)
        {
            base.LoadControlState(this.getModeStateKey);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

        }

        void SimpleSearchControl_FilterSetChanged(object sender, FilterSetChangeEventArgs e)
        {
            // Each filter-set change is sent back to the search service while a plan is loaded.
            if (this.SearchPlan != null)
            {
                SearchService.UpdateSearchPlanInfo(this.SearchPlan, false);
            }

        }

        protected override object SaveControlState()
        {
            Object baseState = base.SaveControlState();
            // The array order must match LoadControlState, which reads base state, name and style
            // from positions 0 to 2.
            return new object[] { baseState, SearchName, SearchStyle };
        }

        protected override void LoadControlState(object savedState)
        {
            object[] objs = savedState as object[];
            // In GET mode only the base part is restored, so SearchName and SearchStyle keep the
            // values already set during OnInit.
            if (this.IsFilterSetByGET == false)
            {
                base.LoadControlState(objs[0]);
                SearchName = (string)objs[1];
                SearchStyle = (SearchStyle)objs[2];
            }
            else
            {
                base.LoadControlState(objs[0]);
            }

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }


        private Ufida.T.EAP.WebController.HtmlFileRender myHtmlRender;
        protected override void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            // Render sets myHtmlRender when output goes to a file; the client-object script then
            // goes to its page writer instead of the writer passed in.
            if (myHtmlRender != null)
            {
                base.RenderCreateClientObjScript(myHtmlRender.PageWriter);
                return;
            }
            base.RenderCreateClientObjScript(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The page's IsResourceRegisted property is read by reflection; if the page has no
            // such property or it reads false, the control is rendered to a file named
            // "SimpleSearchControl_" plus the search name.
            if (this.Page.GetType().GetProperty("IsResourceRegisted") == null || !bool.Parse(this.Page.GetType().GetProperty("IsResourceRegisted").GetValue(this.Page, null).ToString()))
            {
                myHtmlRender = new Ufida.T.EAP.WebController.HtmlFileRender(writer);
                base.Render(myHtmlRender.FileWriter);
                myHtmlRender.RenderToFile("SimpleSearchControl_" + this.SearchName, this.Page);
            }
            else
            {
                base.Render(writer);
            }


        }

        protected override void AddJsonAttributes(StringBuilder jsonSb)
        {
            base.AddJsonAttributes(jsonSb);
            // The boolean is lower-cased so the JSON fragment reads IsFilterSetByGET:true or
            // IsFilterSetByGET:false.
            jsonSb.Append(string.Format("IsFilterSetByGET:{0},", this.IsFilterSetByGET.ToString().ToLower()));
        }
        #endregion
        #region 方法

        /// <summary>
        /// 加载查询方案用于查询数据
        /// </summary>
        public void LoadSearchPlan()
        {
            this.LoadSearchPlan(null);
        }
        public void LoadSearchPlan(string mc)
        {
            //做一个兼容处理,如果PostBack方式时，可以自动查询方案
            if ((!this.Page.IsPostBack && !string.IsNullOrEmpty(this.SearchName))
                || (this.SearchPlan == null && !string.IsNullOrEmpty(this.SearchName)))
            {
                // In GET mode with a key the plan comes from the restored state, so nothing is
                // loaded here.
                if (this.IsFilterSetByGET && !string.IsNullOrEmpty(getModeStateKey))
                {
                    return;
                }

                SearchPlanInfo searchPlanInfo = null;

                #region 处理按方案名称查询模式
                // MultiPlan style reads the plan ID from the query string, and a Planid of "0"
                // first creates a plan for the query-string searchName. Without a Planid, no plan
                // is found and nothing is bound.
                if (this.SearchStyle == SearchStyle.MultiPlan)
                {
                    string planId = null;
                    if (!string.IsNullOrEmpty(this.Page.Request.QueryString["Planid"]))
                    {
                        planId = this.Page.Request.QueryString["Planid"];
                        string searchName = this.Page.Request.QueryString["searchName"];
                        //支持方案导航部件的页面，支持添加功能
                        if (planId == "0")
                        {
                            planId = SearchService.AddSearchPlanInfo(searchName, this.SearchStyle);
                        }
                        searchPlanInfo = SearchService.GetSearchPlanInfoByID(planId);
                    }
                }
                #endregion

                #region 正常处理
                else
                {
                    if (!string.IsNullOrEmpty(mc))
                    {
                        searchPlanInfo = SearchService.GetSystemDefaultSearchPlan(this.SearchName, this.SearchStyle, mc);
                    }
                    else
                    {
                        bool isMulit = false;
                        // IsMultiSearchPlan counts only when it is exactly "True"; a
                        // Condition-style control with it set loads the advanced default plan,
                        // flagged as a simple search.
                        if (this.Attributes.Count > 0 && this.Attributes["IsMultiSearchPlan"]!=null)
                        {
                            isMulit = this.Attributes["IsMultiSearchPlan"] == "True" ? true : false;
                        }
                        if (this.SearchStyle == SearchStyle.Condition && isMulit)
                        {
                            searchPlanInfo = SearchService.GetDefaultSearchPlan(this.SearchName, SearchStyle.Advanced);
                            searchPlanInfo.IsSimpleSearch = true;
                        }
                        else
                        {
                            searchPlanInfo = SearchService.GetSystemDefaultSearchPlan(this.SearchName, this.SearchStyle,this.MenuCode);
                        }
                    }
                }

                #endregion

                // A null result leaves the current plan and binding unchanged.
                if (searchPlanInfo != null)
                {
                    this.SearchPlan = searchPlanInfo;
                    this.DataBind();
                }
            }
        }

        public void LoadSearchPlan(string searchName, SearchStyle searchStyle)
        {
            this.LoadSearchPlan(searchName, searchStyle, null);
        }

        public void LoadSearchPlan(string searchName, SearchStyle searchStyle, string mc)
        {
            this.SearchName = searchName;
            this.SearchStyle = searchStyle;
            // A non-empty mc gets the menu code as a prefix: menu code M1 and mc X give "M1,X". A
            // null or empty mc passes through unchanged, so LoadSearchPlan uses the MenuCode path.
            // SearchName is set first, so a menu code not yet read is looked up for the new name.
            mc = string.IsNullOrEmpty(mc) ? mc : this.MenuCode + "," + mc;
            this.LoadSearchPlan(mc);
        }



        #endregion

    }
}
