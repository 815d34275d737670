/*
 * Enums for an operation log entry's source and result, and the log-writing members of the service
 * interface.
 */
using System;

namespace Ufida.T.EAP.CommonDTO
{
    /// <summary>操作日志的来源与结果</summary>
    public enum BringType { Normal, Direct, SelfInf, Native, BA, BRINGTYPE_OPERATION, BizDoman, Bring, By_System, DeleteBringType, OKCustomization, Operate, Query, operationLog }

    /// <summary>
    /// Only Success (0) and Failure (1) are distinct, apart from Status1; every other name is an
    /// alias, so Fail == Failure. Status1 follows STATUS_ERROR and so has the value 2.
    /// </summary>
    public enum Status { Success, Failure, SUCCESS = Success, Fail = Failure, Failed = Failure, OK = Success, STATUS_ERROR = Failure, Status1, Successful = Success }
}

namespace Ufida.T.SM.CommonInterface
{
    using Ufida.T.EAP.CommonDTO;

    public partial interface IOperationLogService
    {
        void AddLog(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description);
        /// <summary>
        /// This AddLogInf overload is given the entry's time; the next one is not.
        /// </summary>
        void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description, DateTime time);
        void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description);
    }
}
