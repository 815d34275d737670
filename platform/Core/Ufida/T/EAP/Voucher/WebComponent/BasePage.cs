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

    /// <summary>
    /// The voucher (card) control: a div of the card's fields; the DTO shown is set and read through its events
    /// (the browser's voucher script is not here). Its assembly holds the voucher's web resources.
    /// </summary>
    public class WebVoucher : System.Web.UI.WebControls.WebControl
    {
        public enum EnumAlignment { Left, Up }

        private Ufida.T.EAP.Domains.DTO dto;

        public WebVoucher() : base(HtmlTextWriterTag.Div) { }

        public event VoucherDtoEventHandler BeforeSetDto;
        public event VoucherDtoEventHandler AfterSetDto;
        public event VoucherDtoEventHandler AfterGetDto;

        public System.Collections.Generic.List<Ufida.T.EAP.WebControls.Grid.TongGrid> Grids { get; } = new System.Collections.Generic.List<Ufida.T.EAP.WebControls.Grid.TongGrid>();
        public System.Collections.Generic.List<LabelControl> LabelControls { get; } = new System.Collections.Generic.List<LabelControl>();
        public EnumEditState EditState { get; set; }
        public EnumAlignment LabelAlignment { get; set; }
        public PromptLayer PromptLayer { get; } = new PromptLayer();
        public bool DataChanged { get; set; }
        public bool ShowFoot { get; set; }
        public string OnControlDataCheck { get; set; }
        public string ErrorMessage { get; set; }

        public LabelControl getLabelControl(string id)
        {
            return LabelControls.Find(c => c.ID == id);
        }

        /// <summary>Shows the DTO: each label control's field takes the DTO's value.</summary>
        public void SetDto(Ufida.T.EAP.Domains.DTO value)
        {
            if (BeforeSetDto != null) BeforeSetDto(this, value);
            dto = value;
            foreach (LabelControl c in LabelControls) c.Value = value == null ? null : value.GetFieldValue(c.FieldName);
            if (AfterSetDto != null) AfterSetDto(this, value);
        }

        /// <summary>The DTO shown, with the label controls' values.</summary>
        public Ufida.T.EAP.Domains.DTO GetDto()
        {
            foreach (LabelControl c in LabelControls)
            {
                System.Reflection.PropertyInfo p = dto == null ? null : dto.GetType().GetProperty(c.FieldName);
                if (p != null && p.CanWrite && c.Value != null) p.SetValue(dto, System.Convert.ChangeType(c.Value, System.Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
            }
            if (AfterGetDto != null) AfterGetDto(this, dto);
            return dto;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ErrorMessage)) writer.Write("<div class=\"error\">" + System.Web.HttpUtility.HtmlEncode(ErrorMessage) + "</div>");
            foreach (LabelControl c in LabelControls) c.RenderControl(writer);
            foreach (Ufida.T.EAP.WebControls.Grid.TongGrid g in Grids) g.RenderControl(writer);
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

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(System.Web.HttpUtility.HtmlEncode(Title) + ": <span id=\"" + FieldName + "\">" + System.Web.HttpUtility.HtmlEncode(System.Convert.ToString(Value)) + "</span>");
        }
    }
}
