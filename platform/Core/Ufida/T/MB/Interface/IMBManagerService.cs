// Stand-in (037): platform types of Ufida.T.MB.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.MB.Interface
{
    public interface IMBManagerService
    {
        dynamic CheckYKJAndUpdateAppVersion(params object[] args);
        dynamic UpdateYKJAppVersion(params object[] args);
    }
}
