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

    /// <summary>The assembly of the voucher's web resources.</summary>
}
