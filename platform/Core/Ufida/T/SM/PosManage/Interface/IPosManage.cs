// Stand-in (037): platform types of Ufida.T.SM.PosManage.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.PosManage.Interface
{
    public interface IPosManage
    {
        dynamic GetAccounts(params object[] args);
        dynamic GetStores(params object[] args);
        dynamic GetPoss(params object[] args);
        dynamic Logoff(params object[] args);
    }
}
