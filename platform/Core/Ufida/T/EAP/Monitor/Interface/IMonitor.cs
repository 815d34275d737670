// Platform monitor services: implemented in Monitor/Service (SqlMonitor, NodeMonitor, MonitorService, MonitorConfig).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Monitor.DTO;

namespace Ufida.T.EAP.Monitor.Interface
{
    public interface IMonitor
    {
        /// <summary>
        /// MonitorService keys the result by web host and port and lists the assembly file names
        /// written at or after dateTime.
        /// </summary>
        Dictionary<string, List<string>> CheckPublish(DateTime dateTime, string monitorType);
        List<AppRuntimeData> GetAppStatus(string appName);
    }

    public interface IRedisMonitor
    {
        MonitorResult Monitor();
    }

    public interface ISqlMonitor
    {
        MonitorResult Monitor();
        MonitorResult MonitorSystem();
    }

    public interface INodeMonitor
    {
        /// <summary>
        /// NodeMonitor accepts "web" or "task" in any letter case.
        /// </summary>
        MonitorResult Monitor(string args);
    }

    public interface IConfig
    {
        ConfigDTO GetDTOByName(string name);
    }
}
