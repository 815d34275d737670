/*
 * Reports the deployment type, web port, host address and customer key, reading them from
 * ServerConstants and Settings with fixed defaults.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.Platform;
using Ufida.T.SM.Interface;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 运行环境，取自设置：WebHost（127.0.0.1）、WebPort、WebAppName（tplus）；客户标识取设置 CustomerKey（默认为空）
    /// </summary>
    public partial class SystemRunTime : ISystemRunTime
    {
        public DeploymentType GetDeploymentType()
        {
            return ServerConstants.GetDeploymentType();
        }

        public string GetWebServerPort()
        {
            return ServerConstants.WebPort.ToString();
        }

        public Dictionary<string, string> GetHostInfo()
        {
            string host = Settings.Get("WebHost", "127.0.0.1");
            return new Dictionary<string, string> { { "host", host }, { "port", GetWebServerPort() },
                { "url", "http://" + host + ":" + GetWebServerPort() + "/" + Settings.Get("WebAppName", "tplus") + "/" } };
        }

        public string GetCustomerKey()
        {
            return Settings.Get("CustomerKey", string.Empty);
        }
    }
}
