/*
 * Builds a search-filter form from a SearchPlanInfo and renders it along with a client-side script
 * object. CreateChildControls calls CreateControlHierarchy, which first applies any posted
 * filter-set change to the plan items. It then sorts the items, creates one FilterControl per
 * eligible item, hands them to a layout provider and adds shared drop-down helpers to the page
 * form. Reading SearchPlan or FilterControls rebuilds the tree if needed and pulls the current
 * control values back into the plan. Assigning SearchPlan marks the tree for rebuild. Control
 * state is kept in session under a generated key, and only that key travels with the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Domains;
using System.Web.UI.Design;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebControls;
using System.IO;
using System.Text.RegularExpressions;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.ViewResource;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 参照类过滤条件控件组合
    /// </summary>
    [ToolboxData("<{0}:SearchPlanControl runat=server></{0}:SearchPlanControl>")]
    [DefaultProperty("LayoutStyle")]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class SearchPlanControl : CompositeControl
    {
        /// <summary>
        /// Per-instance key for the AfterBindSearchPlan entry in the Events list, which
        /// OnAfterBindSearchPlan reads back.
        /// </summary>
        private readonly object EventAfterBindSearchPlan = new object();
        #region 事件声明

        /// <summary>
        /// 查询方案绑定到控件之前引发
        /// </summary>
        [Description("查询方案绑定到控件之前引发")]
        public event EventHandler BeforeBindSearchPlan;
        /// <summary>
        /// Exposes the base flag publicly; the AfterBindSearchPlan add accessor reads it and the
        /// SearchPlan setter resets it to force a rebuild.
        /// </summary>
        public new bool ChildControlsCreated
        {
            get { return base.ChildControlsCreated; }
            set { base.ChildControlsCreated = value; }
        }

        /// <summary>
        /// Collects AfterBindSearchPlan handlers that are attached after the tree already exists;
        /// by then CreateControlHierarchy has raised the event, so OnPreRender invokes these
        /// handlers instead.
        /// </summary>
        private event EventHandler repairAfterBindSearchPlanEvent;

        /// <summary>
        /// 查询方案绑定到控件之后引发
        /// </summary>
        [Description("查询方案绑定到控件之后引发")]
        public event EventHandler AfterBindSearchPlan
        {
            // Every handler is stored in Events. A late handler is also recorded in the repair
            // list so it still gets called in OnPreRender.
            add
            {
                Events.AddHandler(EventAfterBindSearchPlan, value);
                if (this.ChildControlsCreated) repairAfterBindSearchPlanEvent += value;
            }
            remove { Events.RemoveHandler(EventAfterBindSearchPlan, value); }
        }


        /// <summary>
        /// 呈现过滤条件控件之前引发
        /// </summary>
        [Description("呈现过滤条件控件之前引发")]
        public event EventHandler PreRenderFilterControl;

        /// <summary>
        /// 控件将绑定的方案保存为当前查询方案之后引发
        /// </summary>
        [Description("控件将绑定的方案保存为当前查询方案之后引发")]
        public event EventHandler UpdatedCurrentPlan;


        /// <summary>
        /// 控件将绑定的方案保存为当前查询方案之前引发
        /// </summary>
        [Description("控件将绑定的方案保存为当前查询方案之前引发")]
        public event EventHandler UpdatingCurrentPlan;

        /// <summary>
        /// 虑设改变后引发
        /// </summary>
        [Description("虑设改变后引发")]
        public event EventHandler<FilterSetChangeEventArgs> FilterSetChanged;

        /// <summary>
        /// 虑设改变前引发
        /// </summary>
        [Description("虑设改变前引发")]
        public event EventHandler<FilterSetChangeEventArgs> FilterSetChanging;

        /// <summary>
        /// 控件绑定的查询方案数据源改变时引发
        /// </summary>
        [Description("控件绑定的查询方案数据源改变时引发")]
        public event EventHandler SearchPlanChanged;

        #endregion

        #region 私有成员

        /// <summary>
        /// Client timestamp appended as the t= query value of the script paths built in
        /// GetScriptFiles.
        /// </summary>
        public static string TS
        {
            get { return Ufida.T.EAP.Aop.Client.ClientConstants.GetTS(); }
        }

        /// <summary>
        /// 查询服务
        /// </summary>
        protected ISearchService SearchService
        {
            // Resolved lazily from the service factory on first use, then reused for the control's
            // lifetime.
            get
            {
                if (this.searchSvr == null)
                {
                    this.searchSvr = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();
                }
                return this.searchSvr;
            }
        }

        #endregion

        #region public

        #region 控件属性

        /// <summary>
        /// Cache used to read and remove filter-set item collections in ConfigFilterSet and to
        /// store the bound plan when the client script is rendered.
        /// </summary>
        private ICacheUtil _cacheHelper = new SearchPlanControlSessionCache();

        [Category("行为")]
        [Description("客户端事件，查询组件加载完后触发。")]
        [DefaultValue(typeof(string), "")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string OnInited
        {
            // Emitted as the OnInited entry of the client JSON and kept in control-state slot 7.
            get { return this._OnInited; }
            set { this._OnInited = value; }
        }


        string _OnInited = string.Empty;

        /// <summary>
        /// 是否自动验证数据有效性
        /// </summary>
        [Category("行为")]
        [Description("是否自动验证数据有效性。")]
        [DefaultValue(typeof(Boolean), "false")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool IsAutoValidation
        {
            // When true, OnPreRender registers a submit statement that runs the client object's
            // validation; the value also goes into the JSON as both IsAutoValidation and
            // innerValidationFlag.
            get { return this.isAutoValidation; }
            set { this.isAutoValidation = value; }
        }

        /// <summary>
        /// 排列方式
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("排列方式")]
        [DefaultValue(typeof(HorizontalAlign), "Left")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public HorizontalAlign Align
        {
            // Rendered as a lowercase text-align style on the root div and kept in control-state
            // slot 4.
            get { return this.align; }
            set { this.align = value; }
        }

        #region 布局属性

        private Unit titleWidth = Unit.Pixel(108);

        /// <summary>
        /// 过滤条件控件标题宽度
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("过滤条件控件标题宽度")]
        [DefaultValue(typeof(Unit), "105px")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public Unit TitleWidth
        {
            get { return this.titleWidth; }
            set { this.titleWidth = value; }
        }

        private Unit controlWidth = Unit.Pixel(258);

        /// <summary>
        /// 过滤条件控件宽度
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("过滤条件控件宽度")]
        [DefaultValue(typeof(Unit), "218px")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public Unit ControlWidth
        {
            get { return this.controlWidth; }
            set { this.controlWidth = value; }
        }

        /// <summary>
        /// 布局风格
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("布局风格")]
        [DefaultValue(typeof(ItemLayoutStyle), "2")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public ItemLayoutStyle LayoutStyle
        {
            // Resolution order: an explicitly set value first, then the bound plan's LayoutStyle,
            // then Vertival.
            get
            {
                if (this.settedLayoutStyle)
                    return this.layoutStyle;

                if (this._searchPlan != null)
                    return this._searchPlan.LayoutStyle;

                return ItemLayoutStyle.Vertival;
            }
            // The set flag changes only when the value differs from the stored field. Because the
            // field starts as Vertival, assigning Vertival to a fresh control leaves the flag
            // false, so the plan's style still wins.
            set
            {
                if (this.layoutStyle != value)
                {
                    this.layoutStyle = value;
                    this.settedLayoutStyle = true;
                }
            }
        }

        /// <summary>
        /// 布局列数
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("布局列数")]
        [DefaultValue(1)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public int LayoutColumns
        {
            // Same precedence as LayoutStyle: an explicit value, then the plan's
            // LayoutColumnCount, then 1.
            get
            {
                if (this.settedLayoutColumns)
                    return this.layoutColumns;

                if (this._searchPlan != null)
                    return this._searchPlan.LayoutColumnCount;

                return 1;
            }
            // The field starts at 1, so assigning 1 to a fresh control does not mark it as set,
            // and the plan's column count keeps applying.
            set
            {
                if (value != this.layoutColumns)
                {
                    this.layoutColumns = value;
                    this.settedLayoutColumns = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// 虑设维护页面地址
        /// </summary>
        [Bindable(true)]
        [Category("虑设")]
        [Description("虑设页面地址。")]
        [DefaultValue(@"~/CommonPage/SearchFilter/RefFilterSet.aspx")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterSetPage
        {
            get { return this.filterSetPage; }
            set { this.filterSetPage = value; }
        }


        /// <summary>
        /// Resolved with ResolveUrl when the FilterSetPage JSON entry is built; kept in
        /// control-state slot 2.
        /// </summary>
        private string filterSetPage = @"~/CommonPage/SearchFilter/RefFilterSet.aspx";

        /// <summary>
        /// Between控件是否占用一整行
        /// </summary>
        [Bindable(true)]
        [Category("布局")]
        [Description("Between控件是否占用一整行")]
        [DefaultValue(false)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool IsFillRowForBetween
        {
            get { return this.isFillRowForBetween; }
            set { this.isFillRowForBetween = value; }
        }

        bool isFillRowForBetween;

        /// <summary>
        /// Filter controls for the current plan; CreateControlHierarchy clears and refills it on
        /// every rebuild.
        /// </summary>
        private FilterControlCollection _items = new FilterControlCollection();

        /// <summary>
        /// 虑设变更是否重新保存
        /// </summary>
        internal bool AllowReStoreFilterSet
        {
            // Passed to the filter-set page as the AllowReStoreFilterSet query value in the
            // non-workflow URL.
            get
            {
                return allowReStoreFilterSet;
            }
            set
            {
                allowReStoreFilterSet = value;
            }
        }

        /// <summary>
        /// DataBind sets this from the plan's IsSystem. CreateControlHierarchy copies it to each
        /// filter control unless the item carries the IsAddItem attribute.
        /// </summary>
        public bool IsSetDefaultValue
        {
            get
            {
                return _IsSetDefaultValue;
            }
            internal set
            {
                _IsSetDefaultValue = value;
            }
        }

        #endregion


        /// <summary>
        /// 获取查询项控件集合
        /// </summary>
        [Browsable(false)]
        public FilterControlCollection FilterControls
        {
            get
            {
                // Builds the tree when needed, then pulls every control's value into its plan
                // item, so each read of this property also runs GetValue on all controls.
                EnsureChildControls();
                UpdatePlanItemValue();
                return this._items;
            }
        }

        /// <summary>
        /// 获取或设置查询方案
        /// </summary>
        [Browsable(false)]
        public SearchPlanInfo SearchPlan
        {
            get
            {
                // Same sync as FilterControls, so the returned plan reflects what the user has
                // entered; SaveControlState relies on this.
                EnsureChildControls();
                UpdatePlanItemValue();
                return this._searchPlan;
            }
            set
            {
                // The reference is compared before the swap so SearchPlanChanged fires only for a
                // different object; assigning the same instance still forces a rebuild.
                var oldPlan = this._searchPlan;
                this._searchPlan = value;
                //重建控件树
                this.ChildControlsCreated = false;
                if (oldPlan != value)
                    this.OnSearchPlanChanged();
            }
        }

        /// <summary>
        /// 获取查询方案构成的SQLWhere语句
        /// </summary>
        public string SearchPlanSQLWhere
        {
            // Goes through the SearchPlan getter, so the SQL reflects the current control values.
            get { return this.SearchService.GetSearchPlanSQLWhere(this.SearchPlan); }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // The control renders as a div, which AddAttributesToRender decorates.
                return HtmlTextWriterTag.Div;
            }
        }

        public object DataSource
        {
            get
            {
                return this.SearchPlan;
            }
            set
            {
                // Anything that is not a SearchPlanInfo throws, including null, since a null value
                // fails the type test.
                if (!(value is SearchPlanInfo)) throw new InvalidOperationException("查询控件数据源类型不正确。");
                this.SearchPlan = value as SearchPlanInfo;
            }
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Needs a bound plan and is a no-op when the value is unchanged. Otherwise it
                // builds the tree and pushes the new state to every filter control.
                if (this._searchPlan == null)
                    throw new NotSupportedException("SearchPlan为空，不能设置Enabled。");
                if (value == base.Enabled) return;
                base.Enabled = value;
                EnsureChildControls();
                foreach (FilterControl ctrl in this._items)
                {
                    ctrl.Enabled = Enabled;
                }
            }
        }

        protected virtual void OnBeforeBindSearchPlan()
        {
            if (BeforeBindSearchPlan != null)
            {
                BeforeBindSearchPlan(this, EventArgs.Empty);
            }

        }

        protected virtual void OnAfterBindSearchPlan()
        {
            // Reads the Events list, which the custom add accessor fills, rather than a
            // field-backed delegate.
            var eventHandler = Events[EventAfterBindSearchPlan] as EventHandler;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);

        }

        protected virtual void OnPerRenderFilterControl()
        {
            if (this.PreRenderFilterControl != null)
                this.PreRenderFilterControl(this, EventArgs.Empty);
        }


        protected virtual void OnFilterSetChanged(FilterSetChangeEventArgs filterSetChangeEventArgs)
        {
            if (FilterSetChanged != null)
                FilterSetChanged(this, filterSetChangeEventArgs);
        }

        protected virtual void OnFilterSetChanging(FilterSetChangeEventArgs filterSetChangeEventArgs)
        {
            if (FilterSetChanging != null)
                FilterSetChanging(this, filterSetChangeEventArgs);
        }

        protected virtual void OnUpdatedCurrentPlan()
        {
            if (UpdatedCurrentPlan != null)
                UpdatedCurrentPlan(this, EventArgs.Empty);
        }

        protected virtual void OnUpdatingCurrentPlan()
        {
            if (UpdatingCurrentPlan != null)
                UpdatingCurrentPlan(this, EventArgs.Empty);
        }

        protected virtual void OnSearchPlanChanged()
        {

            // DataBind runs only when someone subscribes to SearchPlanChanged, so without a
            // subscriber IsSetDefaultValue is not refreshed from the new plan here.
            if (SearchPlanChanged != null)
            {
                this.DataBind();
                SearchPlanChanged(this, EventArgs.Empty);
            }

        }

        protected override void OnInit(EventArgs e)
        {
            // Required for SaveControlState and LoadControlState to be called at all.
            this.Page.RegisterRequiresControlState(this);
            this.Page.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
        }

        #region 样式

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "SearchPlanControl");
            // For example, HorizontalAlign.Center becomes "center".
            writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, this.Align.ToString().ToLower());
            if (this._searchPlan != null)
            {
                // Lets client code identify the search and plan from the root element.
                writer.AddAttribute("SearchName", this._searchPlan.SearchInfo.Name);
                writer.AddAttribute("PlanId", this._searchPlan.ID.ToString());
            }
        }

        #endregion

        #region 绘制

        /// <summary>
        /// 是否启用控件的资源加载
        /// </summary>
        public bool IsResourceRegisted
        {
            get
            {
                return isResourceRegisted;
            }
            set
            {
                isResourceRegisted = value;
                // Registers RootPath at most once per page. An ApplicationPath of "/app" gives
                // "/app/", while "/" stays "/".
                if (value && this.Page != null && !this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(string), "RootPath"))
                {
                    string rootPath = "/";
                    if (this.Page.Request.ApplicationPath != "/")
                    {
                        rootPath = this.Page.Request.ApplicationPath + "/";
                    }
                    this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "RootPath", "<script language='javascript'>window.RootPath = '" + rootPath + "';</script>");
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            //确保控件已被创建树
            this.EnsureChildControls();

            this.Page.ClientScript.IsClientScriptIncludeRegistered("VoucherDataTypeCheck");

            // 页面中如果未加控件则需要自动注入资源
            if (this.Page == null ||
                this.Page.GetType().GetProperty("IsResourceRegisted") == null ||
                !bool.Parse(this.Page.GetType().GetProperty("IsResourceRegisted").GetValue(this.Page, null).ToString()))
            {
                Utility.RegisterClientCSS(this.Page, "App_Themes/Ufida/SearchPlanControl.css", this.ResolveUrl("~/App_Themes/Ufida/SearchPlanControl.css"));

                // The common script include is skipped when this control's own IsResourceRegisted
                // is set.
                if (!this.IsResourceRegisted)
                    this.Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));

                string errorImageUrl = this.Page.ResolveUrl("~/App_Themes/Ufida/images/Controls/error.gif");
                // Publishes the error icon path as a global script variable.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), string.Empty, "; ErrorImageUrl='" + errorImageUrl + "';", true);

                // Registers the Ajax helper types the client uses for search calls.
                AjaxPro.Utility_RWS.RegisterTypeForAjaxNonDefaultScript(typeof(AjaxSearchHelp));
                Ufida.T.EAP.WebController.AjaxHelper.Register();
            }

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (this.isAutoValidation)
            {
                // Submission stops and window.SubmitStatement is set to false when the client
                // object's OnSubmitHandler returns false. Keying by ClientID lets several
                // instances each register.
                string validationScript = @"; if (!window['" + this.ClientID + @"'].OnSubmitHandler()){
                                window.SubmitStatement = false;
                                return false;
                        };";
                Page.ClientScript.RegisterOnSubmitStatement(
                    this.GetType(),
                    this.ClientID,
                    validationScript);
            }

            // Gives late AfterBindSearchPlan subscribers their call, since the bind itself
            // happened before they attached.
            if (repairAfterBindSearchPlanEvent != null)
            {
                repairAfterBindSearchPlanEvent(this, EventArgs.Empty);
            }


            // Base PreRender runs first, so children are pre-rendered before the layout provider
            // arranges them.
            base.OnPreRender(e);

            if (this._searchPlan != null)
                EnsureControlWidth(this._searchPlan.SearchPlanItems);

            this.LayoutProvider.ApplyLayout(this);
        }
        bool isResourceRegisted;

        protected override void RenderContents(HtmlTextWriter output)
        {
            // At design time a fixed sample table replaces the real children.
            if (this.DesignMode)
            {
                this.RenderForDesignMode(output);
            }
            else
            {
                // Raised just before the children render, so handlers can still adjust filter
                // controls.
                OnPerRenderFilterControl();

                base.RenderContents(output);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The script is written after the closing div, so its getElementById lookups find the
            // rendered element.
            base.Render(writer);
            RenderCreateClientObjScript(writer);
        }

        #endregion

        #region 查询方案绑定

        /// <summary>
        /// 初始化控件中的子控件。子类应该重写此方法，以创建组合控件并向控件的 System.Web.UI.Control.Controls 集合添加子控件。
        /// </summary>
        protected override void CreateChildControls()
        {

            this.CreateControlHierarchy();
        }


        public override void DataBind()
        {
            if (this._searchPlan != null)
            {
                // System plans put the controls into default-value mode; this must happen before
                // base.DataBind so the flag is ready when children bind.
                this.IsSetDefaultValue = this._searchPlan.IsSystem;
            }
            base.DataBind();

        }



        #endregion


        #region 公开方法

        /// <summary>
        /// 将当前控件绑定的查询方案保存到当前用户私有方案中。
        /// </summary>
        public virtual void SetAsCurrentPlan()
        {
            if (this._searchPlan != null)
            {
                // Syncs control values into the plan before the plan is handed to the service.
                this.UpdatePlanItemValue();

                this.OnUpdatingCurrentPlan();

                // Passes a clone to the service rather than the bound instance.
                var randomNPlan = this._searchPlan.Clone() as SearchPlanInfo;
                this.SearchService.SetCurrentSearchPlan(randomNPlan);

                this.OnUpdatedCurrentPlan();
            }
        }

        /// <summary>
        /// 通过过滤条件控件的值更新查询方案的值
        /// </summary>
        public virtual void UpdatePlanItemValue()
        {
            // Works on _items as they stand and does not build the tree, so before child creation
            // the list can be empty and nothing happens.
            foreach (FilterControl filterControl in this._items)
            {
                filterControl.GetValue();
            }

        }

        /// <summary>
        /// 清除过滤条件控件的值
        /// </summary>
        public void ClearFilterControlValue()
        {
            // The tree is ensured first so the loop sees the filter controls.
            this.EnsureChildControls();
            foreach (FilterControl item in this._items)
            {
                item.ClearValue();
            }
        }

        /// <summary>
        /// 设置过滤条件控件的默认值
        /// </summary>
        public void SetFilterControlDefaultValue()
        {
            // The tree is ensured first so the loop sees the filter controls.
            this.EnsureChildControls();
            foreach (FilterControl item in this._items)
            {
                item.SetDefaultValue();
            }
        }

        #endregion

        #endregion


        private void RenderForDesignMode(HtmlTextWriter writer)
        {
            // Static placeholder markup shown only in the designer.
            string demoRender = @"<table style='width: 400px;height: 240px;' align='center'>
            <tr>
                <td style='height: 25px;' align='right'>
                    查询条件1</td>
                <td style='height: 25px;' align='left'>
                    <input name='Text1' style='width: 169px' type='text'/></td>
            </tr>
            <tr>
                <td style='height: 25px;' align='right'>
                    查询条件2</td>
                <td style='height: 25px;' align='left'>
                    <input name='Text1' style='width: 169px' type='text'/></td>
            </tr>
            <tr>
                <td style='height: 25px;' align='right'>
                    查询条件3</td>
                <td style='height: 25px;' align='left'>
                    <input name='Text1' style='width: 169px' type='text'/></td>
            </tr>
           </table>";
            writer.Write(demoRender);
        }

        #region 控件状态保存
        SessionControlStatePersister _sessionStatePersister;

        protected SessionControlStatePersister SessionStatePersister
        {
            get
            {
                // Created on first use and bound to this control.
                if (_sessionStatePersister == null)
                {
                    _sessionStatePersister = new SessionControlStatePersister(this);
                }

                return _sessionStatePersister;
            }
        }

        protected override object SaveControlState()
        {
            // The whole state array goes into session; only its key is returned and written into
            // the page's control state.
            object savedState = base.SaveControlState();
            object[] state = new object[10];
            state[0] = savedState;

            // Uses the getter, so the saved plan includes the values currently entered.
            state[1] = this.SearchPlan;
            state[2] = this.filterSetPage;
            state[3] = this.isFillRowForBetween;
            state[4] = this.align;
            state[5] = this.isAutoValidation;
            state[6] = this.filterSetCacheId;
            state[7] = this._OnInited;
            // The field-to-ID map is saved so filter control IDs stay identical across postbacks.
            state[8] = this.fcIdMapping;
            state[9] = this.menuCode;

            // The key is created once. LoadControlState restores it on postback, so the same
            // session slot is reused.
            if (string.IsNullOrEmpty(this.stateKey))
            {
                this.stateKey = SessionControlStatePersister.CreateStateKey();
            }


            this.SessionStatePersister.Save(this.stateKey, state);

            return this.stateKey;
        }

        /// <summary>
        /// 加载控件状态
        /// </summary>
        /// <param name="savedState"></param>
        protected override void LoadControlState(object savedState)
        {
            this.stateKey = (string)savedState;

            object[] state = this.SessionStatePersister.Load(this.stateKey) as object[];

            // If the session entry is gone, nothing is restored and the fields keep their
            // defaults.
            if (state == null)
                return;

            base.LoadControlState(state[0]);

            // Workflow plans are reloaded from the service by ID; other plans use the session
            // copy. Both go through the SearchPlan setter, which marks the tree for rebuild.
            if (state[1] != null && ((SearchPlanInfo)state[1]).SearchStyle == SearchStyle.Workflow)
            {
                SearchPlan = SearchService.GetSearchPlanInfoByID(((SearchPlanInfo)state[1]).ID.ToString());
            }
            else
            {
                SearchPlan = state[1] as SearchPlanInfo;
            }
            // Each slot is applied only when non-null, so missing values leave the current field
            // values in place.
            if (state[2] != null)
                this.filterSetPage = (string)state[2];
            if (state[3] != null)
                this.isFillRowForBetween = (bool)state[3];
            if (state[4] != null)
                this.align = (HorizontalAlign)state[4];
            if (state[5] != null)
                this.isAutoValidation = (bool)state[5];
            if (state[6] != null)
                this.filterSetCacheId = (string)state[6];
            if (state[7] != null)
                this._OnInited = (string)state[7];
            if (state[8] != null)
                this.fcIdMapping = (Hashtable)state[8];
            if (state[9] != null)
                this.menuCode = (string)state[9];
        }

        #endregion

        private void EnsureControlWidth(SearchPlanItemCollection list)
        {
        }

        #region 查询方案附加属性的绘制

        /// <summary>
        /// 生成fieldName的唯一字符串.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        protected string GenerateFcId(string fieldName)
        {
            // Input has the form "FieldName~ID"; only the part after the tilde is used as the key.
            string fname = fieldName.Split('~')[0];
            string fid = fieldName.Split('~')[1];

            var searchType = _searchPlan.SearchStyle;
            // IDs are handed out in order of first appearance. Plan item IDs 5, 9, 5 map to fc1,
            // fc2, fc1, and the saved map keeps these IDs stable between requests.
            object fcid = fcIdMapping[fid];
            if (fcid == null)
            {
                fcid = "fc" + (fcIdMapping.Count + 1).ToString();
                fcIdMapping.Add(fid, fcid);
            }

            return fcid.ToString();
        }

        Hashtable fcIdMapping = new Hashtable();

        #endregion

        #region 布局

        ISearchItemLayoutProvider layoutProvider;
        bool settedLayoutColumns;
        int layoutColumns = 1;
        bool settedLayoutStyle;
        ItemLayoutStyle layoutStyle = ItemLayoutStyle.Vertival;
        HorizontalAlign align = HorizontalAlign.Left;
        /// <summary>
        /// The provider is chosen once, from LayoutStyle at first access; later LayoutStyle changes
        /// do not replace it.
        /// </summary>
        private ISearchItemLayoutProvider LayoutProvider
        {
            get
            {
                if (layoutProvider == null)
                {
                    switch (this.LayoutStyle)
                    {
                        case ItemLayoutStyle.Horizion:
                            layoutProvider = new SearchItemHorizontalLayoutProvider();
                            break;
                        case ItemLayoutStyle.Vertival:
                            layoutProvider = new SearchItemVerticalLayoutProvider();
                            break;
                        case ItemLayoutStyle.Flow:
                            layoutProvider = new SearchItemFlowLayoutProvider();
                            break;
                        default:
                            layoutProvider = new SearchItemVerticalLayoutProvider();
                            break;
                    }
                }
                return layoutProvider;
            }
        }
        #endregion

        #region 私有方法

        #region  控件树构建

        /// <summary>
        /// 构建控件树
        /// </summary>
        protected void CreateControlHierarchy()
        {
            // Without a plan no children are built; a plan with a null item collection throws.
            if (_searchPlan == null)
                return;

            var plan = _searchPlan.SearchPlanItems;
            if (plan == null)
                throw new Exception("数据源异常。");

            // Clears previous children and controls so a rebuild starts from an empty tree.
            this.Controls.Clear();

            this._items.Clear();

            this.OnBeforeBindSearchPlan();


            // The filter set is applied before sorting so added items take part in the sort.
            this.EnsureConfigFilterSet();


            if (_searchPlan.SearchStyle != SearchStyle.Workflow)
            {
                //排序                
                plan.Sort((x, y) =>
                {
                    if (x.OrderNum == y.OrderNum)
                    {
                        return x.SearchItem.FieldTitle.CompareTo(y.SearchItem.FieldTitle);
                    }
                    return x.OrderNum.CompareTo(y.OrderNum);
                });
            }

            // Tab indexes start at 30 and rise by one for each control actually created.
            short tabIndex = 30;


            foreach (SearchPlanItem spi in plan)
            {
                // System items and items that cannot be filtered never get a control.
                if (spi.SearchItem.IsSystem)
                    continue;

                if (!spi.SearchItem.CanFilterSearch) continue;
                // In simple-search mode, a non-simple item is still shown when any of its begin or
                // end values or texts is non-empty.
                if (_searchPlan.IsSimpleSearch)
                {
                    if (!spi.IsSimpleSearchItem &&
                        string.IsNullOrEmpty((spi.BeginValue)) && string.IsNullOrEmpty((spi.BeginText)) &&
                        string.IsNullOrEmpty((spi.EndValue)) && string.IsNullOrEmpty(spi.EndText))
                        continue;
                }

                //仅当查询方案控件过滤条件发生更改时,设置默认值并重新保存!!!
                var isSetDefaultValue = this.IsSetDefaultValue;
                // Items added by ConfigFilterSet carry IsAddItem and always start with default
                // values. The marker is removed so later rebuilds fall back to the control-wide
                // setting.
                if (spi.Attributes.ContainsKey("IsAddItem"))
                {
                    isSetDefaultValue = true;
                    spi.Attributes.Remove("IsAddItem");
                }

                FilterControl ctrl = FilterControlUtility.CreateFilterControl(spi);
                ctrl.IsSetDefaultValue = isSetDefaultValue;
                ctrl.PlandStyle = this._searchPlan.SearchStyle;

                ctrl.TabIndex = tabIndex++;
                // The plan item ID after the tilde drives the generated ID; a null ID yields an
                // empty key.
                ctrl.ID = this.GenerateFcId(spi.SearchItem.FieldName + "~" + spi.ID?.ToString());

                if (this._searchPlan.SearchStyle == SearchStyle.Workflow)
                {
                    // Workflow items get hover handlers that call page-level client functions by
                    // control ID.
                    ctrl.Attributes.Add("onmouseover", "moeronmouseover('" + ctrl.ID + "')");
                    ctrl.Attributes.Add("onmouseout", "moeronmouseout('" + ctrl.ID + "')");
                }
                this._items.Add(ctrl);
            }



            //控件布局，可由控件自己实现
            itemContainer = this.LayoutProvider.AddControls(_items, this);

            // The container type must carry ViewStateModeByIdAttribute, or NotSupportedException
            // is thrown.
            ValidatedContainerControl(itemContainer);
            this.Controls.Add(itemContainer);

            // Raised after the container is in place, so handlers see the finished tree.
            this.OnAfterBindSearchPlan();
            CreateDefaultDropDownPanel();
        }

        /// <summary>
        /// Rejects any layout container whose type lacks ViewStateModeByIdAttribute.
        /// </summary>
        private void ValidatedContainerControl(Control ctrl)
        {
            var attrObj = Attribute.GetCustomAttribute(ctrl.GetType(), typeof(ViewStateModeByIdAttribute));
            if (attrObj == null)
                throw new NotSupportedException();
        }

        /// <summary>
        /// 创建默认的参照下拉框
        /// </summary>
        private void CreateDefaultDropDownPanel()
        {
            // The drop-down list, grid and calculator are shared page-level controls found by
            // fixed IDs. They are created and added to the form only when missing, so several
            // instances reuse one of each. Without a form, a new control is created but not added.
            this.dropDownComboList = this.Page.FindControl("DropDownComboList") as DropDownComboList;
            var formCtrl = this.Page.Form;
            if (this.dropDownComboList == null)
            {
                this.dropDownComboList = new DropDownComboList();
                this.dropDownComboList.ID = "DropDownComboList";
                if (formCtrl != null)
                    formCtrl.Controls.Add(this.dropDownComboList);
            }

            this.dropDownGrid = this.Page.FindControl("DropDownGrid") as DropDownGrid;
            if (this.dropDownGrid == null)
            {
                this.dropDownGrid = new DropDownGrid();
                this.dropDownGrid.ID = "DropDownGrid";
                if (formCtrl != null)
                    formCtrl.Controls.Add(this.dropDownGrid);
            }

            this.calc = this.Page.FindControl("Calculator") as Calculator;
            if (this.calc == null)
            {
                this.calc = new Calculator();
                this.calc.ID = "Calculator";
                if (formCtrl != null)
                    formCtrl.Controls.Add(this.calc);
            }
            //set RefDropDownFields
            SetRefDropDownFields();
        }

        private void SetRefDropDownFields()
        {
            // Starts from the always-present fields. Each entry is kept wrapped in commas so
            // IndexOf matches whole names.
            string fields = ",ID,Code,Name,";
            foreach (FilterControl filterControl in this.FilterControls)
            {
                if (filterControl is FilterRefComboBox || filterControl is FilterMultiRefTextBox)
                {
                    if (filterControl.SearcherControl1 != null)
                    {
                        if (!(filterControl.SearcherControl1 is RefComboBox || filterControl.SearcherControl1 is MultiRefTextBox))
                            continue;
                        string fs = filterControl is FilterRefComboBox
                                        ? (filterControl.SearcherControl1 as RefComboBox).RefDropDownFields
                                        : (filterControl.SearcherControl1 as MultiRefTextBox).RefDropDownFields;
                        if (!string.IsNullOrEmpty(fs))
                            foreach (string s in fs.Split(','))
                            {
                                // Each spec reads "name:...:...:...:p4:p5". A name is skipped when
                                // it already appears bare or with options, in its own form or with
                                // underscores turned into dots.
                                string[] vals = s.Split(':');

                                string f = vals[0];
                                if (fields.IndexOf("," + f + ",") < 0 && fields.IndexOf("," + f + ":") < 0 && fields.IndexOf("," + f.Replace("_", ".") + ",") < 0 && fields.IndexOf("," + f.Replace("_", ".") + ":") < 0)
                                {
                                    // For "Dept_Name:a:b:c:W:H", the text "Dept_Name:W:H," is
                                    // appended when neither Dept_Name nor Dept.Name is present
                                    // yet.
                                    if (vals.Length > 4)
                                        f += ":" + vals[4];
                                    if (vals.Length > 5)
                                        f += ":" + vals[5];
                                    f += ",";
                                    fields += f;
                                }
                            }
                    }
                }
            }
            // Drops the leading and trailing comma, for example giving
            // "ID,Code,Name,Dept_Name:W:H".
            dropDownGrid.AllRefDropDownFields = fields.Substring(1, fields.Length - 2);
        }

        /// <summary>
        /// 确保提交的虑设已应用到查询方案，并保持虑设缓存标识
        /// </summary>
        protected void EnsureConfigFilterSet()
        {
            // The posted hidden field takes priority; the filterSet query value is used only when
            // nothing was posted.
            string cacheId = this.Page.Request.Form[this.UniqueID + "$filterSetCacheId"];
            if (string.IsNullOrEmpty(cacheId))
                cacheId = this.Page.Request.QueryString["filterSet"];

            if (!string.IsNullOrEmpty(cacheId))
            {
                // A filter set is applied only when its key differs from the last one applied,
                // except workflow plans, which apply it every time.
                if (cacheId != this.filterSetCacheId || this._searchPlan.SearchStyle == SearchStyle.Workflow)
                {
                    this.ConfigFilterSet(cacheId);
                    this.filterSetCacheId = cacheId;
                }
            }

            // The hidden field is created once and re-added after a rebuild clears Controls. Its
            // value carries the applied key to the next postback.
            if (this.filterSetCacheIdHiddenField == null)
            {
                this.filterSetCacheIdHiddenField = new HtmlInputHidden();
                this.filterSetCacheIdHiddenField.ID = "filterSetCacheId";
            }

            if (!this.Controls.Contains(this.filterSetCacheIdHiddenField))
                this.Controls.Add(this.filterSetCacheIdHiddenField);

            this.filterSetCacheIdHiddenField.Value = this.filterSetCacheId;
        }

        /// <summary>
        /// 按虑设调整查询方案的过滤条件项
        /// </summary>
        /// <param name="filterSetCacheId"></param>
        protected void ConfigFilterSet(string filterSetCacheId)
        {
            Ufida.T.EAP.DataStruct.SystemVo.FilterInfo.FilterParameter(filterSetCacheId);

            // The first Changing call goes out before any new items are known.
            FilterSetChangeEventArgs args = new FilterSetChangeEventArgs();
            this.OnFilterSetChanging(args);

            if (filterSetCacheId.IndexOf("itemids=") > -1)
            {
                // Assumes the key begins with "itemids=", whose 8 characters are cut off;
                // "itemids=12,15" gives "12,15".
                string itemIds = filterSetCacheId.Substring(8);
                if (itemIds != string.Empty && itemIds.Length > 0 && this._searchPlan.SearchStyle == SearchStyle.Workflow)
                {
                    string[] ids = itemIds.Split(',');
                    // New items are numbered after the existing count: with 4 items, the two new
                    // ones get OrderNum 5 and 6. Their IDs are 0, -1, and so on. Only workflow
                    // plans take this path.
                    int orderNum = this._searchPlan.SearchPlanItems.Count;
                    for (int i = 0; i < ids.Length; i++)
                    {
                        SearchPlanItem planItem = new SearchPlanItem();
                        planItem.ID = i * -1;
                        planItem.PlanID = this._searchPlan.ID.ToString();
                        planItem.SearchItem = this.SearchService.GetSearchItemByID(ids[i]);
                        planItem.BeginText = planItem.SearchItem.BeginDefaultText;
                        planItem.BeginValue = planItem.SearchItem.BeginDefault;
                        planItem.EndText = planItem.SearchItem.EndDefaultText;
                        planItem.EndValue = planItem.SearchItem.EndDefault;
                        if (planItem.SearchItem.CtrlInfo.PrefixCheckCtrlStyle != PrefixCheckCtrlStyle.None)
                            planItem.Selected = planItem.SearchItem.CtrlInfo.PrefixCheckCtrlDefaultValue;

                        orderNum++;
                        planItem.OrderNum = orderNum;

                        if (!planItem.Attributes.ContainsKey("IsAddItem"))
                            planItem.Attributes.Add("IsAddItem", true);
                        else
                            planItem.Attributes["IsAddItem"] = true;

                        this._searchPlan.SearchPlanItems.Add(planItem);
                    }
                }
                // The cache entry is removed whether or not items were added.
                this._cacheHelper.RemoveFromCache(filterSetCacheId);
            }
            else
            {
                try
                {
                    SimpleSearchItemCollection filterSetItems = this._cacheHelper.GetFromCache(filterSetCacheId) as SimpleSearchItemCollection;
                    // When nothing is cached, the method returns early; the finally still clears
                    // the key, but FilterSetChanged is not raised.
                    if (filterSetItems == null)
                        return;

                    args.NewFilterSetItems = filterSetItems;
                    // Raised a second time, now carrying the new item collection.
                    this.OnFilterSetChanging(args);

                    // Iterates backwards so removing an item does not shift the unvisited indexes.
                    // Hidden items are dropped, visible ones take the filter-set order, and items
                    // absent from the set are left alone.
                    for (int i = this._searchPlan.SearchPlanItems.Count - 1; i >= 0; i--)
                    {
                        SearchPlanItem planItem = this._searchPlan.SearchPlanItems[i];
                        SimpleSearchItem simpleItem = filterSetItems[planItem.SearchItem.ID.ToString()];
                        if (simpleItem != null)
                        {
                            if (!simpleItem.Visible)
                                this._searchPlan.SearchPlanItems.Remove(planItem);
                            else
                                planItem.OrderNum = simpleItem.OrderNum;
                        }
                    }

                    // New items are collected separately and appended after the loop, so the Find
                    // checks run only against the items that were already present.
                    SearchPlanItemCollection newItems = new SearchPlanItemCollection();
                    SearchPlanItemCollection existingItems = this._searchPlan.SearchPlanItems;
                    for (int i = filterSetItems.Count - 1; i >= 0; i--)
                    {
                        SimpleSearchItem ssi = filterSetItems[i];
                        if (!ssi.Visible)
                            continue;

                        SearchPlanItem planItem = existingItems.Find(spi => spi.SearchItem.ID.ToString().ToLower().Equals(ssi.ItemID.ToString().ToLower()));
                        if (planItem != null)
                            continue;

                        // A plan item stored by the service is reused with Selected cleared;
                        // otherwise a fresh item is built from the search item's defaults.
                        planItem = this.SearchService.GetSearchPlanItemBySearchItemId(this._searchPlan.ID.ToString(), ssi.ItemID);
                        if (planItem != null)
                        {
                            planItem.Selected = false;
                        }
                        else
                        {
                            planItem = new SearchPlanItem();
                            // A negative index-based ID marks items that have no stored record.
                            planItem.ID = i * -1;
                            planItem.PlanID = this._searchPlan.ID.ToString();
                            planItem.SearchItem = this.SearchService.GetSearchItemByID(ssi.ItemID);
                            planItem.BeginText = planItem.SearchItem.BeginDefaultText;
                            planItem.BeginValue = planItem.SearchItem.BeginDefault;
                            planItem.EndText = planItem.SearchItem.EndDefaultText;
                            planItem.EndValue = planItem.SearchItem.EndDefault;
                            if (planItem.SearchItem.CtrlInfo.PrefixCheckCtrlStyle != PrefixCheckCtrlStyle.None)
                                planItem.Selected = planItem.SearchItem.CtrlInfo.PrefixCheckCtrlDefaultValue;
                        }

                        planItem.OrderNum = ssi.OrderNum;

                        // Marks the item so CreateControlHierarchy applies default values to its
                        // control.
                        if (!planItem.Attributes.ContainsKey("IsAddItem"))
                            planItem.Attributes.Add("IsAddItem", true);
                        else
                            planItem.Attributes["IsAddItem"] = true;

                        newItems.Add(planItem);
                    }

                    foreach (SearchPlanItem item in newItems)
                    {
                        this._searchPlan.SearchPlanItems.Add(item);
                    }
                }
                finally
                {
                    this._cacheHelper.RemoveFromCache(filterSetCacheId);
                }
            }

            this.OnFilterSetChanged(args);

            // Persists the order of every filter-set item via the service. In the itemids branch
            // this list stays null unless a handler sets it.
            if (args.NewFilterSetItems != null)
            {
                foreach (SimpleSearchItem item in args.NewFilterSetItems)
                {
                    if (this._searchPlan != null)
                        this.SearchService.SearchPlanItemForOrderUpdate(this._searchPlan.ID.ToString(), item.ItemID, item.OrderNum);
                }
            }
        }
        #endregion


        #endregion

        #region ClientObj 内容初始化

        /// <summary>
        /// 呈现JS脚本创建客户端对象的脚本
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            // Stores the plan in the cache under a key derived from its ID, presumably so later
            // requests can retrieve it.
            var planId = string.Empty;
            if (this._searchPlan != null)
            {
                planId = _searchPlan.ID.ToString();
                _cacheHelper.SetToCache(_cacheHelper.GetCacheKey(planId), _searchPlan);
                Log.Warn(string.Format("RenderCreateClientObjScript缓存查询方案,SearchPlanId:{0},CacheId:{1}", _searchPlan.ID, _cacheHelper.GetCacheKey(planId)));
            }

            StringBuilder fcIdSb = new StringBuilder();
            StringBuilder initScript = new StringBuilder();

            if (this.FilterControls != null && this.FilterControls.Count > 0)
            {
                foreach (FilterControl fc in this.FilterControls)
                {
                    if (fc.Visible)
                        fcIdSb.Append("window['" + fc.ClientID + "'],");
                }

                foreach (FilterControl fc in this.FilterControls)
                {
                    if (fc.Visible)
                    {
                        // The field name is emitted as a quoted, escaped JS string so client code
                        // can look up each control by field name.
                        initScript.Append("window['" + this.ClientID + "'].FilterControls[" + HttpUtility.JavaScriptStringEncode(fc.PlanItem.SearchItem.FieldName, true) + "] = window['" + fc.ClientID + "'];");
                        initScript.Append("window['" + fc.ClientID + "'].Owner = window['" + this.ClientID + "'];");
                    }
                }
            }
            StringBuilder rs = new StringBuilder();
            // The produced script has the form window[id]=(new
            // SearchPlanControl()).loadFromJSON({...}); followed by the per-control wiring and
            // window[id].Init();.
            rs.Append("window['" + this.ClientID + "']=(new SearchPlanControl()).loadFromJSON({");
            AddJsonAttributes(rs);
            // Every JSON entry ends with a comma, so the last one is trimmed before the object is
            // closed.
            if (rs[rs.Length - 1] == ',') rs.Remove(rs.Length - 1, 1);
            rs.Append("});");
            rs.Append(initScript.ToString());
            rs.Append("window['" + this.ClientID + "'].Init();");
            writer.Write("<script type=\"text/javascript\">" + rs.ToString() + "</script>");
        }

        /// <summary>
        /// Appends "key:value," entries to the client JSON; an override that adds entries should
        /// also end each with a comma.
        /// </summary>
        protected virtual void AddJsonAttributes(StringBuilder jsonSb)
        {
            var planId = string.Empty;
            if (this._searchPlan != null)
            {
                planId = _searchPlan.ID.ToString();
                _cacheHelper.SetToCache(_cacheHelper.GetCacheKey(planId), _searchPlan);
                Log.Warn(string.Format("AddJsonAttributes缓存查询方案,SearchPlanId:{0},CacheId:{1}", _searchPlan.ID, _cacheHelper.GetCacheKey(planId)));
            }

            StringBuilder fcIdSb = new StringBuilder();
            StringBuilder initScript = new StringBuilder();

            if (this.FilterControls != null && this.FilterControls.Count > 0)
            {
                foreach (FilterControl fc in this.FilterControls)
                {
                    if (fc.Visible)
                        fcIdSb.Append("window['" + fc.ClientID + "'],");
                }

                foreach (FilterControl fc in this.FilterControls)
                {
                    if (fc.Visible)
                    {
                        initScript.Append("window['" + this.ClientID + "'].FilterControls[" + ToJsString(fc.PlanItem.SearchItem.FieldName) + "] = window['" + fc.ClientID + "'];");
                        initScript.Append("window['" + fc.ClientID + "'].Owner = window['" + this.ClientID + "'];");
                    }
                }
            }

            jsonSb.Append("IsAutoValidation:" + this.IsAutoValidation.ToString().ToLower() + ",");
            jsonSb.Append("innerValidationFlag:" + this.IsAutoValidation.ToString().ToLower() + ",");
            jsonSb.Append("DomElement:document.getElementById('" + this.ClientID + "'),");
            jsonSb.Append("FilterSetHiddenField:" + (this.filterSetCacheIdHiddenField == null ? "null," : "document.getElementById('" + this.filterSetCacheIdHiddenField.ClientID + "'),"));
            // Sends the session state key so the client can refer to this control's saved state.
            jsonSb.Append(string.Format("StateKey:'{0}',", string.IsNullOrEmpty(this.stateKey) ? string.Empty : this.stateKey));
            jsonSb.Append("SearchName:" + (this._searchPlan == null ? "null," : HttpUtility.JavaScriptStringEncode(this._searchPlan.SearchInfo.Name, true) + ","));
            jsonSb.Append("PlanId:" + (this._searchPlan == null ? "null," : "'" + this._searchPlan.ID.ToString() + "',"));
            // Sent as a quoted "True" or "False", since bool.ToString is not lowercased here.
            jsonSb.Append("IsShowExpression:" + (this._searchPlan == null ? "null," : "'" + this._searchPlan.IsShowExpression.ToString() + "',"));
            jsonSb.Append("Expression:" + (this._searchPlan == null ? "null," : (this._searchPlan.Expression == null ? "null," : HttpUtility.JavaScriptStringEncode(this._searchPlan.Expression, true) + ",")));
            jsonSb.Append("IsSystemPlan:" + (this._searchPlan == null ? "false," : this._searchPlan.IsSystem.ToString().ToLower() + ","));
            // The dynamic relsasemenu value is sent encoded when present; otherwise the string
            // 'false' is sent.
            string relsasemenu = null;
            if (this._searchPlan != null && this._searchPlan.GetDynamicFieldValue("relsasemenu") != null)
            {
                relsasemenu = this._searchPlan.GetDynamicFieldValue("relsasemenu").ToString();
                jsonSb.Append("RelsaseMenu:" + HttpUtility.JavaScriptStringEncode(relsasemenu, true) + ",");
            }
            else
            {
                jsonSb.Append("RelsaseMenu:'" + "false" + "',");
            }

            if (this._searchPlan != null && this._searchPlan.SearchStyle == SearchStyle.Workflow)
            {
                // Workflow plans open the reference page instead, restricted to this search's
                // non-system items. %25 is the URL encoding of %, so the LIKE pattern survives the
                // query string.
                jsonSb.Append("FilterSetPage:\"" + this.ResolveUrl("~/CommonPage/RefPage.aspx") + "?refPopXml=true&Action=ShowRefPage&refObject=SearchItem&refDataSource=RefSearchItemDTO&refIsMultiMode=true&refAddButtonVisible=false&refCategoryTreeVisible=false&refContinuumSelectButtonVisible=false&refBussCode=&refMaxCount=20&RefPopDisplayIncludeStop=false&refWhere=:SearchItem.searchid='" + this._searchPlan.SearchInfo.ID.ToString() + "' and SearchItem.isSystem=0 and (SearchItem.ItemType ='' or SearchItem.ItemType is null or SearchItem.ItemType like '%25workflow%25')\",");
            }
            else
            {
                // For example, planId 7, menuCode M1 and dmc D2 give
                // "...?planId=7&AllowReStoreFilterSet=False&mc=M1,D2". Without a plan, only planId
                // is added.
                if (string.IsNullOrEmpty(dmc))
                {
                    jsonSb.Append("FilterSetPage:" + HttpUtility.JavaScriptStringEncode(this.ResolveUrl(this.FilterSetPage) + "?planId=" + planId
                                  + (this._searchPlan == null ? "" : "&AllowReStoreFilterSet=" + this.AllowReStoreFilterSet.ToString() + "&mc=" + menuCode), true) + ",");
                }
                else
                {
                    jsonSb.Append("FilterSetPage:" + HttpUtility.JavaScriptStringEncode(this.ResolveUrl(this.FilterSetPage) + "?planId=" + planId
                                  + (this._searchPlan == null ? "" : "&AllowReStoreFilterSet=" + this.AllowReStoreFilterSet.ToString() + "&mc=" + menuCode + "," + dmc), true) + ",");
                }
            }

            jsonSb.Append("OnInited:" + HttpUtility.JavaScriptStringEncode(this._OnInited, true) + ",");
            jsonSb.Append("SqlWhereHandler:'" + this.ResolveUrl("~/CommonPage/SearchFilter/SearchSqlWhereHandler.aspx") + "',");
            // The literal {eventArgument} is placed where the postback argument goes.
            jsonSb.Append("PostBackClientString:\"" + this.Page.ClientScript.GetPostBackEventReference(this, "{eventArgument}") + "\",");
            // Lists only visible filter controls, with the trailing comma removed.
            jsonSb.Append("FilterControls:[" + fcIdSb.ToString().TrimEnd(',') + "],");
        }

        /// <summary>
        /// 将字符串转换为带引号的JS字符串
        /// </summary>
        /// <param name="jsString"></param>
        /// <returns></returns>
        public static string ToJsString(string jsString)
        {
            // Wraps the text in quotes with JS escaping via AjaxPro.
            return AjaxPro.JavaScriptUtil.QuoteString(jsString);
        }

        /// <summary>
        /// 获取控件所需的脚本资源
        /// </summary>
        /// <returns></returns>
        public IList<ViewResourceReference> GetScriptFiles()
        {
            List<ViewResourceReference> scriptFiles = new List<ViewResourceReference>();
            ViewResourceReference commonJs = new ViewResourceReference();
            // A single resource entry whose path and name carry the TS timestamp.
            commonJs.Path = "v/s/CommonJS.js?t=" + TS;
            commonJs.Index = 1;
            commonJs.Name = "v.s.CommonJS.js?t=" + TS;
            commonJs.Group = "SearchPlanControl";
            scriptFiles.Add(commonJs);
            return scriptFiles;
        }

        #endregion

        #region 私有成员

        SearchPlanInfo _searchPlan;
        DropDownComboList dropDownComboList;
        DropDownGrid dropDownGrid;
        Calculator calc;
        bool isAutoValidation = false;
        bool isEnsureControlWidth;

        #region 虑设状态保持

        /// <summary>
        /// Key of the filter set last applied, kept in control-state slot 6 so the same set is not
        /// applied again.
        /// </summary>
        string filterSetCacheId;

        /// <summary>
        /// Session key under which SaveControlState stores the state array.
        /// </summary>
        protected string stateKey;

        HtmlInputHidden filterSetCacheIdHiddenField;

        /// <summary>
        /// 虑设变更是否重新保存
        /// </summary>
        bool allowReStoreFilterSet;
        
        #endregion

        /// <summary>
        /// Sent as the mc value of the filter-set page URL; kept in control-state slot 9.
        /// </summary>
        internal string menuCode = string.Empty;
        /// <summary>
        /// When non-empty, appended after a comma to mc in the filter-set page URL; it is not part
        /// of the saved control state.
        /// </summary>
        public string dmc = string.Empty;

        #endregion

        ISearchService searchSvr;

        /// <summary>
        /// The container returned by the layout provider in the last rebuild.
        /// </summary>
        WebControl itemContainer;
        readonly ILog Log = LogManager.GetLogger("SearchPlanControl");
        /// <summary>
        /// 默认情况下是否设置查询界面过滤条件控件的默认值
        /// </summary>
        bool _IsSetDefaultValue = false;
    }
}
