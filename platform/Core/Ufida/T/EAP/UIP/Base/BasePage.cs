using System;

namespace Ufida.T.EAP.UIP.Base
{
    /// <summary>The root of the platform's pages: a System.Web page of a signed-in user.</summary>
    public partial class BasePage : Lanmeria.EAP.TSystem.Web.UI.Page
    {
        /// <summary>A value of the page kept under a key and a name: for the whole site, or in the user's session.</summary>
        protected void SetCache(string key, string name, object value, bool global)
        {
            if (global) System.Web.HttpRuntime.Cache[key + "_" + name] = value; else Session[key + "_" + name] = value;
        }

        protected object GetCache(string key, string name, bool global)
        {
            return global ? System.Web.HttpRuntime.Cache[key + "_" + name] : Session[key + "_" + name];
        }

        protected void RemoveCache(string key, string name, bool global)
        {
            if (global) System.Web.HttpRuntime.Cache.Remove(key + "_" + name); else Session.Remove(key + "_" + name);
        }
    }
}
