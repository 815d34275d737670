/*
 * Data shapes for background tasks. TaskInfo is a task row with its user, parameters, status and
 * result. TaskProcessInfo is a separate progress row tied to its task by TaskId. Status is stored
 * by the enum's integer values, so those numbers must not change.
 */
using System;

namespace Ufida.T.EAP.TPTask.DTO
{
    /// <summary>后台任务状态（按整数值存储，2 为已完成）</summary>
    public enum TPTaskStatus { Waiting = 0, Running = 1, Completed = 2, Failed = 3 }

    /// <summary>后台任务记录（EAP_TaskInfo 一行）</summary>
    public class TaskInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// This Guid is what links a TaskProcessInfo row to its task; Id is a separate integer key.
        /// </summary>
        public Guid TaskId { get; set; }
        public TaskUser UserInfo { get; set; }
        /// <summary>
        /// Typed object, so any parameter shape fits and nothing is checked when compiling.
        /// </summary>
        public object Parameters { get; set; }
        public string FunctionCode { get; set; }
        public TPTaskStatus Status { get; set; }
        public TaskResult Result { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string TraceId { get; set; }
        public string SId { get; set; }
        public string RequestId { get; set; }
    }

    /// <summary>发起任务的用户</summary>
    public class TaskUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string DataSource { get; set; }
    }

    public class TaskResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    /// <summary>任务进度（EAP_TaskProcessInfo 一行）</summary>
    public class TaskProcessInfo
    {
        public int Id { get; set; }
        public Guid TaskId { get; set; }
        /// <summary>
        /// Percent is text, not a number, so callers parse it or show it as given.
        /// </summary>
        public string Percent { get; set; }
        public string Text { get; set; }
        public string Tag { get; set; }
    }
}
