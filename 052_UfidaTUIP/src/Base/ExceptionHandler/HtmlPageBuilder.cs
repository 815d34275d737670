/*
 * Replaces the current response with a small standalone HTML page that loads scripts and runs a
 * startup script. Handlers use it when an alert must be shown outside the normal page. GetHtml
 * assembles the page, Build decides whether to write it, and ClearResponse discards the buffered
 * output, writes the page and ends the response. The postback flag and response object are
 * captured from the control's page when the builder is created.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Text;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    public class HtmlPageBuilder
    {
        private Control container;
        private bool isPostBack;
        private HttpResponse response;
        /// <summary>
        /// Always loaded after any caller scripts, so MessageBox is available to the startup
        /// script.
        /// </summary>
        private const string DEFAULT_INCLUDE_SCRIPT = "JS/MessageBox.js";

        public HtmlPageBuilder(Control _container)
        {
            container = _container;
            isPostBack = _container.Page.IsPostBack;
            response = _container.Page.Response;
        }

        private string GetMultiLanguageText()
        {
            return HttpContext.GetGlobalResourceObject("UA", "UA_Common_ClientTip_OK").ToString();
        }

        public void Build(string includeScript, string startupScript)
        {
            string html = GetHtml(includeScript, startupScript);
            // On a postback the built page is not written; the loop can only return early when it
            // finds an HtmlForm.
            if (isPostBack)
            {
                foreach (Control ctl in container.Page.Controls)
                {
                    if (ctl is HtmlForm)
                    {
                        return;
                    }
                }
            }
            else
            {
                ClearResponse(html);
            }
        }

        private void ClearResponse(string html)
        {
            response.Clear();
            //解决script标签中的字符串被close掉的情况
            if (html.Contains("</script>"))
            {
                // The page from GetHtml always contains a closing script tag, so this branch runs.
                // Each closing tag is written in two calls, "</scri" and "pt>".
                string[] pieces = html.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < pieces.Length; i++)
                {
                    response.Write(pieces[i]);
                    if (i != pieces.Length - 1)
                    {
                        response.Write("</scri");
                        response.Write("pt>");
                    }
                }
            }
            response.Charset = "utf-8";
            // Response.End stops the request here, so code after Build does not run for this
            // request.
            this.response.End();
        }

        private string GetHtml(string includeScript, string startupScript)
        {
            StringBuilder html = new StringBuilder();
            html.Append(@"<html><head>");
            // Example: "a.js,b.js" becomes "a.js,b.js,JS/MessageBox.js" and yields three script
            // tags, while null or empty yields only the default one. Each path gets the ../ prefix
            // from Util.GetRelationPath.
            if (string.IsNullOrEmpty(includeScript))
            {
                includeScript = DEFAULT_INCLUDE_SCRIPT;
            }
            else
            {
                includeScript += "," + DEFAULT_INCLUDE_SCRIPT;
            }
            html.Append(@"<link rel=""stylesheet"" type=""text/css"" href=""" + Ufida.T.UIP.ExceptionHandler.Util.Util.GetRelationPath() + @"App_Themes/Ufida/common.css""></link>");
            foreach (string scriptPath in includeScript.Split(new char[] { ',' }))
            {
                html.Append(@"<script charset=""utf-8"" type=""text/javascript"" src=""" + Ufida.T.UIP.ExceptionHandler.Util.Util.GetRelationPath() + scriptPath + @"""></script>");
            }
            html.Append(@"</head><body>");
            html.Append(@"<script type=""text/javascript"">");
            // Publishes the localized OK text as a global variable, and also on the top window
            // when that window exposes logout.
            html.Append(@"var UA_Common_ClientTip_OK='" + GetMultiLanguageText() + "';");
            html.Append(@"if(top && top.logout) top.UA_Common_ClientTip_OK='" + GetMultiLanguageText() + "';");
            html.Append(startupScript);
            html.Append(@"</script>");
            html.Append(@"</body>");
            html.Append(@"</html>");
            return html.ToString();
        }
    }
}
