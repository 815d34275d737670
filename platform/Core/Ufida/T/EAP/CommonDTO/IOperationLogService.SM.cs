// Stand-in (037): the members of IOperationLogService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.CommonInterface
{
    public partial interface IOperationLogService
    {
        dynamic GetFilterAllCategory(params object[] args);
        dynamic GetLog(params object[] args);
        dynamic ResetLogBakPathAuto(params object[] args);
    }
}
