// Platform monitor DTOs: the results of the monitor services, as MonitorController reads them.
using System.Collections.Generic;

namespace Ufida.T.EAP.Monitor.DTO
{
    /// <summary>
    /// Filled by NodeMonitor.Result: Result is true only when nothing failed, Message joins the
    /// failures with ";", and Data holds the failure texts.
    /// </summary>
    public class MonitorResult
    {
        public bool Result { get; set; }
        public string Message { get; set; }
        public List<object> Data { get; set; }
    }

    /// <summary>
    /// MonitorService.GetAppStatus lists late tasks with this type, where Inteval is the minutes
    /// past the due time, or 0 when the task service gave no answer.
    /// </summary>
    public class AppRuntimeData
    {
        public string AppName { get; set; }
        public string IP { get; set; }
        public int Inteval { get; set; }
    }

    public class AppStatusDto
    {
        public bool Result { get; set; }
        public AppStatusDetailDto Error { get; set; }
    }

    public class AppStatusDetailDto
    {
        public int Code { get; set; }
        public string IP { get; set; }
        public string Msg { get; set; }
    }

    public class ConfigDTO
    {
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }
}
