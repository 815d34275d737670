// Stand-in (037): platform types of Ufida.T.BAP.Web.Base.ObjectInfo that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base.ObjectInfo
{
    public static class ResourceHelper_RWS
    {
        public static dynamic RegisterJSResource(params object[] args) { return null; }
    }
}
