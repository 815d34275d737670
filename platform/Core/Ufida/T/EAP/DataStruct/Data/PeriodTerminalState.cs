// Stand-in (037): platform types of Ufida.T.EAP.DataStruct.Data that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DataStruct.Data
{
    public enum PeriodTerminalState
    {
        eEndLock, eNoStop
    }
}
