// Stand-in (037): platform types of Lanmeria.T.DST.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.T.DST.Interface
{
    public interface IDSTUser
    {
        dynamic UpdateTPlusSiteToDst(params object[] args);
    }
}
