// Stand-in (037): the members of SystemRunTime that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.Platform;
using Ufida.T.SM.Interface;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

namespace Ufida.T.SM.Service
{
    public partial class SystemRunTime
    {
        /// <summary>Clears the failed tasks' locks (007's mutex service).</summary>
        public bool ClearAllExceptionTasks() { return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>().ClearAllException(); }
        /// <summary>No newer patch is published here: the latest is the installed build (its date, no release notes).</summary>
        public Ufida.T.EAP.Aop.BackService.TAPPInfo GetLatestPatchInfo() { return new Ufida.T.EAP.Aop.BackService.TAPPInfo { description = string.Empty, publishdate = System.IO.File.GetLastWriteTime(GetType().Assembly.Location).ToString("yyyy-MM-dd") }; }
        /// <summary>The running tasks: the function-use log's rows of all accounts.</summary>
        public int GetOnLineTasks() { return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.IMutexCacheManager>().GetCount(string.Empty); }
        /// <summary>The online users: counted by 007's mutex service.</summary>
        public int GetOnlinUsers() { return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>().GetOnlineUser().Rows.Count; }
        /// <summary>Whether the client's service period is over: no licence is here (expired).</summary>
        public bool IsExprised(string client) { return true; }
    }
}
