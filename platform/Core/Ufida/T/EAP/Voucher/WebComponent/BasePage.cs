using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ufida.T.EAP.Voucher.WebComponent
{
    /// <summary>Registers the style sheets and scripts a control needs on its page.</summary>
    public static class BasePage
    {
        public static void addCss(Page page, string key, string media, string path)
        {
            if (page == null || page.Header == null || page.Items["css:" + key] != null) return;
            page.Items["css:" + key] = path;
            HtmlLink link = new HtmlLink { Href = path };
            link.Attributes["rel"] = "stylesheet";
            link.Attributes["type"] = "text/css";
            page.Header.Controls.Add(link);
        }

        /// <summary>The common scripts and language resources: served by the site's own pages (not here).</summary>
        public static void regCommonRes(Control control)
        {
        }

        public static void regLangugeResourceJS(Control control)
        {
        }
    }

    public enum EnumEditState { Read, Add, Edit }

    public delegate void VoucherDtoEventHandler(WebVoucher voucher, Ufida.T.EAP.Domains.DTO dto);

    public class PromptLayer
    {
        public string PromptWidth { get; set; }
    }

    /// <summary>A voucher field: its label and value (span id = the field name).</summary>
    public class LabelControl : System.Web.UI.WebControls.WebControl
    {
        public LabelControl() : base(HtmlTextWriterTag.Div) { }

        public string FieldName { get; set; }
        public string Title { get; set; }
        public object Value { get; set; }
        public bool AddReadOnly { get; set; }
        public bool EditReadOnly { get; set; }
        /// <summary>The value as shown: a reference (a DTO) by its name.</summary>
        public string Text { get { return Value is Ufida.T.EAP.Domains.DTO ? ((Ufida.T.EAP.Domains.DTO)Value).Name : System.Convert.ToString(Value); } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(System.Web.HttpUtility.HtmlEncode(Title) + ": <span id=\"" + FieldName + "\">" + System.Web.HttpUtility.HtmlEncode(Text) + "</span>");
        }
    }
}
