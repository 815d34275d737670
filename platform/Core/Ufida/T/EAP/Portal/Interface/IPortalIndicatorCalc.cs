// Stand-in (037): platform types of Ufida.T.EAP.Portal.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Portal.Interface
{
    public interface IPortalIndicatorCalc
    {
        dynamic BeginRunAcctIndicators(params object[] args);
    }
}
