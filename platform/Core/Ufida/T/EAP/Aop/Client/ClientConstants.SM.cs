// Stand-in (037): the members of ClientConstants that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.EAP.Aop.Client
{
    public static partial class ClientConstants
    {
        /// <summary>应用服务器(任务服务)的主机与端口：设置 TaskServer、TaskPort</summary>
        public static string nowUseHost { get { return ServerConstants.taskServer; } }
        public static int UpgradePort { get { return ServerConstants.TaskPort; } }
        public static int FENRERENPort { get { return ServerConstants.TaskPort; } }
        public static int AppPort { get { return ServerConstants.TaskPort; } }
    }
}
