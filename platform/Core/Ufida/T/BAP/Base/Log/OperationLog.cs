// Stand-in (037): platform types of Ufida.T.BAP.Base.Log that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.SM.CommonInterface;

namespace Ufida.T.BAP.Base.Log
{
    public static class OperationLog
    {
        /// <summary>The operation done in the function (menu code) goes to the account's log, under the function's module (the code's letters: SYS0404 → SYS).</summary>
        public static void AddLog(string functionCode, string operate)
        {
            ServiceFactory.getService<IOperationLogService>().AddLogInf(BringType.operationLog, new string(functionCode.TakeWhile(char.IsLetter).ToArray()), functionCode, operate, Status.OK, "", "");
        }
    }
}
