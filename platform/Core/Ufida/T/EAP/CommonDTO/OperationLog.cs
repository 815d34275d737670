using System;

namespace Ufida.T.EAP.CommonDTO
{
    /// <summary>操作日志的来源与结果</summary>
    public enum BringType { Normal, Direct, SelfInf }

    public enum Status { Success, Failure, SUCCESS = Success }
}

namespace Ufida.T.SM.CommonInterface
{
    using Ufida.T.EAP.CommonDTO;

    public interface IOperationLogService
    {
        void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description, DateTime time);
        void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description);
    }
}
