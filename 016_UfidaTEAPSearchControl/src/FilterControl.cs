/*
 * Builds the web control for one search-plan filter item, rendered as a span. Inside the span it
 * can hold a prefix checkbox or radio button, a hidden order label, a title label, a comparison
 * drop-down, one or two value controls made by the subclass's BuildControl, and a hidden delete
 * link. CreateChildControls builds this hierarchy from the bound SearchPlanItem and then loads
 * values into the value controls, either from the item's defaults or from the item as it stands.
 * Subclasses do the actual value transfer by overriding SetControlValue, GetControlValue and
 * ClearControlValue, and GetValue copies the UI back into the plan item. At pre-render,
 * ApplyLayout sizes and enables the children. Render then appends a script that creates a
 * client-side FilterControl object bound to the rendered elements.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;


using Lanmeria.EAP.TSystem.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;

using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 一项查询控件系类的基类
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public abstract class FilterControl : WebControl
    {
        /// <summary>
        /// 对应查询项选项
        /// </summary>
        protected SearchPlanItem planItem;

        /// <summary>
        /// 创建查询参照控件
        /// </summary>
        /// <returns></returns>
        protected abstract WebControl BuildControl();

        /// <summary>
        /// 标题宽度
        /// </summary>
        private Unit titleWidth = Unit.Pixel(108);
        /// <summary>
        /// 标题宽度
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        public Unit TitleWidth
        {
            // Default 108px. ApplyLayout uses it for the title label, and AddAttributesToRender
            // adds it to ControlWidth to get the outer span width.
            get { return titleWidth; }
            set { titleWidth = value; }
        }

        /// <summary>
        /// Text of the label shown between the begin and end controls of a range item.
        /// CreateChildControlsHierarchy HTML-encodes it before use.
        /// </summary>
        private string betweenTitle = "－";
        /// <summary>
        /// Between标题
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        public string BetweenTitle
        {
            get { return betweenTitle; }
            set { betweenTitle = value; }
        }

        /// <summary>
        /// Default 18px. For range items ApplyLayout subtracts this from ControlWidth and splits
        /// the rest between the two value controls. With 200px that gives (200 - 18) / 2 = 91px
        /// each.
        /// </summary>
        private Unit betweenTitleWidth = Unit.Pixel(18);
        /// <summary>
        /// Between标题宽度
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        public Unit BetweenTitleWidth
        {
            get { return betweenTitleWidth; }
            set { betweenTitleWidth = value; }
        }

        /// <summary>
        /// Default 200px. Shared by all value controls. When the comparison drop-down is present it
        /// takes 65px and SearcherControl1 keeps 200 - 65 = 135px.
        /// </summary>
        private Unit controlWidth = Unit.Pixel(200);

        /// <summary>
        /// 控件区域宽度
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        public Unit ControlWidth
        {
            get { return controlWidth; }
            set { controlWidth = value; }
        }

        /// <summary>
        /// 对应查询项选项
        /// </summary>
        public SearchPlanItem PlanItem
        {
            // Must be set before child controls are built, which can happen as early as OnInit.
            // CreateChildControlsHierarchy dereferences planItem and its SearchItem directly.
            get { return planItem; }
            set { planItem = value; }
        }

        /// <summary>
        /// 控件类型
        /// </summary>
        public ControlType ControlType
        {
            get
            {
                // Reading this property forces the child hierarchy to be built first. The value
                // comes from the bound search item's control info.
                EnsureChildControls();
                if (planItem != null)
                {
                    return planItem.SearchItem.CtrlInfo.ControlType;
                }
                else
                {
                    throw new ArgumentNullException("控件没有绑定到查询项。");
                }
            }
        }

        private ISearchService searchSvr;
        /// <summary>
        /// 查询控件服务
        /// </summary>
        protected ISearchService SearchService
        {
            get
            {
                // Resolved through ServiceFactory on first use and cached for the instance. It is
                // only needed when the plan style must be looked up by plan ID.
                if (searchSvr == null)
                {
                    searchSvr = ServiceFactory.getService<ISearchService>();
                }
                return searchSvr;
            }
        }

        private Label labelControl;
        /// <summary>
        /// 标签控件
        /// </summary>
        public Label LabelControl
        {
            get
            {
                // Each child accessor calls EnsureChildControls so that outside callers get built
                // controls. Inside CreateChildControls, ASP.NET's in-progress guard makes the
                // nested call a no-op, and the protected setters store the new children.
                EnsureChildControls();
                return labelControl;
            }
            protected set { labelControl = value; }
        }

        private Label label2;
        /// <summary>
        /// 第二个标签控件
        /// </summary>
        public Label LabelControl2
        {
            get
            {
                // Only set for range items whose control type is not CheckBox. It stays null for
                // every other item.
                EnsureChildControls();
                return label2;
            }
            protected set { label2 = value; }
        }

        private WebControl searcherControlLogical;
        /// <summary>
        /// 查询参照控件逻辑控制
        /// </summary>
        public WebControl SearcherControlLogical
        {
            get
            {
                // Holds the comparison-operator drop-down. It exists only for non-range items of
                // ControlType.Common in MoreFields style.
                EnsureChildControls();
                return searcherControlLogical;
            }
            protected set { searcherControlLogical = value; }
        }

        private WebControl searcherControl1;
        /// <summary>
        /// 查询参照控件1
        /// </summary>
        public WebControl SearcherControl1
        {
            get
            {
                // The subclass-built begin (or single) value control, with ID suffix "c".
                EnsureChildControls();
                return searcherControl1;
            }
            protected set { searcherControl1 = value; }
        }

        private WebControl searcherControl2;
        /// <summary>
        /// 查询参照控件2
        /// </summary>
        public WebControl SearcherControl2
        {
            get
            {
                // The second value control for range items. It shares the "e" ID suffix with the
                // drop-down, but the two are never created together: one needs IsBetween and the
                // other needs it false.
                EnsureChildControls();
                return searcherControl2;
            }
            protected set { searcherControl2 = value; }
        }

        /// <summary>
        /// 范围参照标识控件
        /// </summary>
        protected ICheckBoxControl prefixCheckCtrl;

        /// <summary>
        /// 范围参照标识控件
        /// </summary>
        public ICheckBoxControl PrefixCheckControl
        {
            get
            {
                // Set by CreateChildControlsHierarchy to a CheckBox or RadioButton with ID suffix
                // "a", depending on PrefixCheckCtrlStyle. It stays null when the style is None.
                EnsureChildControls();
                return prefixCheckCtrl;
            }
            set { prefixCheckCtrl = value; }
        }

        /// <summary>
        /// Name of a client handler for the prefix control's change. It is kept across postbacks in
        /// control state and written into the client object script quoted as-is, or as null when
        /// empty.
        /// </summary>
        private string onClientChecked4PrefixCheckControl = string.Empty;
        /// <summary>
        ///  选中状态更改时 客户端需要调用的脚本 参数（class FilterControl=>e)
        /// </summary>
        public string OnClientChecked4PrefixCheckControl
        {
            get
            {
                return onClientChecked4PrefixCheckControl;
            }

            set
            {
                onClientChecked4PrefixCheckControl = value;
            }
        }

        private Panel groupBox;
        /// <summary>
        /// 控件分组面板
        /// </summary>
        public Panel GroupBox
        {
            get
            {
                // Not created here, so it must be assigned from outside. OnPreRender reads its
                // GroupingText to decide whether an unchecked item's values are cleared.
                EnsureChildControls();
                return groupBox;
            }
            set
            {
                groupBox = value;
            }
        }

        /// <summary>
        /// Chooses, in CreateChildControls, between SetDefaultValue (fill empty values from the
        /// search item's defaults) and SetValue (take the plan item's values unchanged).
        /// </summary>
        private bool _IsSetDefaultValue;
        /// <summary>
        /// 是否设置默认值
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

        /// <summary>
        /// Cached plan style. SearchStyle.None makes CreateChildControlsHierarchy fetch the style
        /// from SearchService by plan ID.
        /// </summary>
        private SearchStyle _plandStyle;
        /// <summary>
        /// 查询方案类型
        /// </summary>
        public SearchStyle PlandStyle
        {
            get
            {
                return _plandStyle;
            }
            internal set
            {
                _plandStyle = value;
            }
        }

        /// <summary>
        /// 查询控件
        /// </summary>
        public FilterControl()
        {
            // Outer span class. Subclasses and the page share this default.
            CssClass = "FilterItem";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Registering makes SaveControlState and LoadControlState run for this control.
            // Building the children during Init means they exist before postback data and state
            // are applied to them.
            Page.RegisterRequiresControlState(this);
            EnsureChildControls();
            base.OnInit(e);
        }

        /// <summary>
        /// Filled by RenderCreateClientObjScript on every render and exposed through InitJS.
        /// </summary>
        System.Text.StringBuilder initJs = new System.Text.StringBuilder();

        /// <summary>
        /// 客户端查询控件对象生成脚本
        /// </summary>
        public System.Text.StringBuilder InitJS
        {
            get
            {
                return initJs;
            }
        }

        /// <summary>
        /// 客户端查询控件对象生成脚本
        /// </summary>
        /// <param name="writer"></param>
        private void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            // Unbound controls render no client object.
            if (null == planItem)
                return;

            // Unsaved items get a temporary ID from the current tick count negated, so it is
            // always negative. The delete link built in CreateChildControlsHierarchy uses the same
            // plan item ID.
            if (planItem.ID == null)
            {
                planItem.ID = DateTime.Now.Ticks * -1;
            }

            if (planItem.SearchItem.ID == null)
            {
                planItem.SearchItem.ID = DateTime.Now.Ticks * -1;
            }

            // Emits window[ClientID] = (new FilterControl()).loadFromJSON({...}). Each property
            // below ends with a comma except the last one, EndControl.
            initJs.Append("window['" + this.ClientID + "'] = (new FilterControl()).loadFromJSON({");

            initJs.Append("DomElement:document.getElementById('" + this.ClientID + "'),");

            // The handler name is wrapped in single quotes directly. Unlike the titles below, it
            // does not go through ToJsString.
            initJs.Append("OnClientChecked4PrefixCheckControl:" + (string.IsNullOrEmpty(OnClientChecked4PrefixCheckControl) ? "null," : ("'" + OnClientChecked4PrefixCheckControl + "',")));

            initJs.Append("PlanItemId:'" + planItem.ID.ToString() + "',");

            // Titles, field names and the group name go through SearchPlanControl.ToJsString. A
            // null FieldName or RepelGroup is replaced with an empty string first.
            initJs.Append("FieldTitle:" + SearchPlanControl.ToJsString(planItem.SearchItem.FieldTitle) + ",");

            initJs.Append("FieldName:" + SearchPlanControl.ToJsString(planItem.SearchItem.FieldName ?? string.Empty) + ",");

            // Type names are lowercased. A missing FieldType becomes null, while a missing
            // ValueType falls back to 'text'.
            initJs.Append("FieldType:" + (string.IsNullOrEmpty(planItem.SearchItem.FieldType) ? "null," : ("'" + planItem.SearchItem.FieldType.ToLower() + "',")));

            initJs.Append("ValueType:" + (string.IsNullOrEmpty(planItem.SearchItem.CtrlInfo.ValueType) ? "'text'," : ("'" + planItem.SearchItem.CtrlInfo.ValueType.ToLower() + "',")));

            initJs.Append("ControlType:'" + planItem.SearchItem.CtrlInfo.ControlType.ToString().ToLower() + "',");

            // Booleans become the JS literals true or false through ToString().ToLower().
            // IsAllowNull is the negation of IsNotNullValue.
            initJs.Append("IsBetween:" + planItem.SearchItem.IsBetween.ToString().ToLower() + ",");

            initJs.Append("IsAllowNull:" + (!planItem.SearchItem.IsNotNullValue).ToString().ToLower() + ",");

            initJs.Append("GroupName:" + SearchPlanControl.ToJsString(planItem.SearchItem.RepelGroup ?? string.Empty) + ",");

            initJs.Append("Selected:" + this.planItem.Selected.ToString().ToLower() + ",");

            // Each optional element is passed as document.getElementById(clientId) when the server
            // control exists, otherwise as null.
            initJs.Append("PrefixCheckControl:" + (null == this.PrefixCheckControl ? "null," : ("document.getElementById('" + ((WebControl)PrefixCheckControl as CheckBox).ClientID + "'),")));

            initJs.Append("TitleLblControl:document.getElementById('" + LabelControl.ClientID + "'),");

            initJs.Append("TitleLblControl2:" + (null == this.LabelControl2 ? "null," : ("document.getElementById('" + LabelControl2.ClientID + "'),")));

            initJs.Append("GroupBoxControl:" + (null == this.GroupBox ? "null," : ("document.getElementById('" + GroupBox.ClientID + "'),")));

            initJs.Append("LogicalControl:" + (null == this.searcherControlLogical ? "null," : ("document.getElementById('" + this.searcherControlLogical.ClientID + "'),")));

            initJs.Append("BeginControl:" + (null == this.SearcherControl1 ? "null," : ("document.getElementById('" + SearcherControl1.ClientID + "'),")));

            initJs.Append("itemID:'" + this.planItem.SearchItem.ID.ToString() + "',");

            // This is the last property, so it is written without a trailing comma.
            initJs.Append("EndControl:" + (null == this.SearcherControl2 ? "null" : ("document.getElementById('" + SearcherControl2.ClientID + "')")));

            initJs.Append("});");

            // Render calls this after base.Render, so the span and its children already precede
            // this script in the output.
            writer.Write("<script type=\"text/javascript\">" + initJs.ToString() + "</script>");

        }

        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="writer"></param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Recomputed on each render. With the defaults the span is 108 + 200 = 308px wide.
            Width = Unit.Pixel((int)(TitleWidth.Value + ControlWidth.Value));

            // The span's id is written explicitly as ClientID, which is the id the client script
            // looks up with getElementById.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            base.AddAttributesToRender(writer);
        }
        /// <summary>
        /// 呈现标签
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Renders the outer element as a span instead of the WebControl default.
                return HtmlTextWriterTag.Span;
            }
        }

        /// <summary>
        /// 控件创建子控件
        /// </summary>
        protected override void CreateChildControls()
        {
            // The hierarchy must exist before any value is pushed into the value controls.
            CreateChildControlsHierarchy();

            // SetDefaultValue fills each empty begin or end text and value from the search item's
            // defaults. SetValue uses the plan item's values even when they are empty.
            if (IsSetDefaultValue)//取消同一页面加载两次的问题
            {
                SetDefaultValue();
            }
            else
            {
                SetValue();
            }
        }

        /// <summary>
        /// 预呈现控件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // ApplyLayout copies this.TabIndex into the value controls before the next lines reset
            // TabIndex to 0.
            ApplyLayout();
            base.OnPreRender(e);

            this.TabIndex = 0;
            if (null != this.PrefixCheckControl)
            {
                // An unchecked prefix control clears the value controls. Items inside a group box
                // whose GroupingText is exactly one of the two date/period captions keep their
                // values.
                if (!this.PrefixCheckControl.Checked)
                {
                    if (this.groupBox == null
                            || this.groupBox.GroupingText == null
                                || (this.groupBox.GroupingText != "日期/期间" && this.groupBox.GroupingText != "期间/日期")
                                )
                    {
                        ClearValue();
                    }
                }
            }
        }

        /// <summary>
        /// 呈现控件
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // In the designer only a placeholder text is rendered.
            if (DesignMode)
            {
                writer.Write("FilterControl");
                return;
            }

            base.RenderContents(writer);
        }

        /// <summary>
        /// 呈现
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The span is written first and the client object script right after it.
            base.Render(writer);
            RenderCreateClientObjScript(writer);
        }

        /// <summary>
        /// 保存状态
        /// </summary>
        /// <returns></returns>
        protected override object SaveControlState()
        {
            // The Triplet carries the base state in First and the client handler name in Second.
            // Third is not used.
            Object state = base.SaveControlState();
            return new Triplet { First = state, Second = OnClientChecked4PrefixCheckControl };
        }

        /// <summary>
        /// 加载状态
        /// </summary>
        /// <param name="savedState"></param>
        protected override void LoadControlState(object savedState)
        {
            // Expects the Triplet shape produced by SaveControlState.
            Triplet tri = savedState as Triplet;
            base.LoadControlState(tri.First);
            OnClientChecked4PrefixCheckControl = tri.Second as string;
        }

        /// <summary>
        /// 应用布局
        /// </summary>
        protected virtual void ApplyLayout()
        {
            // With a prefix control the title is narrowed by the 20px the prefix control occupies,
            // for example 108 - 20 = 88px.
            if (LabelControl != null)
            {
                Unit width = this.TitleWidth;
                if (planItem.SearchItem.CtrlInfo.PrefixCheckCtrlStyle != PrefixCheckCtrlStyle.None)
                {
                    width = Unit.Pixel((int)(this.TitleWidth.Value - 20));
                }
                LabelControl.Width = width;
            }

            if (LabelControl2 != null)
            {
                LabelControl2.Width = BetweenTitleWidth;
            }

            // Widths are applied in stages: first full width, then narrower when the drop-down
            // exists, then split for range items. The later rule overrides the earlier one.
            if (SearcherControl1 != null)
            {
                SearcherControl1.Width = ControlWidth;
            }

            if (searcherControlLogical != null)
            {
                SearcherControl1.Width = Unit.Pixel((int)ControlWidth.Value - 65);
                searcherControlLogical.Width = Unit.Pixel(65);
            }

            if (planItem.SearchItem.IsBetween && this.ControlType != ControlType.CheckBox)
            {
                // The int cast happens before halving, so an odd remainder drops one pixel. For
                // example, 201 - 18 = 183 gives 91px each.
                Unit width = Unit.Pixel((int)(ControlWidth.Value - BetweenTitleWidth.Value) / 2);
                SearcherControl1.Width = width;
                SearcherControl2.Width = width;
            }

            // When the filter is enabled but the prefix is unchecked, the title labels and value
            // controls are disabled. A checked prefix leaves their Enabled state untouched here.
            if (prefixCheckCtrl != null && !prefixCheckCtrl.Checked && Enabled)
            {
                ((WebControl)LabelControl).Enabled = prefixCheckCtrl.Checked;
                if (LabelControl2 != null)
                {
                    ((WebControl)LabelControl2).Enabled = prefixCheckCtrl.Checked;
                }
                SetControlEnabled(SearcherControl1, prefixCheckCtrl.Checked);
                SetControlEnabled(SearcherControl2, prefixCheckCtrl.Checked);
            }

            // Without a prefix control, the title label points at the value control, so clicking
            // the title focuses it.
            if (PrefixCheckControl == null)
            {
                LabelControl.AssociatedControlID = SearcherControl1.ID;
            }
            else
            {
                // With a prefix control, the title points at it so that clicking the title toggles
                // the selection. For DateHelp items whose first control is a Label, that label is
                // pointed there too.
                CheckBox pCtrl = PrefixCheckControl as CheckBox;

                #region 取消date和期间联动labelID 指向为空的时候 labelID 指向prefixCheck
                LabelControl.AssociatedControlID = pCtrl.ID;

                if (this.ControlType == ControlType.DateHelp)
                {
                    Label searchLable = SearcherControl1 as Label;
                    if (searchLable != null)
                    {
                        searchLable.AssociatedControlID = pCtrl.ID;
                    }
                }
                #endregion
            }

            // Value controls get the filter's tab index at this point and display as inline-block
            // so they sit on one line with the title.
            if (SearcherControl1 != null)
            {
                SearcherControl1.TabIndex = this.TabIndex;
                SearcherControl1.Style[HtmlTextWriterStyle.Display] = "inline-block";
            }

            if (SearcherControl2 != null)
            {
                SearcherControl2.TabIndex = this.TabIndex;
                SearcherControl2.Style[HtmlTextWriterStyle.Display] = "inline-block";
            }


        }

        /// <summary>
        /// 生成子控件层次
        /// </summary>
        private void CreateChildControlsHierarchy()
        {
            // Items without a plan ID are built as MoreFields. Otherwise the cached PlandStyle is
            // used, falling back to a service lookup when it is None.
            SearchStyle ss = SearchStyle.MoreFields;
            if (null != this.planItem.PlanID)
            {
                ss = this.PlandStyle;  //同一个方案 在同页面交替加载时 使用缓存的方案类型
                if (ss == SearchStyle.None)
                {
                    ss = SearchService.GetSearchPlanInfoByID(this.planItem.PlanID).SearchStyle;
                }
            }
            // Clearing first makes a rebuild replace the children instead of adding duplicates.
            Controls.Clear();

            PrefixCheckCtrlStyle prefixCheckCtrlStyle = this.planItem.SearchItem.CtrlInfo.PrefixCheckCtrlStyle;
            // Only one prefix style can match, so at most one prefix control is added. It has no
            // view state and renders 20px wide with the RepelGroup value as a groupname input
            // attribute.
            if (prefixCheckCtrlStyle == PrefixCheckCtrlStyle.CheckBox)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.EnableViewState = false;
                checkBox.ID = this.ID + "a";
                this.Controls.Add(checkBox);
                checkBox.InputAttributes["groupname"] = this.planItem.SearchItem.RepelGroup;//安全框架升级 控件属性赋值问题
                checkBox.Style.Add(HtmlTextWriterStyle.VerticalAlign, "top");
                checkBox.Width = Unit.Pixel(20);
                this.prefixCheckCtrl = checkBox;
            }
            if (prefixCheckCtrlStyle == PrefixCheckCtrlStyle.RadioButton)
            {
                RadioButton radioButton = new RadioButton();
                radioButton.EnableViewState = false;
                radioButton.ID = this.ID + "a";
                this.Controls.Add(radioButton);
                radioButton.InputAttributes["groupname"] = this.planItem.SearchItem.RepelGroup;//安全框架升级 控件属性赋值问题
                radioButton.Style.Add(HtmlTextWriterStyle.VerticalAlign, "top");
                radioButton.Width = Unit.Pixel(20);
                this.prefixCheckCtrl = radioButton;
            }
            // The order label carries the item's OrderNum in a hidden span with ID suffix "bo". It
            // is only added to the tree in MoreFields style.
            Label lblOrder = this.BuildOrderLabel();
            lblOrder.Style.Add(HtmlTextWriterStyle.Display, "none");
            lblOrder.ID = this.ID + "bo";
            lblOrder.Text = this.PlanItem.OrderNum.ToString(); //hide Order Control
            if (ss == SearchStyle.MoreFields)//hide Order Control
            {
                this.Controls.Add(lblOrder);
            }
            // Title label with ID suffix "b" and an HTML-encoded title. The tooltip is the raw
            // title, and required items get an asterisk in a FONT tag before the title.
            this.LabelControl = this.BuildTitleLabel();
            if (this.LabelControl != null)
            {
                this.LabelControl.ID = this.ID + "b";
                this.LabelControl.ToolTip = planItem.SearchItem.FieldTitle;
                this.LabelControl.Text = System.Web.HttpUtility.HtmlEncode(planItem.SearchItem.FieldTitle);
                this.LabelControl.CssClass = "vch-label FilterFieldTitle";
                if (this.planItem.SearchItem.IsNotNullValue)
                {
                    this.LabelControl.Text = "<FONT size=+0>*</FONT>" + System.Web.HttpUtility.HtmlEncode(planItem.SearchItem.FieldTitle);
                }
                this.Controls.Add(this.LabelControl);
            }

            // The drop-down values are SQL comparison fragments, some with a {0} placeholder for
            // the entered text. A stored CompareSign is reselected; otherwise index 2, the item
            // whose value is like '%{0}%', is chosen.
            if (!this.PlanItem.SearchItem.IsBetween && this.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.Common && ss == SearchStyle.MoreFields)
            {
                DropDownList dropList = new DropDownList();
                dropList.Items.Add(new ListItem("等于", "="));
                dropList.Items.Add(new ListItem("不等于", "!="));
                dropList.Items.Add(new ListItem("包含", "like '%{0}%'"));
                dropList.Items.Add(new ListItem("不包含", " not like '%{0}%'"));
                dropList.Items.Add(new ListItem("左匹配", "like '%{0}'"));
                dropList.Items.Add(new ListItem("右匹配", "like '{0}%'"));
                if (!string.IsNullOrEmpty(this.PlanItem.CompareSign))
                {
                    dropList.SelectedValue = this.PlanItem.CompareSign;
                }
                else
                {
                    dropList.SelectedIndex = 2;
                }
                searcherControlLogical = dropList;
                searcherControlLogical.ID = this.ID + "e";
                this.Controls.Add(searcherControlLogical);
            }

            // BuildControl is the subclass's factory. A null result means the item has no begin
            // control.
            this.SearcherControl1 = this.BuildControl();
            if (this.SearcherControl1 != null)
            {

                this.SearcherControl1.ID = this.ID + "c";
                this.Controls.Add(this.SearcherControl1);
            }

            // BuildControl is called a second time to get a separate end control. The between
            // label and end control are only added when both are non-null, with ID suffixes "d"
            // and "e".
            if (PlanItem.SearchItem.IsBetween && PlanItem.SearchItem.CtrlInfo.ControlType != ControlType.CheckBox)
            {
                this.LabelControl2 = this.BuildTitleLabel();
                this.SearcherControl2 = this.BuildControl();
                if (LabelControl2 != null && this.SearcherControl2 != null)
                {
                    LabelControl2.ID = this.ID + "d";
                    this.LabelControl2.Text = System.Web.HttpUtility.HtmlEncode(BetweenTitle);
                    // The tooltip takes the already HTML-encoded between text.
                    LabelControl2.ToolTip = LabelControl2.Text;

                    LabelControl2.CssClass = "BetweenTitle";
                    this.Controls.Add(LabelControl2);

                    SearcherControl2.ID = this.ID + "e";
                    this.Controls.Add(SearcherControl2);
                }
            }

            // The delete link's element id is "hid_" plus the server ID, not ClientID. It starts
            // hidden through an inline style.
            if (ss == SearchStyle.MoreFields)//多字段模式有删除的按钮
            {
                HtmlGenericControl htmlTD = new HtmlGenericControl("a");
                htmlTD.Attributes.Add("class", "morehrefstyle");
                htmlTD.Attributes.Add("style", "display:none");
                htmlTD.Attributes.Add("title", "删除");
                // The hidden delete link calls a client function with this control's ID and the
                // plan item id. An unsaved plan item gets its temporary id here, and
                // RenderCreateClientObjScript keeps that same id later.
                if (this.PlanItem.ID == null)
                {
                    this.PlanItem.ID = DateTime.Now.Ticks * -1;
                }
                htmlTD.Attributes.Add("onClick", "moeronClick('" + this.ID + "','" + this.PlanItem.ID.ToString() + "')");
                htmlTD.Attributes.Add("id", "hid_" + this.ID);
                this.Controls.Add(htmlTD);
            }
        }

        /// <summary>
        /// 创建标签控件
        /// </summary>
        /// <returns></returns>
        protected Label BuildTitleLabel()
        {
            // Labels built here keep no view state, so their text comes from the rebuild on each
            // request.
            Label label = new Label()
            {
                EnableViewState = false
            };
            label.Attributes.Add("class", "vch-label");
            return label;
        }

        /// <summary>
        /// 创建标签控件
        /// </summary>
        /// <returns></returns>
        protected Label BuildOrderLabel()
        {
            // Same construction as BuildTitleLabel. It is used for the hidden order label.
            Label label = new Label()
            {
                EnableViewState = false
            };
            label.Attributes.Add("class", "vch-label");
            return label;
        }

        #region 子类覆盖

        /// <summary>
        /// 获取控件值
        /// </summary>
        public virtual void GetValue()
        {
            // Reads the begin and then the end pair through the overridable getters. A missing
            // control yields empty strings, and Selected is only updated when a prefix control
            // exists.
            string text = string.Empty, value = string.Empty;
            this.GetControlBeginValue(out text, out value);
            this.planItem.BeginValue = value;
            this.planItem.BeginText = text;

            text = string.Empty; value = string.Empty;
            this.GetControlEndValue(out text, out value);
            this.planItem.EndValue = value;
            this.planItem.EndText = text;

            if (null != this.prefixCheckCtrl) this.planItem.Selected = this.prefixCheckCtrl.Checked;
        }

        /// <summary>
        /// 获取开始控件值
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected virtual void GetControlBeginValue(out string text, out string value)
        {
            // The outs start empty, so a missing begin control still returns empty strings.
            text = string.Empty; value = string.Empty;
            if (null != this.SearcherControl1) GetControlValue(this.SearcherControl1, out text, out value);
        }

        /// <summary>
        /// 获取结束控件值
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected virtual void GetControlEndValue(out string text, out string value)
        {
            // Same rule for the end control.
            text = string.Empty; value = string.Empty;
            if (null != this.SearcherControl2) GetControlValue(this.SearcherControl2, out text, out value);
        }

        /// <summary>
        /// 清空控件的值
        /// </summary>
        /// <param name="searchCtrl"></param>
        protected virtual void ClearControlValue(WebControl searchCtrl)
        {
        }

        /// <summary>
        /// 清空控件值
        /// </summary>
        public virtual void ClearValue()
        {
            // Each present value control is passed to ClearControlValue. The base implementation
            // of that method does nothing.
            if (null != this.SearcherControl1)
            {
                ClearControlValue(this.SearcherControl1);
            }
            if (null != this.SearcherControl2)
            {
                ClearControlValue(this.SearcherControl2);
            }
        }


        /// <summary>
        /// Pushes the plan item's begin and end text and value, plus its Selected flag, into the
        /// controls unchanged. Calling it from CreateChildControls does not rebuild anything,
        /// because of the nested EnsureChildControls guard.
        /// </summary>
        public virtual void SetValue()
        {
            EnsureChildControls();
            string text = this.planItem.BeginText, value = this.planItem.BeginValue, text1 = this.planItem.EndText, value1 = this.planItem.EndValue; bool isSelected = this.planItem.Selected;
            this.SetControlBeginValue(text, value);
            this.SetControlEndValue(text1, value1);
            if (null != this.prefixCheckCtrl)
            {
                this.prefixCheckCtrl.Checked = isSelected;
            }
        }

        /// <summary>
        /// 界面加载时 SetDefaultValue
        /// </summary>
        public virtual void SetDefaultValue()
        {
            // Starts from the plan item's current values, the same as SetValue.
            EnsureChildControls();
            string text = this.planItem.BeginText, value = this.planItem.BeginValue, text1 = this.planItem.EndText, value1 = this.planItem.EndValue; bool isSelected = this.planItem.Selected;

            // Each of the four values is substituted independently. For example, an empty
            // BeginValue with BeginDefault "5" becomes "5" while a non-empty BeginText is kept.
            text = string.IsNullOrEmpty(text) ? this.planItem.SearchItem.BeginDefaultText : text;
            value = string.IsNullOrEmpty(value) ? this.planItem.SearchItem.BeginDefault : value;
            text1 = string.IsNullOrEmpty(text1) ? this.planItem.SearchItem.EndDefaultText : text1;
            value1 = string.IsNullOrEmpty(value1) ? this.planItem.SearchItem.EndDefault : value1;

            // The end control is only set when a range item created it.
            SetControlValue(this.SearcherControl1, text, value);
            if (null != this.SearcherControl2) SetControlValue(this.SearcherControl2, text1, value1);

            if (null != this.prefixCheckCtrl)
            {
                this.prefixCheckCtrl.Checked = isSelected;
            }
        }

        #endregion

        /// <summary>
        /// Setting the current value again returns early. A real change builds the children and
        /// propagates the value to both value controls, but not to the labels or the prefix
        /// control.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                if (value == base.Enabled) return;

                EnsureChildControls();

                this.SetControlEnabled(this.SearcherControl1, value);
                this.SetControlEnabled(this.SearcherControl2, value);

                base.Enabled = value;
            }
        }

        /// <summary>
        /// 设置开始控件值
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected void SetControlBeginValue(string text, string value)
        {
            // Skips silently when the begin control was not built.
            if (null != this.SearcherControl1) this.SetControlValue(this.SearcherControl1, text, value);
        }

        /// <summary>
        /// 设置结束控件值
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected void SetControlEndValue(string text, string value)
        {
            // Skips silently when the end control was not built.
            if (null != this.SearcherControl2) this.SetControlValue(this.SearcherControl2, text, value);
        }

        /// <summary>
        /// 设置控件是否可用
        /// </summary>
        /// <param name="searchCtrl"></param>
        /// <param name="value"></param>
        protected virtual void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            // Only the control's own Enabled flag is set. Subclasses may override this for
            // controls that need more than that.
            if (null != searchCtrl) searchCtrl.Enabled = value;
        }

        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="searchCtrl"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected virtual void SetControlValue(WebControl searchCtrl, string text, string value)
        {
        }
        /// <summary>
        /// 获取控件的值
        /// </summary>
        /// <param name="searchCtrl"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected virtual void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            // The base implementation reports empty text and value.
            text = string.Empty;
            value = string.Empty;
        }

        /// <summary>
        /// 保证传入的控件是查询控件
        /// </summary>
        /// <typeparam name="TTargetType"></typeparam>
        public bool CheckControlType<TTargetType>(WebControl ctrl)
        {
            // A null control always yields false. Otherwise the result is a plain type test
            // against TTargetType.
            if (ctrl == null)
            {
                return false;
            }
            return ctrl is TTargetType;
        }
    }
}
