// Stand-in (037): platform types of Ufida.T.SM.Interface.AccountOption that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.AccountOption
{
    public interface ISYSAccInformationService
    {
        dynamic AccInformationToSysDb(params object[] args);
        dynamic Update(params object[] args);
    }
}
