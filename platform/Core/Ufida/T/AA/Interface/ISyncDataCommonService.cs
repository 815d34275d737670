// Stand-in (037): platform types of Ufida.T.AA.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.AA.Interface
{
    public interface ISyncDataCommonService
    {
        dynamic NewSingleArchiveSyncTableAllSolution(params object[] args);
    }
}
