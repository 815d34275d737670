// Stand-in (037): platform types of Ufida.T.SM.Login.UIP.controller that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Login.UIP.controller
{
    public class SessionAuthorizeAttribute : Attribute
    {
        public SessionAuthorizeAttribute(params object[] args) { }
    }
}
