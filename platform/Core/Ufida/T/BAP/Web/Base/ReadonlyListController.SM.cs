// Stand-in (037): the members of ReadonlyListController that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web.SessionState;
using System.Web;
using System;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.BAP.Web.Base
{
    public partial class ReadonlyListController<TService, TDTO>
    {
        /// <summary>The site's server utility (the request's).</summary>
        public ListServerUtility Server { get; } = new ListServerUtility();
    }

    /// <summary>The server utility as the list controllers' code uses it: MapPath hands back the site's path spelt the Windows way
    /// ("\"), as the code cuts and joins it (MONO_IOMAP=all reads it back on Linux); UrlEncode is the request's.</summary>
    public class ListServerUtility
    {
        public string MapPath(string path) { return HttpContext.Current.Server.MapPath(path).Replace('/', '\\'); }

        public string UrlEncode(string s) { return HttpContext.Current.Server.UrlEncode(s); }
    }
}
