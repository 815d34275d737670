// Stand-in (037): platform types of Ufida.T.BAP.Web.Manager that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Manager
{
    public class SearchControlManager
    {
        public dynamic SearchControl { get; set; }
        public SearchControlManager() { }
        public SearchControlManager(params object[] args) { }
    }
}
