// Stand-in (037): the members of IOperationLogService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.CommonInterface
{
    public partial interface IOperationLogService
    {
        /// <summary>
        /// Declares one part of the operation log service interface; its log-writing members are
        /// declared in another part, next to the log enums.
        /// </summary>
        System.Data.DataSet GetFilterAllCategory(bool isAdmin);
        Ufida.T.EAP.Data.UFTable GetLog(bool isExcludeLogicSystemUser, string moduleName, string machineName, string functionName, string userId, DateTime? startTime, DateTime? endTime, string operate, string where, bool isAdmin);
        /// <summary>
        /// This GetLog adds ranges on function date and document number to the filters of the first
        /// overload.
        /// </summary>
        Ufida.T.EAP.Data.UFTable GetLog(bool isExcludeLogicSystemUser, string moduleName, string machineName, string functionName, string userId, DateTime? startTime, DateTime? endTime, string operate, string where, bool isAdmin,
            DateTime? functionStartDate, DateTime? functionEndDate, string docNoStart, string docNoEnd);
        /// <summary>
        /// Takes any arguments and returns dynamic, so its use is checked only at run time.
        /// </summary>
        dynamic ResetLogBakPathAuto(params object[] args);
    }
}
