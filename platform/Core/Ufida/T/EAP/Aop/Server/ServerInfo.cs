using System;

namespace Ufida.T.EAP.Aop.Server
{
    public static class ServerInfo
    {
        /// <summary>
        /// 本应用服务器的名称
        /// </summary>
        public static string GetServerName()
        {
            return Environment.MachineName;
        }
    }
}
