// Stand-in (037): platform types of Ufida.T.EAP.UFWeb.UI that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.UFWeb.UI
{
    public static class HttpGetter
    {
        public static dynamic GetString(params object[] args) { return null; }
        public static dynamic GetInt(params object[] args) { return null; }
    }
}
