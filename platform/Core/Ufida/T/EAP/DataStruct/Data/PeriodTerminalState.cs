// Stand-in (037): platform types of Ufida.T.EAP.DataStruct.Data that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DataStruct.Data
{
    /// <summary>A period's FI/Biz state as SM_Period keeps it: 0 open, 1 closed (2 business closed only); a period before the start period is locked.</summary>
    public enum PeriodTerminalState
    {
        eEndLock = 3, eNoStop = 0
    }
}
