// Stand-in (037): platform types of Ufida.T.BAP.Base.Log that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.Log
{
    public static class OperationLog
    {
        public static dynamic AddLog(params object[] args) { return null; }
    }
}
