// Stand-in (037): platform types of Ufida.T.API.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.API.Interface
{
    public interface IOpanAPILog
    {
        dynamic GetAllLog(params object[] args);
    }
}
