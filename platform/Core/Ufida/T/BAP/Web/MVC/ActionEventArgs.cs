// Stand-in (037): platform types of Ufida.T.BAP.Web.MVC that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.MVC
{
    public class ActionEventArgs
    {
    }

    public interface ITController
    {
    }

    public interface ITView
    {
    }

    public class RequestContext
    {
        public dynamic Page { get; set; }
        public dynamic HttpContext { get; set; }
        public dynamic QueryString { get; set; }
    }
}
