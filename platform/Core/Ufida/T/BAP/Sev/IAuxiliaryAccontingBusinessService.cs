// Stand-in (037): platform types of Ufida.T.BAP.Sev that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Sev
{
    public interface IAuxiliaryAccontingBusinessService
    {
        dynamic IsAuxiliaryAccountUsed(params object[] args);
    }

    public interface IAuxiliaryAccontingBusinessStartusingService
    {
        dynamic HasImplementation(params object[] args);
        dynamic UpdateSummarySet(params object[] args);
    }
}
