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
        public WebVoucher() : base(HtmlTextWriterTag.Div) { }

        public event VoucherDtoEventHandler BeforeSetDto;
        public event VoucherDtoEventHandler AfterSetDto;
        public event VoucherDtoEventHandler AfterGetDto;
    }

    public delegate void VoucherDtoEventHandler(object sender, VoucherDtoEventArgs e);

    public class VoucherDtoEventArgs : System.EventArgs
    {
        public Ufida.T.EAP.Domains.DTO Dto { get; set; }
    }
}
