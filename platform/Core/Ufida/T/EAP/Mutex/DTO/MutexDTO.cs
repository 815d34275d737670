/*
 * Data carriers for the mutex service: a task-state enumeration, a row describing one function in
 * use, a function-list entry, and a mutex-content entry pairing FunctionTag with MutexFunction
 * under a numeric MutexType. Every member is a plain auto-property with no validation, so any
 * value, null included, passes through unchanged.
 */
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Mutex.DTO
{
    /// <summary>
    /// 任务状态（任务管理显示：1 正常，2 锁定，3 异常）
    /// </summary>
    public enum TaskState
    {
        All = 0,
        Normal = 1,
        /// <summary>
        /// Normal, Starting and Executing share the value 1, so they compare equal and cannot be
        /// told apart once stored, and converting 1 back to a name yields only one of the three.
        /// </summary>
        Starting = 1,
        Executing = 1,
        Locked = 2,
        Exception = 3
    }

    /// <summary>
    /// 功能使用日志（一行一个正在使用的功能，存于 eap_mutex）
    /// </summary>
    public class EAP_UseFunctionLogDTO
    {
        public string UseLogID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string PersonName { get; set; }
        public string Url { get; set; }
        public string HostAddress { get; set; }
        public string HostName { get; set; }
        public string FunctionName { get; set; }
        public TaskState State { get; set; }
        public string Description { get; set; }
        public string Acaa_Num { get; set; }
        public string FunctionTag { get; set; }
        public VersionTypeEnum Version { get; set; }
        public string TaskID { get; set; }
        public string ClientType { get; set; }
    }

    /// <summary>
    /// 功能列表（EAP_FunctionList）
    /// </summary>
    public class Eap_FunctionListDTO
    {
        public string ID { get; set; }
        public string FunctionCode { get; set; }
        public string MenuCode { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// 互斥内容（EAP_MutexContent）：MutexType 1 功能，2 账套，3 账套内部，4 系统，5 组织
    /// </summary>
    public class EAP_MutexContentDTO
    {
        public string ID { get; set; }
        public string FunctionTag { get; set; }
        public string MutexFunction { get; set; }
        public int MutexType { get; set; }
        public TaskState State { get; set; }
    }
}
