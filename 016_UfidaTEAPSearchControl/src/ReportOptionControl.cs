/*
 * Renders a div holding a panel with a column-settings link, a label and a two-item radio list
 * that chooses the report display style, plus a hidden field carrying the chosen style.
 * DisplayStyle reads the hidden field first and falls back to the radio selection, and its setter
 * updates both. Child controls are built in OnInit, and the properties call EnsureChildControls
 * before use. After the markup, an inline script creates a client object under window[ClientID]
 * and hands it the panel, field, radio inputs, current style, read-only flag and change callback.
 */
using System;
using System.Drawing;
using System.Text;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.Common;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.SearchControl
{
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ReportOptionControl : CompositeControl
    {
        #region 私有字段
        /// <summary>
        /// 报表引擎服务
        /// </summary>
        private IReportService reportService = Ufida.T.EAP.Aop.ServiceFactory.getService<IReportService>();

        private AdvancedSearchControlFooterTemplateContainer container;

        private CheckBox chkIsDirectSearch;

        private RadioButtonList radButtonList;
        private Panel displayStylePanel;
        /// <summary>
        /// 保存显示风格的值
        /// </summary>
        private HiddenField valueField;

        /// <summary>
        /// 是否只读
        /// </summary>
        private Boolean displayStyleReadOnly;

        /// <summary>
        /// 客户端代码
        /// </summary>
        private string onIsDirectSearchChanged = string.Empty;

        /// <summary>
        /// 客户端事件--方向风格改变后
        /// </summary>
        private string onDisplayStyleChanged = string.Empty;

        #endregion


        public bool DisplayStyleReadOnly
        {
            get { return displayStyleReadOnly; }
            set { displayStyleReadOnly = value; }
        }

        public string OnDisplayStyleChanged
        {
            get { return onDisplayStyleChanged; }
            set { onDisplayStyleChanged = value; }
        }

        #region 事件

        protected override void OnInit(EventArgs e)
        {
            this.EnsureChildControls();
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }


        void SearchPlanManager_BeforeSavePlan(object sender, PlanManageEventArgs e)
        {
        }

        #endregion

        #region 重写的属性

        
        public Panel DisplayStylePanel
        {
            get
            {
                // Builds the children so the panel is never null here.
                this.EnsureChildControls();
                return displayStylePanel;
            }
        }
        public CheckBox DirectSearchCheckBox
        {
            get
            {
                this.EnsureChildControls();
                return this.chkIsDirectSearch;
            }
        }
        /// <summary>
        /// 显示风格
        /// </summary>
        public int DisplayStyle
        {
            get
            {
                this.EnsureChildControls();
                
                // While the hidden field is empty, for example before the setter has run, the
                // result is 1 when "平级显示" is selected and 0 otherwise.
                if (String.IsNullOrEmpty(valueField.Value))
                {
                    return this.radButtonList.Items.FindByText("平级显示").Selected == true ? 1 : 0;
                }

                // int.Parse throws if the field holds non-numeric text.
                return int.Parse(valueField.Value);
            }
            set
            {
                this.EnsureChildControls();

                // A value of 1 selects the first item and 0 the second; any other value, such as
                // 2, clears both items, yet the hidden field still stores 2 and the getter returns
                // 2.
                this.radButtonList.Items.FindByText("平级显示").Selected = value == 1;
                this.radButtonList.Items.FindByText("层级显示").Selected = value == 0;

                valueField.Value = value.ToString();

            }
        }
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Renders the outer element as a div.
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // The outer div gets a fixed font, a 12px size and 4px padding.
            writer.AddStyleAttribute(HtmlTextWriterStyle.FontFamily, "宋体");
            writer.AddStyleAttribute(HtmlTextWriterStyle.FontSize, "12px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px");
        }



        #endregion


        #region 客户端输出

        //进入客户端处理
        private void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            StringBuilder clientScriptBuilder = new StringBuilder();
            clientScriptBuilder.Append("window['" + ClientID + "'] = new ReportOptionControl('" + ClientID + "');");
            clientScriptBuilder.Append("window['" + ClientID + "'].DomElement = document.getElementById('" + ClientID + "');");


            // The client receives the panel element when the panel is visible and null when it is
            // hidden.
            clientScriptBuilder.Append("window['" + ClientID + "'].DisplyStylePanel = "
             + (this.DisplayStylePanel.Visible ? "document.getElementById('" + this.DisplayStylePanel.ClientID + "');"
    : "null;"));

            clientScriptBuilder.Append("window['" + ClientID + "'].DisplayStyleField = document.getElementById('" + this.valueField.ClientID + "');");
            // RadioButtonList renders its item inputs with the ids ClientID_0 and ClientID_1, so
            // _H maps to "平级显示" and _V to "层级显示".
            clientScriptBuilder.Append("window['" + ClientID + "'].DisplyStyleCheckBox_H = " + (this.radButtonList.Visible ? "document.getElementById('" + this.radButtonList.ClientID + "_0');" : "null;"));
            clientScriptBuilder.Append("window['" + ClientID + "'].DisplyStyleCheckBox_V = " + (this.radButtonList.Visible ? "document.getElementById('" + this.radButtonList.ClientID + "_1');" : "null;"));
            // Sends the value resolved by the DisplayStyle getter, either the hidden field value
            // or the radio fallback.
            clientScriptBuilder.Append("window['" + ClientID + "'].DisplayStyle = " + this.DisplayStyle.ToString() + ";");
            // ToLower turns "True" into "true", making it a valid JavaScript literal.
            clientScriptBuilder.Append("window['" + ClientID + "'].DisplayStyleReadOnly = " + this.DisplayStyleReadOnly.ToString().ToLower() + ";");
            clientScriptBuilder.Append("window['" + ClientID + "'].OnDisplayStyleChanged = " + (string.IsNullOrEmpty(OnDisplayStyleChanged) ? "null;" : OnDisplayStyleChanged) + ";");
            //////初始化客户端组件
            clientScriptBuilder.Append("window['" + ClientID + "'].Init();");

            writer.Write("<script type=\"text/javascript\">");
            writer.Write(clientScriptBuilder.ToString());
            writer.Write("</script>");
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The script follows the markup, so its getElementById lookups find the rendered
            // elements.
            base.Render(writer);
            RenderCreateClientObjScript(writer);
        }
        #endregion



        /// <summary>
        /// Called when [creating children].
        /// </summary>
        protected override void CreateChildControls()
        {
            CreateChildControlsHierarchy();
        }



        /// <summary>
        /// 创建报表方案主面板
        /// </summary>
        private void CreateChildControlsHierarchy()
        {

            //栏目设置和显示风格
            this.displayStylePanel = new Panel();
            // Fixed IDs keep the ClientIDs predictable for the client script.
            this.displayStylePanel.ID = "displayStylePanel";
            this.Controls.Add(this.displayStylePanel);
            this.displayStylePanel.Attributes.Add("class", "panelstyle");


            //跳转栏目设置
            HyperLink columnSetLink = new HyperLink();
            columnSetLink.ID = "ReportColumnSet";
            columnSetLink.CssClass = "hrefstyle";
            // Defers to the page-level RptSearchEventEntry and returns its result, so returning
            // false cancels the link's navigation.
            columnSetLink.Attributes.Add("onclick", "return RptSearchEventEntry('ReportColumnSet');");
            columnSetLink.Text = "横排栏目设置";
            this.displayStylePanel.Controls.Add(columnSetLink);

            HyperLink dispalyStyleLink = new HyperLink();
            dispalyStyleLink.ID = "Title4DisplayStyle";
            dispalyStyleLink.CssClass = "p1style";
            // The link serves only as a label and does nothing when clicked.
            dispalyStyleLink.Attributes.Add("onclick", "javascript:void(0);");
            dispalyStyleLink.Text = "显示风格:";
            this.displayStylePanel.Controls.Add(dispalyStyleLink);
            this.radButtonList = new RadioButtonList();
            this.radButtonList.SelectedIndexChanged += new EventHandler(radButtonList_SelectedIndexChanged);
            this.displayStylePanel.Controls.Add(radButtonList);
            this.radButtonList.Attributes.Add("class", "rblstyle");
            // Two columns place the two style options side by side.
            this.radButtonList.RepeatColumns = 2;
            this.radButtonList.RepeatDirection = RepeatDirection.Vertical;
            // The items have no explicit Value, so each Value equals its Text; DisplayStyle
            // therefore finds them by their text.
            ListItem flit = new ListItem();
            flit.Text = "平级显示";
            flit.Attributes.Add("class", "vch-label");
            radButtonList.Items.Add(flit);
            flit = new ListItem();
            flit.Text = "层级显示";
            flit.Attributes.Add("class", "vch-label");
            radButtonList.Items.Add(flit);
            // Added to the control itself rather than to the panel, so the field still renders
            // when the panel is hidden.
            this.valueField = new HiddenField();
            this.valueField.ID = "displayStyleValue";
            this.Controls.Add(this.valueField);


        }



        /// <summary>
        /// 显示风格客户端修改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radButtonList_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

    }
}
