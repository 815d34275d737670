// Stand-in for AjaxPro: type registration. Registering a type includes its client proxy in the page being served: the script
// the handler answers to a GET of ajaxpro/<Type full name>,<Assembly>.ashx.
using System;
using System.Web;
using System.Web.UI;

namespace AjaxPro
{
    public class Utility
    {
        public static void RegisterTypeForAjax(Type type)
        {
            RegisterTypeForAjax(type, HttpContext.Current == null ? null : HttpContext.Current.Handler as Page);
        }

        public static void RegisterTypeForAjax(Type type, Page page)
        {
            if (page == null) return;
            string url = (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/') + "/ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx";
            page.ClientScript.RegisterClientScriptInclude(typeof(Utility), type.FullName, url);
        }

        public static void RegisterTypeForAjaxNonDefaultScript(Type type)
        {
            RegisterTypeForAjax(type);
        }
    }

    public class Utility_RWS : Utility
    {
        public static void RegisterConverterForAjax(EnumConverter converter)
        {
            JavaScriptSerializer.Converters.Add(converter);
        }
    }
}
