// Stand-in (037): platform types of Ufida.T.EAP.NetJoin.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.NetJoin.Interface
{
    public interface INetJoinIPReporter
    {
        dynamic IPReporting(params object[] args);
        bool CheckNetWork(params object[] args);
    }
}
