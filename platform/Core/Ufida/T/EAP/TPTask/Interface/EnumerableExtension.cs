// Stand-in (037): platform types of Ufida.T.EAP.TPTask.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.TPTask.Interface
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// Runs action on each item in order. Null items are passed through, and an exception from
        /// action stops the loop at that item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) { foreach (T item in items) action(item); }
    }

    public interface ITaskCheckService
    {
        /// <summary>
        /// Both members take any arguments and return dynamic, so a mismatched call fails only at
        /// run time.
        /// </summary>
        dynamic MockContext(params object[] args);
        dynamic Check(params object[] args);
    }

    public interface ITaskInfoService
    {
        Ufida.T.EAP.TPTask.DTO.TaskInfo GetNotComplete(string requestId);
        /// <summary>
        /// Returns the check entries for a function code; each entry names a check service in
        /// TaskCheckServiceName.
        /// </summary>
        List<TaskCheckFunction> GetTaskCheckFunctions(string functionCode);
    }

    public interface ITaskProcessInfoService
    {
        List<Ufida.T.EAP.TPTask.DTO.TaskProcessInfo> Get(Guid taskId);
    }

    public class ResponsePayload
    {
        /// <summary>
        /// All three members are dynamic, so any value fits them and no type is checked when
        /// compiling.
        /// </summary>
        public dynamic Data { get; set; }
        public dynamic Message { get; set; }
        public dynamic Code { get; set; }
    }

    public class TaskCheckFunction
    {
        public string FunctionCode { get; set; }
        public string TaskCheckServiceName { get; set; }
    }
}
