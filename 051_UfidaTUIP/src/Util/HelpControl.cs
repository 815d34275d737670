/*
 * Adds a help icon, wrapped in an absolutely positioned div, to a given control. Clicking the icon
 * runs the script THelpConfigManager builds to open the help page for the current page URL. The
 * two overloads differ in placement and skin. The first puts the div 4px from the top, sets its
 * right offset through a startup script when the control is on a page, and uses a fixed skin
 * folder. The second pins the div to the top-right corner and reads the skin name from the
 * session.
 */
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Ufida.T.BAP.Util;

namespace Ufida.T.UIP.Util
{
    public class HelpControl
    {
        public static void PutContainer(Control container, string currentPageUrl)
        {
            HtmlGenericControl imgHelpContainer = new HtmlGenericControl("div");
            // The startup script registered below finds the div by this ID, so the ID and the
            // script must stay in step.
            imgHelpContainer.ID = "imgHelpContainer";

            imgHelpContainer.Style.Add("position", "absolute");
            imgHelpContainer.Style.Add("top", "4px");
            if (container.Page != null)
            {
                // Registered under the key img_help for typeof(Page), so ClientScriptManager
                // ignores a repeat registration on the same page.
                container.Page.ClientScript.RegisterStartupScript(typeof(Page), "img_help", "document.getElementById('imgHelpContainer').style.right = 2 + 'px';", true);
            }
            else
            {
                // With no page there is no script to run, so the right offset is set with CSS
                // expression() syntax instead; only Internet Explorer evaluates that syntax.
                imgHelpContainer.Style.Add("right", "expression((2)+'px')");
            }
            imgHelpContainer.Style.Add(HtmlTextWriterStyle.ZIndex, "0");

            HtmlImage img_help = new HtmlImage();
            img_help.ID = "img_help";
            img_help.Style.Add("float", "right");
            img_help.Style.Add(HtmlTextWriterStyle.ZIndex, "20000");
            img_help.Style.Add("margin-right", "3px");
            string applicationPath = HttpContext.Current.Request.ApplicationPath;
            // An application at the site root reports "/", which is dropped so the image path does
            // not start with a double slash. For example, an application path of /app gives
            // /app/App_Themes/...
            if (applicationPath == "/")
            {
                applicationPath = string.Empty;
            }           
            string skin = "Ufida";
            img_help.Src = applicationPath + "/App_Themes/" + skin + "/images/Top/help.png";
            // The onclick text is the window.open call that GetHelpUrlString returns, prefixed
            // with javascript:.
            img_help.Attributes.Add("onclick", "javascript:" + THelpConfigManager.GetHelpUrlString(currentPageUrl));
            img_help.Alt = "帮助"; 
            imgHelpContainer.Controls.Add(img_help);
            container.Controls.Add(imgHelpContainer);
        }

        /// <summary>
        /// Pins the div at top 0 and right 0 with no startup script, and gives the image a 5px
        /// right margin.
        /// </summary>
        public static void PutContainer(Control container, string currentPageUrl,bool haveMargin)
        {
            HtmlGenericControl imgHelpContainer = new HtmlGenericControl("div");
            imgHelpContainer.ID = "imgHelpContainer";

            imgHelpContainer.Style.Add("position", "absolute");
            imgHelpContainer.Style.Add("top", "0px");
            imgHelpContainer.Style.Add("right","0px");
            imgHelpContainer.Style.Add(HtmlTextWriterStyle.ZIndex, "0");

            HtmlImage img_help = new HtmlImage();
            img_help.ID = "img_help";
            img_help.Style.Add("float", "right");
            img_help.Style.Add(HtmlTextWriterStyle.ZIndex, "20000");
            img_help.Style.Add("margin-right", "5px");
            string applicationPath = HttpContext.Current.Request.ApplicationPath;
            if (applicationPath == "/")
            {
                applicationPath = string.Empty;
            }
            // The skin folder comes from the session value "Skin", so the icon path follows the
            // skin stored for the session.
            string skin = SessionStateManager.GetSession<string>("Skin");
            img_help.Src = applicationPath + "/App_Themes/" + skin + "/images/Top/help.png";
            img_help.Attributes.Add("onclick", "javascript:" + THelpConfigManager.GetHelpUrlString(currentPageUrl));
            img_help.Alt = "帮助";
            imgHelpContainer.Controls.Add(img_help);
            container.Controls.Add(imgHelpContainer);
        }
    }
}
