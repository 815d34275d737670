/*
 * Renders a dialog as an outer div that holds a background layer and a three-row frame table,
 * whose corner and edge cells are drawn from theme images, with a title bar, a close link and a
 * content div where child controls render. RenderBeginTag leaves the table, middle row, content
 * cell and content div open, and RenderEndTag closes exactly those before finishing the frame, so
 * the two methods must change together. After the markup, Render writes a script that creates the
 * client object window[ClientID] and ties it to the background layer by id. Caption and
 * BackgroundOpacity are kept in control state.
 */
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using System;
using System.Linq;
using System.Text;
using System.Web.UI.Design;
using System.ComponentModel;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 适用于Ufida主题
    /// </summary>
    [ParseChildren(false)]
    [DefaultProperty("Caption")]
    [ToolboxData("<{0}:DivDialog runat=server></{0}:DivDialog>")]
    [Designer(typeof(ContainerControlDesigner))]
    public class DivDialog : WebControl
    {
        #region 属性
        /// <summary>
        /// The setter maps null to an empty string, so Caption never returns null, even when
        /// control state restores a null value.
        /// </summary>
        [Description("窗口标题"), DefaultValue(""), PersistenceMode(PersistenceMode.Attribute),
        Category("外观")]
        public string Caption
        {
            get { return _caption; }
            set { _caption = value == null ? string.Empty : value; }
        }

        private string _caption = string.Empty;

        /// <summary>
        /// Only 0 to 100 inclusive is accepted: 0 and 100 pass, while -1 or 120 throw
        /// ArgumentException. CreateBgLayer writes the value into the background layer's alpha
        /// filter.
        /// </summary>
        [Description("背景透明度"), DefaultValue("50"), PersistenceMode(PersistenceMode.Attribute),
        Category("外观")]
        public int BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set
            {
                if (value <= 100 && value >= 0)
                {
                    _backgroundOpacity = value;
                }
                else
                {
                    throw new ArgumentException("透明度为0~100之间的值");
                }
            }
        }
        private int _backgroundOpacity = 50;
        #endregion

        #region 事件
        private string _onShowing;
        /// <summary>
        /// 对话框正在显示前，可自定义客户端函数
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute), Category("客户端脚本事件")]
        public string OnShowing
        {
            get { return _onShowing; }
            set { _onShowing = value; }
        }

        private string _OnShown;
        /// <summary>
        /// 对话框已经显示后，可自定义客户端函数
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute), Category("客户端脚本事件")]
        public string OnShown
        {
            get { return _OnShown; }
            set { _OnShown = value; }
        }

        private string _OnClosing;
        /// <summary>
        /// 关闭对话框前，可自定义客户端函数
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute), Category("客户端脚本事件")]
        public string OnClosing
        {
            get { return _OnClosing; }
            set { _OnClosing = value; }
        }

        private string _OnClosed;
        /// <summary>
        /// 对话框已关闭后，可自定义客户端函数
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute), Category("客户端脚本事件")]
        public string OnClosed
        {
            get { return _OnClosed; }
            set { _OnClosed = value; }
        }
        #endregion

        /// <summary>
        /// The root element is a div, so base.RenderBeginTag opens a div and base.RenderEndTag
        /// closes it.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        #region ControlState
        /// <summary>
        /// Packs base state, caption and opacity into the three Triplet slots. LoadControlState
        /// reads the same slots in the same order, so the two methods must stay in step. OnInit's
        /// registration is what makes these methods take part in control state.
        /// </summary>
        protected override object SaveControlState()
        {
            object baseState = base.SaveControlState();
            Triplet triplet = new Triplet();
            triplet.First = baseState;
            triplet.Second = this._caption;
            triplet.Third = this._backgroundOpacity;
            return triplet;
        }
        /// <summary>
        /// Restores through the property setters, so a null caption becomes empty and the opacity
        /// is range-checked again. The (int) cast needs Third to hold the boxed int that
        /// SaveControlState stored.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            Triplet triplet = savedState as Triplet;
            base.LoadControlState(triplet.First);
            this.Caption = triplet.Second as string;
            this.BackgroundOpacity = (int)triplet.Third;
        }
        #endregion

        private HtmlGenericControl BackgroundLayer=null;

        /// <summary>
        /// 添加客户端JS
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            EnsureChildControls();
            // The include is registered under a fixed key, so every dialog on a page uses the same
            // name.
            this.Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));
            base.OnLoad(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // base.Render writes the whole element through RenderBeginTag, the contents and
            // RenderEndTag. The script is written after that closing tag, so the ids it refers to
            // already exist above it.
            base.Render(writer);
            this.RenderCreateClientObjScript(writer);
        }
        #region 生成脚本'id'='客户端对象名'
        private void RenderCreateClientObjScript(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            // For ClientID "dlg1" this builds window['dlg1'] = new
            // DivDialog('dlg1','dlg1_bgLayerdiv'). The second id must match the id given in
            // CreateBgLayer, and the first is the object that the close link calls Close() on.
            sb.Append("window['" + this.ClientID + "'] = new DivDialog('" + this.ClientID +
                "','" + this.ClientID + "_bgLayerdiv');");
            writer.Write("<script type=\"text/javascript\">" + sb.ToString() + "</script>");
        }
        #endregion

        #region 输出属性
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            writer.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "0px");
            // In design mode only margin and padding are set, so the dialog stays visible in the
            // designer. At runtime it starts hidden at the top-left corner with z-index 99010,
            // which is above the background layer's 2000.
            if (!this.DesignMode)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.ZIndex, "99010");
            }
        }
        #endregion

        #region 得到窗体的皮肤主题
        /// <summary>
        /// 得到页面的皮肤主题
        /// </summary>
        private string Skin
        {
            get
            {
                // Falls back to "Ufida" in design mode, or when the session has no "Skin" value or
                // an empty one.
                if (!this.DesignMode)
                {
                    String skin = TPContext.Current.Session["Skin"] as String;
                    return string.IsNullOrEmpty(skin) ? "Ufida" : skin;
                }
                return "Ufida";
            }
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            this.Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        private string GetImageUri(string imgName)
        {
            // Images always come from the Ufida theme folder, resolved from the application root,
            // whatever the Skin value is.
            return this.ResolveUrl("~/App_Themes/Ufida/images/MessageBox/" + imgName);
        }

        private string GetBackgroundUrl(string imgName, string repeatStyle)
        {
            // For example, ("div_top_bg.gif", "repeat-x") gives "url(<resolved image path>)
            // repeat-x". The one-argument overload leaves a trailing space after the closing
            // parenthesis.
            return "url(" + this.GetImageUri(imgName) + ") " + repeatStyle;
        }

        private string GetBackgroundUrl(string imgName)
        {
            return this.GetBackgroundUrl(imgName, string.Empty);
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // The outer div is opened first, then the background layer is written as its first
            // child, and the frame table follows it.
            base.RenderBeginTag(writer);
            CreateBgLayer().RenderControl(writer);

            // Attributes and styles queued with Add* attach to the next RenderBeginTag call, so
            // each group must sit directly before the tag it belongs to.
            writer.AddAttribute("cellspacing", "0");
            writer.AddAttribute("cellpadding", "0");
            writer.AddAttribute("border", "0");
            writer.AddStyleAttribute("background-color", "#F9F9F9");
            writer.AddStyleAttribute("border-width", "0px");
            writer.AddStyleAttribute("height", "100%");
            writer.AddStyleAttribute("width", "100%");
            writer.AddStyleAttribute("border-collapse", "collapse");
            writer.AddStyleAttribute("margin", "0px");
            writer.AddStyleAttribute("padding", "0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            {
                #region 第一行
                // The top row holds a 7px corner, the title cell and another 7px corner, all 25px
                // high.
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                //左上角
                {
                    writer.AddStyleAttribute("height", "25px");
                    writer.AddStyleAttribute("width", "7px");
                    writer.AddStyleAttribute("background", GetBackgroundUrl("div_top_left.gif"));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    {
                        writer.AddStyleAttribute("height", "25px");
                        writer.AddStyleAttribute("width", "7px");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);
                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();//td左上角
                }

                //中间(标题栏)
                {
                    writer.AddStyleAttribute("height", "25px");
                    writer.AddStyleAttribute("width", "100%");
                    writer.AddStyleAttribute("background", GetBackgroundUrl("div_top_bg.gif", "repeat-x"));
                    writer.AddStyleAttribute("cursor", "move");
                    writer.AddStyleAttribute("padding-top", "0px");
                    // The title cell and caption span take ids derived from ClientID, so the ids
                    // stay distinct for each dialog instance on a page.
                    writer.AddAttribute("id", this.ClientID + "_TitleBar");
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    {
                        writer.AddStyleAttribute("display", "inline");
                        writer.AddStyleAttribute("float", "left");
                        writer.AddStyleAttribute("overflow", "hidden");
                        writer.AddStyleAttribute("padding-top", "2px");
                        writer.AddStyleAttribute("margin-left", "0px");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);
                        // The caption is HTML-encoded before it is written.
                        writer.Write(" <span id='" + this.ClientID + "_caption' class='pl-top' style='font-family: 宋体; font-size: 12px; height:16px; '>" + System.Web.HttpUtility.HtmlEncode(this.Caption) + "</span>");
                        writer.RenderEndTag();


                        // The link calls Close() on the object created by
                        // RenderCreateClientObjScript. The href therefore depends on that script
                        // having run.
                        writer.AddAttribute("href", "javascript:window['" + this.ClientID + "'].Close()");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        writer.AddAttribute("alt", "关闭");
                        writer.AddAttribute("title", "关闭");
                        writer.AddAttribute("src", GetImageUri("u_33.gif"));
                        // The close icon shows u_3.gif while the mouse moves over it and returns
                        // to u_33.gif on mouse out.
                        writer.AddAttribute("onmousemove", "this.src='" + GetImageUri("u_3.gif") + "'");
                        writer.AddAttribute("onmouseout", "this.src='" + GetImageUri("u_33.gif") + "'");
                        writer.AddStyleAttribute("display", "inline");
                        writer.AddStyleAttribute("float", "right");
                        writer.AddStyleAttribute("width", "17px");
                        writer.AddStyleAttribute("height", "18px");
                        writer.AddStyleAttribute("cursor", "hand");
                        writer.AddStyleAttribute("border-width", "0px");
                        writer.RenderBeginTag(HtmlTextWriterTag.Img);
                        writer.RenderEndTag();

                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();
                }

                //右上角
                {
                    writer.AddStyleAttribute("height", "25px");
                    writer.AddStyleAttribute("width", "7px");
                    writer.AddStyleAttribute("background", GetBackgroundUrl("div_top_right.gif"));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    {
                        writer.AddStyleAttribute("height", "25px");
                        writer.AddStyleAttribute("width", "7px");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);
                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();//td右上角
                }
                writer.RenderEndTag();//第一行结束
                #endregion

                // The middle row holds a 7px left edge that repeats vertically, followed by the
                // content cell.
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                #region 第二行，主体
                {
                    writer.AddStyleAttribute("height", "100%");
                    writer.AddStyleAttribute("width", "7px");
                    writer.AddStyleAttribute("background", GetBackgroundUrl("div_top_left_bg.gif", "repeat-y"));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.RenderEndTag();//td

                    //主体
                    writer.AddStyleAttribute("height", "100%");
                    writer.AddStyleAttribute("width", "100%");
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    {
                        writer.AddStyleAttribute("height", "100%");
                        writer.AddStyleAttribute("width", "100%");
                        // This div, its td, the row and the table are left open here. Child
                        // content renders inside the div, and RenderEndTag closes them.
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    }

                }
                #endregion
            }
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Closes in reverse order: first the content div, then the content td. The right edge
            // cell is then added before the middle row is closed.
            writer.RenderEndTag();//div1
            writer.RenderEndTag();//td(主体)
            #region 第二行待 关闭
                writer.AddStyleAttribute("height", "100%");
                writer.AddStyleAttribute("width", "7px");
                writer.AddStyleAttribute("background", GetBackgroundUrl("div_top_right_bg.gif", "repeat-y"));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
            #endregion
            writer.RenderEndTag();//td右角
            writer.RenderEndTag();//第二行结束
            #region 第三行
            // The bottom row is 7px high, with no-repeat corners and a bottom edge that repeats
            // horizontally.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            #region 左下角
            {
                writer.AddStyleAttribute("height", "7px");
                writer.AddStyleAttribute("width", "7px");
                writer.AddStyleAttribute("background", GetBackgroundUrl("div_bottom_left.gif", "no-repeat"));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.RenderEndTag();
            }
            #endregion
            #region 中间部分
            {
                writer.AddStyleAttribute("height", "7px");
                writer.AddStyleAttribute("width", "100%");
                writer.AddStyleAttribute("background", GetBackgroundUrl("div_bottom_bg.gif", "repeat-x"));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.RenderEndTag();
            }
            #endregion
            #region 右下角
            {
                writer.AddStyleAttribute("height", "7px");
                writer.AddStyleAttribute("width", "7px");
                writer.AddStyleAttribute("background", GetBackgroundUrl("div_bottom_right.gif", "no-repeat"));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.RenderEndTag();
            }
            #endregion
            writer.RenderEndTag();//第三行结束
            #endregion
            writer.RenderEndTag();//table
            // Closes the outer div that base.RenderBeginTag opened.
            base.RenderEndTag(writer);
        }

        /// <summary>
        /// Builds a new layer on each call. It is hidden, white, placed at 0,0 with z-index 2000,
        /// below the dialog's 99010, and BackgroundOpacity 50 gives "alpha(opacity=50)". Its id
        /// must equal the second argument in the client script.
        /// </summary>
        private HtmlGenericControl CreateBgLayer()
        {
            HtmlGenericControl bgdiv = new HtmlGenericControl("div");

            bgdiv.Style.Add(HtmlTextWriterStyle.Position, "absolute");
            bgdiv.Style.Add(HtmlTextWriterStyle.ZIndex, "2000");
            bgdiv.Style.Add(HtmlTextWriterStyle.Left, "0px");
            bgdiv.Style.Add(HtmlTextWriterStyle.Top, "0px");
            bgdiv.Style.Add(HtmlTextWriterStyle.Filter, "alpha(opacity=" + this.BackgroundOpacity.ToString() + ")");
            bgdiv.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#ffffff");
            bgdiv.Style.Add(HtmlTextWriterStyle.Display, "none");
            bgdiv.Attributes.Add("id", this.ClientID + "_bgLayerdiv");
            bgdiv.Attributes.Add("unselectable", "on");

            return bgdiv;
        }
    }


}
