// Stand-in (037): platform types of Ufida.T.EAP.DALREVIK.Import that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DALREVIK.Import
{
    public class CSPUrlManager
    {
        public dynamic GetRegOrgPageRedirectUrl(params object[] args) { return null; }
        public CSPUrlManager() { }
        public CSPUrlManager(params object[] args) { }
    }
}
