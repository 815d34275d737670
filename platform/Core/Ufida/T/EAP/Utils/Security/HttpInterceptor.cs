// Stand-in (037): platform types of Ufida.T.EAP.Utils.Security that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Utils.Security
{
    public class HttpInterceptor
    {
        public static string HtmlEncode(string text) { return System.Web.HttpUtility.HtmlEncode(text); }
    }
}
