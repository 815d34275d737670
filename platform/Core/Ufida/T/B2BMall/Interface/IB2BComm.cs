// Stand-in (037): platform types of Ufida.T.B2BMall.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.B2BMall.Interface
{
    public interface IB2BComm
    {
        dynamic DisableCorpInB2B(string dsName, string orgId, out string message);
    }
}
