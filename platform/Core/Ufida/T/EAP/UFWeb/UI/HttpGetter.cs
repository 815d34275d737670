// Stand-in (037): platform types of Ufida.T.EAP.UFWeb.UI that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.UFWeb.UI
{
    public static class HttpGetter
    {
        /// <summary>The request's value of name ("" when absent).</summary>
        public static string GetString(string name) { return System.Web.HttpContext.Current.Request[name] ?? string.Empty; }
        public static int GetInt(string name) { int i; int.TryParse(GetString(name), out i); return i; }
    }
}
