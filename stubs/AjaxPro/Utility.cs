// Stand-in for AjaxPro: type registration. The handler finds the type from the URL, so registering writes no client script.
using System;
using System.Web.UI;

namespace AjaxPro
{
    public class Utility
    {
        public static void RegisterTypeForAjax(Type type) { }

        public static void RegisterTypeForAjax(Type type, Page page) { }

        public static void RegisterTypeForAjaxNonDefaultScript(Type type) { }
    }

    public class Utility_RWS : Utility
    {
        public static void RegisterConverterForAjax(EnumConverter converter)
        {
            JavaScriptSerializer.Converters.Add(converter);
        }
    }
}
