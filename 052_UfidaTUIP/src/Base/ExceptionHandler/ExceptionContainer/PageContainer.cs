/*
 * Delivers the alert script as a page startup script, which ASP.NET wraps in script tags.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer
{
    internal class PageContainer : IContainer
    {
        private Page page;
        internal PageContainer(Page p)
        {
            page = p;
        }

        #region IContainer 成员

        public void Show(string exc)
        {
            if (page == null)
                return;
            // The fixed key allows one error script per page type and request, so later errors in
            // the same request are dropped.
            if (!page.ClientScript.IsStartupScriptRegistered(page.GetType(), "error_js"))
            {
                page.ClientScript.RegisterStartupScript(page.GetType(), "error_js", exc, true);
            }
        }

        #endregion
    }
}
