/*
 * Loads THelp.xml from the application root once, in the static constructor on first use, both as
 * a raw XmlDocument and as a TongHelpNode tree, and maps a page URL to a script that opens its
 * help page. The static constructor uses HttpContext.Current, so first use must happen during a
 * request.
 */
using System;
using System.Linq;
using System.Xml;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Util;

namespace Ufida.T.UIP.Util
{
    public sealed class THelpConfigManager
    {
        private static XmlDocument uipConfig;
        private THelpConfigManager()
        {
        }

        internal static XmlElement Root
        {
            get
            {
                return uipConfig.DocumentElement;
            }
        }

        private static TongHelpNode tongRoot = null;

        internal static TongHelpNode TongRoot
        {
            get
            {
                return tongRoot;
            }
        }

        static THelpConfigManager()
        {
            uipConfig = new XmlDocument();
            uipConfig.Load(HttpContext.Current.Server.MapPath("~/THelp.xml"));

            tongRoot = new TongHelpNode(HttpContext.Current.Server.MapPath("~/THelp.xml"));
        }

        /// <summary>
        /// Builds a window.open call with the module's helpPath after navigate=. For example,
        /// application path /app with helpPath x gives
        /// window.open('/app/WebHelp/T3Help.htm#navigate=x','','').
        /// </summary>
        public static string GetHelpUrlString(string currentPageUrl)
        {
            string applicationPath = HttpContext.Current.Request.ApplicationPath;
            if (applicationPath == "/")
            {
                applicationPath = string.Empty;
            }
            string helpUrl = applicationPath + "/WebHelp/T3Help.htm#navigate=" + GetHelpPath(currentPageUrl);
            return "window.open('" + helpUrl + "','','')";
        }

        /// <summary>
        /// Returns the helpPath of the first module whose pageUrl appears anywhere inside pageUrl,
        /// ignoring case, in dictionary enumeration order, so a short configured pageUrl also
        /// matches longer URLs that contain it. Returns about:blank when nothing matches, and
        /// throws for a null or empty pageUrl.
        /// </summary>
        private static string GetHelpPath(string pageUrl)
        {
            if (string.IsNullOrEmpty(pageUrl))
            {
                throw new Exception("pageUrl 为空!");
            }
            foreach (var subKey in TongRoot.SubSystemNodes)
            {
                foreach (var moduleKey in subKey.Value.Modules)
                {
                    if (!string.IsNullOrEmpty(moduleKey.Value.PageUrl) && pageUrl.ToLower().Contains(moduleKey.Value.PageUrl.ToLower()))
                    {
                        return moduleKey.Value.HelpPath;
                    }
                }
            }
            return "about:blank";
        }
    }
}
