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
        public dynamic ClearAllExceptionTasks(params object[] args) { return null; }
        public dynamic GetLatestPatchInfo(params object[] args) { return null; }
        public dynamic GetOnLineTasks(params object[] args) { return null; }
        public dynamic GetOnlinUsers(params object[] args) { return null; }
        /// <summary>Whether the client's service period is over: no licence is here (expired).</summary>
        public bool IsExprised(string client) { return true; }
    }
}
