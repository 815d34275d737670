/*
 * Builds a composite search web control that renders as a div holding a table. The first row pairs
 * a fixed-width panel containing a SearchPlanManager with a second panel containing a TabStrip and
 * MultiPage, and the first tab page hosts the SearchPlanControl. The second row holds the footer
 * template container, which is data-bound again whenever the manager raises SearchPlanSelected.
 * TabPageCollection keeps the strip's tabs and the MultiPage's page views in step through
 * AddTabPageItem, RemoveTabPageItem and ClearTabPageItem, so tabs must only be added after the
 * child hierarchy exists. Render writes the markup followed by a script that creates and
 * initialises the client-side object. A designer, a footer container and a flow layout provider
 * for filter items support the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using System.Text;
using System.Web;
using System.Web.UI.Design;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.DTO;
using Lanmeria.EAP.TSystem.Web;
namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// ParseChildren(true) makes inner markup populate properties, such as the TabPages inner
    /// property, rather than becoming child controls; PersistChildren(false) matches that when the
    /// designer saves markup.
    /// </summary>
    [ToolboxData("<{0}:AdvancedSearchControl runat=server></{0}:AdvancedSearchControl>")]
    [Designer(typeof(AdvancedSearchControlDesigner))]
    [PersistChildren(false)]
    [ParseChildren(true)]
    public class AdvancedSearchControl : WebControl, IParserAccessor
    {
        public AdvancedSearchControl()
        {

        }
        /// <summary>
        /// Holds the client handler name so that a value set before the TabStrip exists can still
        /// be copied onto it when the strip is created.
        /// </summary>
        string clientTabSelected = string.Empty;
        [Category("行为")]
        [Description("客户端事件，查询组件加载完后触发。")]
        [DefaultValue(typeof(string), "")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string OnInited
        {
            get
            {
                return _OnInited;
            }
            set
            {
                _OnInited = value;
            }
        }
        string _OnInited = string.Empty;
        private SearchPlanManager planManager;
        private SearchPlanControl planControl;
        private ISearchService searchSvr;
        private TabPageCollection tabPageItems;
        private Ufida.T.EAP.WebControls.TabStrip TabStrip;
        private Ufida.T.EAP.WebControls.MultiPage MultiPage;
        private TabPage SearchPlanControlPageItem;
        private Panel radPanePlanTree;
        private Panel radPanePlanCtrl;
        /// <summary>
        /// 方案名称
        /// </summary>
        [Category("查询")]
        [Description("查询名称")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string SearchName
        {
            get
            {
                // Reading or writing goes through SearchPlanManager, whose getter creates the
                // child controls first, so this works even before OnInit.
                return this.SearchPlanManager.SearchName;
            }
            set
            {
                this.SearchPlanManager.SearchName = value;
            }
        }      
        /// <summary>
        /// 方案显示风格
        /// </summary>
        [Category("查询")]
        [Description("查询风格")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public Ufida.T.EAP.QueryExt.DTO.SearchStyle SearchStyle
        {
            get { return this.SearchPlanManager.SearchStyle; }
            set { this.SearchPlanManager.SearchStyle = value; }
        }
        [Category("查询")]
        [Description("Tab页签选择事件")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string ClientTabSelected
        {
            get { return clientTabSelected; }
            set
            {
                clientTabSelected = value;
                // While the strip does not exist yet, only the field is updated;
                // CreateChildControlsHierarchy copies it onto the strip later.
                if (this.TabStrip != null)
                    this.TabStrip.OnClientTabSelected = value;
            }
        }
        /// <summary>
        /// 获取方案控件
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public SearchPlanManager SearchPlanManager
        {
            get
            {
                // Calling EnsureChildControls here lets callers use the manager at any point in
                // the page life cycle; planManager itself is only assigned in
                // CreateChildControlsHierarchy.
                this.EnsureChildControls();
                return this.planManager;
            }
        }
        /// <summary>
        /// 获取展现控件
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public SearchPlanControl SearchPlanControl
        {
            get
            {
                this.EnsureChildControls();
                return this.planControl;
            }
        }
        /// <summary>
        /// 获取或设置Tab页集合
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabPageCollection TabPages
        {
            get
            {
                // Created lazily and bound to this control, so every Add or Remove on it is
                // mirrored into the TabStrip and MultiPage.
                if (this.tabPageItems == null)
                    this.tabPageItems = new TabPageCollection(this);
                return this.tabPageItems;
            }
        }
        private AdvancedSearchControlFooterTemplateContainer footerContainer;
        private ITemplate footerTemplate;
        /// <summary>
        /// 方案关联的模板容器
        /// </summary>
        [TemplateContainer(typeof(AdvancedSearchControlFooterTemplateContainer))]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate FooterTemplate
        {
            get { return footerTemplate; }
            set { footerTemplate = value; }
        }
        protected AdvancedSearchControlFooterTemplateContainer FooterTemplateContainer
        {
            get
            {
                // Created once and reused, so the same container is both the template's target and
                // the control added to the footer cell.
                if (footerContainer == null)
                    footerContainer = new AdvancedSearchControlFooterTemplateContainer(this);
                return footerContainer;
            }
        }
        protected ISearchService SearchService
        {
            get
            {
                // Resolved from ServiceFactory on first use and cached for the life of this
                // control instance.
                if (searchSvr == null)
                    searchSvr = ServiceFactory.getService<ISearchService>();
                return searchSvr;
            }
        }
        protected override void OnInit(EventArgs e)
        {
            // Builds the child tree before base initialisation, so the manager, plan control and
            // tab page exist early in the life cycle.
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            this.CreateChildControlsHierarchy();
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));
            // When the plan manager is hidden, the tree panel is hidden too, and the tab panel is
            // widened to the full row and moved to the left edge.
            if (!this.planManager.Visible)
            {
                this.radPanePlanTree.Visible = false;
                this.radPanePlanCtrl.Width = Unit.Percentage(100);
                this.radPanePlanCtrl.Style.Add("left", "0px");
            }
        }

        /// <summary>
        /// Every entry ends with a comma so overrides can append further entries;
        /// RenderCreateClientObjScript removes a trailing comma before closing the object literal.
        /// </summary>
        protected virtual void AddJsonAttributes(StringBuilder jsonSb)
        {
            jsonSb.Append("DomElement:document.getElementById('" + this.ClientID + "'),");
            jsonSb.Append("ClientTabSelected:'" + ClientTabSelected + "', ");
            jsonSb.Append("Tab:window['" + this.TabStrip.ClientID + "'], ");
            jsonSb.Append("TabsPane:window['" + this.radPanePlanCtrl.ClientID + "'],");
            jsonSb.Append("SearchPlanControl:window['" + this.SearchPlanControl.ClientID + "'],");
            jsonSb.Append("SearchPlanManangerId:'" + this.SearchPlanManager.ClientID + "',");
        }
        /// <summary>
        /// 用于子类继承时重写使用
        /// </summary>
        protected virtual string GetClientObjName()
        {
            return "AdvancedSearchControl";
        }
        /// <summary>
        /// 将服务器端的对象数据输出为客户端对象的属性设置
        /// </summary>
        private void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            // For example, with ClientID "asc" the script becomes window['asc']=(new
            // AdvancedSearchControl()).loadFromJSON({DomElement:...,...});window['asc'].Init(); so
            // the client object is stored under the control's ClientID.
            StringBuilder sb = new StringBuilder();
            sb.Append("window['" + this.ClientID + "']=(new " + this.GetClientObjName() + "()).loadFromJSON({");
            AddJsonAttributes(sb);
            // Only one trailing comma is removed, and only when it is the last character, which is
            // how AddJsonAttributes ends its final entry.
            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);
            sb.Append("});");
            sb.Append("window['" + this.ClientID + "'].Init();");
            writer.Write("<script type=\"text/javascript\">" + sb.ToString() + "</script>");
        }
        protected override void Render(HtmlTextWriter baseWriter)
        {
            Ufida.T.EAP.WebController.HtmlFileRender fileRender = new Ufida.T.EAP.WebController.HtmlFileRender(baseWriter);
            // The element and its children render first, so the getElementById and window lookups
            // in the startup script find the elements already on the page.
            base.Render(baseWriter);
            RenderCreateClientObjScript(baseWriter);
            // The render helper is given a name built from "AdvancedSearchControl_" plus
            // SearchName, together with the page.
            fileRender.RenderToFile("AdvancedSearchControl_" + this.SearchName, this.Page);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Makes the control's outer element a div, which is what the client script finds
                // through DomElement.
                return HtmlTextWriterTag.Div;
            }
        }
        /// <summary>
        /// 创建控件树
        /// </summary>
        void CreateChildControlsHierarchy()
        {
            // Clearing the controls first makes the method safe to run again; the fields below are
            // then replaced with new instances.
            Controls.Clear();
            Table searchMainTable = new Table();
            Controls.Add(searchMainTable);
            searchMainTable.CellPadding = 0;
            searchMainTable.CellSpacing = 0;
            searchMainTable.BorderWidth = Unit.Pixel(0);
            searchMainTable.Width = Unit.Percentage(100);
            searchMainTable.Height = Unit.Percentage(100);
            TableRow row = new TableRow();
            searchMainTable.Rows.Add(row);
            row.Width = Unit.Percentage(100);
            row.Height = Unit.Percentage(100);
            row.VerticalAlign = VerticalAlign.Top;
            TableCell cell = new TableCell();
            row.Cells.Add(cell);
            this.radPanePlanTree = new Panel();
            // The fixed IDs "tree-side", "search-side", "spm", "mp1", "pcv1" and "spc" keep child
            // client IDs stable inside this control's naming scope.
            this.radPanePlanTree.ID = "tree-side";
            cell.Controls.Add(this.radPanePlanTree);
            this.radPanePlanTree.Width = Unit.Pixel(210);
            this.radPanePlanTree.Height = Unit.Pixel(393);
            this.radPanePlanTree.BorderWidth = Unit.Pixel(0);

            this.planManager = new SearchPlanManager();
            this.planManager.ID = "spm";
            this.radPanePlanTree.Controls.Add(this.planManager);
            // Plan selection in the manager triggers a rebind of the footer template.
            this.planManager.SearchPlanSelected += new EventHandler<SearchPlanSelectedEventArgs>(planManager_SearchPlanSelected);

            this.radPanePlanCtrl = new Panel();
            this.radPanePlanCtrl.ID = "search-side";
            cell.Controls.Add(this.radPanePlanCtrl);
            this.radPanePlanCtrl.Height = Unit.Percentage(100);
            this.radPanePlanCtrl.Width = Unit.Pixel(500);
            this.radPanePlanCtrl.BorderWidth = Unit.Pixel(0);
            Ufida.T.EAP.WebControls.TabStrip TabStrip;
            TabStrip = new Ufida.T.EAP.WebControls.TabStrip();
            // The local variable shares its name with the field, so this line is what stores the
            // new strip for use by AddTabPageItem, ClientTabSelected and the client script.
            this.TabStrip = TabStrip;
            this.radPanePlanCtrl.Controls.Add(TabStrip);
            // Applies any client tab-selected handler that was set before the strip existed.
            TabStrip.OnClientTabSelected = this.ClientTabSelected;
            TabStrip.Skin = "Ufida";      
            TabStrip.SelectedIndex = 0;
            TabStrip.BorderWidth = Unit.Pixel(0);

            Ufida.T.EAP.WebControls.MultiPage MultiPage;
            MultiPage = new Ufida.T.EAP.WebControls.MultiPage();
            this.MultiPage = MultiPage;
            this.radPanePlanCtrl.Controls.Add(MultiPage);
            MultiPage.Width = Unit.Percentage(100);
            MultiPage.Height = Unit.Percentage(90);
            MultiPage.BorderWidth = Unit.Pixel(0);
            MultiPage.AutoScrollBars = true;
            MultiPage.SelectedIndex = 0;
            // The ID must be set before it is copied into the strip's MultiPageID below, which is
            // how the strip finds its page views.
            MultiPage.ID = "mp1";

            TabStrip.MultiPageID = MultiPage.ID;

            SearchPlanControlPageItem = new TabPage("过滤条件");
            SearchPlanControlPageItem.Style[HtmlTextWriterStyle.Width] = string.Empty;
            SearchPlanControlPageItem.ID = "pcv1";
            // Adding through the collection runs AddTabPageItem, so the TabStrip and MultiPage
            // must already exist at this point; they are created just above.
            TabPages.Add(SearchPlanControlPageItem);

            planControl = new SearchPlanControl();
            planControl.ID = "spc";
            planControl.Align = HorizontalAlign.Center;
            planControl.AllowReStoreFilterSet = true;
            // The "spcstype" and "moreWherestyle" classes hook these elements to page styles.
            planControl.Attributes.Add("class", "spcstype");
            SearchPlanControlPageItem.Controls.Add(planControl);
            HtmlGenericControl moreWhere = new HtmlGenericControl("div");
                  moreWhere = new HtmlGenericControl("div");
                   // The link calls a client function RptSearchEventEntry with 'ReportFilterSet'
                   // and returns its result from the click handler.
                   moreWhere.InnerHtml = "<a class=\"moreWherestyle\" id=\"MoreW\"  onclick=\"return RptSearchEventEntry('ReportFilterSet');\" >更多条件</a>";
                   SearchPlanControlPageItem.Controls.Add(moreWhere);
            // Tells the manager which plan control shows the plan it selects, by the control's ID.
            planManager.SearchPlanControlID = this.planControl.ID;

            row = new TableRow();
            searchMainTable.Rows.Add(row);
            cell = new TableCell();
            row.Cells.Add(cell);
            // The template is instantiated only when one is set, but the container is always
            // added, so the footer row and cell are rendered in both cases.
            if (this.FooterTemplate != null)
            {
                this.FooterTemplate.InstantiateIn(this.FooterTemplateContainer);
            }
            cell.Controls.Add(this.FooterTemplateContainer);
        }

        void planManager_SearchPlanSelected(object sender, SearchPlanSelectedEventArgs e)
        {
            // Rebinding re-evaluates binding expressions in the footer, such as those reading
            // Container.SearchPlan, against the newly selected plan.
            this.FooterTemplateContainer.DataBind();
        }
        #region TabStrip相关属性和方法

        /// <summary>
        /// 添加一个页
        /// </summary>
        internal void AddTabPageItem(TabPage item)
        {
            #region 根据名称判断返回处理

            // Replaces any earlier tab with the same text. Tab index i is used for both the strip
            // and the MultiPage, which relies on tabs and page views always being added and
            // removed together. For example, with tabs "A","B", adding a new "B" removes the old
            // "B" at index 1 from both and then appends the new one.
            for (int i = 0; i < TabStrip.Tabs.Count; i++)
            {
                if (TabStrip.Tabs[i].Text == item.Tab.Text)
                {
                    for (int j = 0; j < TabPages.Count; j++)
                    {
                        // The new item is already in the list, because TabPageCollection.Add
                        // stores it before calling here, so it is skipped while looking for the
                        // older page that owns the matching tab.
                        if (TabPages[j] != item && TabPages[j].Tab == TabStrip.Tabs[i])
                        {
                            TabPages[j].Owner = null;
                            ((System.Collections.IList)TabPages).RemoveAt(j);
                            break;
                        }
                    }
                    TabStrip.Tabs.RemoveAt(i);
                    MultiPage.PageViews.RemoveAt(i);
                    break;
                }
            }
            #endregion
            TabStrip.Tabs.Add(item.Tab);
            SetTabPageStyle(item);
            MultiPage.PageViews.Add(item);
            // A page marked Selected makes the strip select the page's Index.
            if (item.Selected == true)
                TabStrip.SelectedIndex = item.Index;
            // Links the tab to its page view by ID, since the page's ID may not have been set when
            // its tab was created.
            item.Tab.PageViewID = item.ID;
        }
        /// <summary>
        /// 从集合中移除一个页
        /// </summary>
        internal void RemoveTabPageItem(TabPage item)
        {
            TabStrip.Tabs.Remove(item.Tab);
            MultiPage.PageViews.Remove(item);
        }
        /// <summary>
        /// 清空所有
        /// </summary>
        internal void ClearTabPageItem()
        {
            TabStrip.Tabs.Clear();
            MultiPage.PageViews.Clear();
        }

        private void SetTabPageStyle(TabPage tabPage)
        {
            // Pages get a 1px solid border with a zero-width top edge and a light grey background,
            // plus inline padding and centred text.
            tabPage.Height = Unit.Percentage(100);
            tabPage.BorderWidth = Unit.Pixel(1);
            tabPage.BorderStyle = BorderStyle.Solid;
            tabPage.BackColor = System.Drawing.ColorTranslator.FromHtml("#F4F4F4");
            tabPage.BorderColor = System.Drawing.ColorTranslator.FromHtml("#B3B3B3");
            tabPage.Attributes.Add("style", "padding: 5px 0 5px 5px; border-top-width: 0px; text-align: center;");
        }

        internal void ApplyRenderSelectedPage()
        {

        }
        #endregion

        /// <summary>
        /// Parsed inner objects other than TabPage are dropped; each TabPage goes through
        /// TabPages.Add, so it is wired into the strip and MultiPage.
        /// </summary>
        void IParserAccessor.AddParsedSubObject(object obj)
        {
            if (obj is TabPage)
            {
                this.TabPages.Add((TabPage)obj);
            }
        }
    }
    /// <summary>
    /// A MultiPage page view that owns the tab shown for it in the strip; Title, Visible and
    /// Selected are kept the same on both.
    /// </summary>
    public class TabPage : PageView
    {
        public TabPage()
        {
            // Each page creates its own tab at construction, so Tab is never null.
            tab = new Ufida.T.EAP.WebControls.Tab();
            tab.PageViewID = this.ID;
        }
        public TabPage(string title)
            : this()
        {
            this.Title = title;
        }
        Ufida.T.EAP.WebControls.Tab tab;
        public virtual string Title
        {
            get
            {
                // The title is stored only as the tab's text, which AddTabPageItem compares to
                // find duplicate pages.
                return tab.Text;
            }
            set
            {
                tab.Text = value;
            }
        }
        public Ufida.T.EAP.WebControls.Tab Tab
        {
            get
            {
                return tab;
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The tab is hidden or shown together with its page, so the strip never shows a
                // tab for a hidden page.
                this.tab.Visible = value;
                base.Visible = value;
            }
        }
        public virtual bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // The page and its tab are marked selected together; AddTabPageItem reads this
                // value when the page is added.
                base.Selected = value;
                this.tab.Selected = value;
            }
        }

        [Browsable(false)]
        public AdvancedSearchControl Owner
        {
            get { return owner; }
            // Set by TabPageCollection when a page is added, and cleared on remove or clear, so it
            // reflects membership in an owner's collection.
            internal set { owner = value; }
        }
        AdvancedSearchControl owner;
    }
    /// <summary>
    /// Each change to this list is mirrored into the owning control's TabStrip and MultiPage, and
    /// each page's Owner is kept in step with membership.
    /// </summary>
    public class TabPageCollection : System.Collections.CollectionBase
    {
        public TabPageCollection(AdvancedSearchControl advSearchControl)
        {
            this.advSearchControl = advSearchControl;
        }
        public void Add(TabPage item)
        {
            // The item is stored before AddTabPageItem runs, which is why that method skips the
            // item itself when it looks for an older page with the same title.
            this.List.Add(item);
            item.Owner = this.advSearchControl;
            this.advSearchControl.AddTabPageItem(item);
            this.advSearchControl.ApplyRenderSelectedPage();
        }
        public int IndexOf(TabPage item)
        {
            return this.List.IndexOf(item);
        }

        protected override void OnClear()
        {
            // CollectionBase.Clear calls OnClear before emptying the list, so the owners are
            // released while the items can still be enumerated; the inner list is then cleared
            // here directly.
            foreach (TabPage item in this)
            {
                item.Owner = null;
            }
            this.InnerList.Clear();
            this.advSearchControl.ClearTabPageItem();
        }
        public void Remove(TabPage item)
        {
            this.List.Remove(item);
            this.advSearchControl.RemoveTabPageItem(item);
            this.advSearchControl.ApplyRenderSelectedPage();
            item.Owner = null;
        }
        public void RemoveAt(int i)
        {
            // The item is read through this[i] before List.RemoveAt, because afterwards index i
            // would refer to the next page.
            this[i].Owner = null;
            this.advSearchControl.RemoveTabPageItem(this[i]);
            this.advSearchControl.ApplyRenderSelectedPage();
            this.List.RemoveAt(i);
        }
        public TabPage this[int index]
        {
            get { return (TabPage)this.List[index]; }
        }
        public TabPage this[string title]
        {
            get
            {
                foreach (TabPage item in this)
                {
                    // Titles match without regard to case: "Filter" finds a page titled "FILTER".
                    // Null is returned when no page matches.
                    if (item.Title.ToLower().Equals(title.ToLower()))
                        return item;
                }
                return null;
            }
        }
        /// <summary>
        /// Orders pages by title with string.CompareTo; any argument that is not a TabPage throws
        /// ArgumentException.
        /// </summary>
        public class MyTitleComparer : System.Collections.IComparer
        {
            #region IComparer 成员

            public int Compare(object x, object y)
            {

                if (x is TabPage && y is TabPage)
                {
                    return (x as TabPage).Title.CompareTo((y as TabPage).Title);
                }
                throw new ArgumentException();
            }

            #endregion
        }
        AdvancedSearchControl advSearchControl;
    }
    public class AdvancedSearchControlDesigner : System.Web.UI.Design.ContainerControlDesigner
    {
        /// <summary>
        /// Set in Initialize and used by TemplateGroups as the component that owns FooterTemplate.
        /// </summary>
        private AdvancedSearchControl TheAdvancedSearchControl;

        /// <summary>
        /// Shown at design time when the control has nothing to render.
        /// </summary>
        protected override string GetEmptyDesignTimeHtml()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(@"<table cellspacing=0 cellpadding=3 style=""border: 1px solid black; font-family: MS Sans Serif; font-size: 8pt""><tr><td>" + "\n");
            sb.Append("AdvancedSearchControl." + @"<br>");
            sb.Append("Please use the TagPage collection editor to add TagPageItems.");
            sb.Append("</td></tr></table>");

            return sb.ToString();
        }
        protected virtual void CreateChildControls()
        {
            ((ICompositeControlDesignerAccessor)(object)this.ViewControl).RecreateChildControls();
        }
        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            StringBuilder sb = new StringBuilder();

            // The exception message and stack trace are placed straight into the design-time HTML.
            sb.Append(@"<div style=""font-family: MS Sans Serif; font-size: 8pt; color: red"">Error rendering AdvancedSearchControl: " + e.Message + "<br /><br /><pre>" + e.StackTrace + "</pre></div>");

            return sb.ToString();
        }
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            this.TheAdvancedSearchControl = (AdvancedSearchControl)(object)component;

            // Enables template editing, so the footer template can be edited in the designer;
            // custom paint and waiting for load completion are also set.
            SetViewFlags(ViewFlags.TemplateEditing, true);
            SetViewFlags(ViewFlags.CustomPaint, true); //自己控制渲染
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true); // 确保Page.Load事件完后再渲染
        }
        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                // Builds a new collection on every read, holding one group with a single
                // FooterTemplate definition bound to the control's FooterTemplate property.
                TemplateGroupCollection t = new TemplateGroupCollection();
                TemplateGroup tg = new TemplateGroup("FooterTemplate");
                TemplateDefinition td = new TemplateDefinition(this, "FooterTemplate", TheAdvancedSearchControl, "FooterTemplate", false);
                tg.AddTemplateDefinition(td);
                t.Add(tg);
                return t;
            }
        }

        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }
    }
    /// <summary>
    /// 模板容器
    /// </summary>
    public class AdvancedSearchControlFooterTemplateContainer : WebControl, INamingContainer
    {
        /// <summary>
        /// The search control whose plan control supplies SearchPlan to templates instantiated in
        /// this container.
        /// </summary>
        AdvancedSearchControl owner;
        public AdvancedSearchControlFooterTemplateContainer(AdvancedSearchControl owner)
        {
            this.owner = owner;
        }
        /// <summary>
        /// 获取模板上下文中的方案对象
        /// </summary>
        [Browsable(false)]
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo SearchPlan
        {
            get
            {
                // Going through SearchPlanControl creates the owner's child controls first if they
                // are missing, so a binding expression in the template can read the plan at any
                // time.
                return owner.SearchPlanControl.SearchPlan;
            }
        }
        /// <summary>
        /// 获取当前控件
        /// </summary>
        [Browsable(false)]
        public AdvancedSearchControl AdvancedSearchControl
        {
            get { return owner; }
            internal set { owner = value; }
        }
    }
    /// <summary>
    /// 分布各个过滤条件项的容器;默认采用表格渲染"&lt;div&gt;"。
    /// </summary>
    [Lanmeria.EAP.TSystem.Web.UI.ViewStateModeById]
    class ItemContainer : WebControl
    {
        /// <summary>
        /// Lets callers choose the outer tag; AddControls uses a div.
        /// </summary>
        public ItemContainer(HtmlTextWriterTag tag) : base(tag) { }
        public ItemContainer() : base() { }
    }
    /// <summary>
    /// Places filter controls inside one div, gathering controls that share a RepelGroup into a
    /// shared grouping panel.
    /// </summary>
    internal class SearchItemFlowLayoutProvider : ISearchItemLayoutProvider
    {
        /// <summary>
        /// Maps each group name to its panel; cleared on every AddControls call, so groups never
        /// carry over between layouts.
        /// </summary>
        private IDictionary<String, Panel> groupControls = new Dictionary<String, Panel>();
        private ItemContainer itemContainer;

        #region ISearchItemUIProvider 器件实现
        /// <summary>
        /// 创建相应的界面展现容器对象
        /// </summary>
        public WebControl AddControls(IList<FilterControl> searchItemControls, SearchPlanControl planControl)
        {
            // A new container is built on each call and kept, so ApplyLayout styles the most
            // recent one.
            itemContainer = new ItemContainer(HtmlTextWriterTag.Div);
            itemContainer.CssClass = "itemContainer";
            groupControls.Clear();
            foreach (FilterControl item in searchItemControls)
            {
                // Every item gets the "item" class, whether it is placed in a group panel or
                // directly in the container.
                item.CssClass = "item";
                //include RepelGroup attribute 扩展互斥组功能
                if (!String.IsNullOrEmpty(item.PlanItem.SearchItem.RepelGroup))
                {
                    // The panel is added to the container where the group first appears. For items
                    // A(no group), B(g1), C(no group), D(g1), the order is A, panel g1 holding B
                    // then D, then C.
                    Panel groupPanel = null;
                    if (groupControls.ContainsKey(item.PlanItem.SearchItem.RepelGroup))
                    {
                        groupPanel = groupControls[item.PlanItem.SearchItem.RepelGroup];
                    }
                    else
                    {
                        groupPanel = new Panel();
                        groupPanel.ID = item.PlanItem.SearchItem.RepelGroup;
                        groupPanel.CssClass = "FilterItemGroup";
                        // Group panels keep no view state; they are rebuilt each time AddControls
                        // runs.
                        groupPanel.EnableViewState = false;
                        groupPanel.GroupingText = item.PlanItem.SearchItem.RepelGroup;
                        groupControls.Add(groupPanel.GroupingText, groupPanel);
                        itemContainer.Controls.Add(groupPanel);
                    }
                    // The item keeps a reference to its group panel.
                    item.GroupBox = groupPanel;
                    groupPanel.Controls.Add(item);
                }
                else
                {
                    itemContainer.Controls.Add(item);
                }
            }
            return itemContainer;
        }
        /// <summary>
        /// 处理服务器端属性变化应用到客户端UI上（可选）
        /// </summary>
        public void ApplyLayout(SearchPlanControl planControl)
        {
            // Does nothing until AddControls has created a container.
            if (this.itemContainer != null)
            {
                // The plan control's alignment is written as CSS text-align in lower case, so
                // HorizontalAlign.Center becomes "center".
                this.itemContainer.Style.Add(HtmlTextWriterStyle.TextAlign, planControl.Align.ToString().ToLower());
            }
        }
        #endregion
    }
}
