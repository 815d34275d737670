// Stand-in (037): platform types of Ufida.T.SM.PosManage.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.PosManage.Interface
{
    public interface IPosManage
    {
        Ufida.T.EAP.Data.UFTable GetAccounts();
        Ufida.T.EAP.Data.UFTable GetStores(string account);
        Ufida.T.EAP.Data.UFTable GetPoss(string account, string store, string status);
        void Logoff(string ids);
    }
}
