/*
 * Reports the runtime environment. The static using lets DeploymentType be named without its
 * TPDeployment prefix.
 */
using System.Collections.Generic;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

namespace Ufida.T.SM.Interface
{
    /// <summary>运行环境：部署类型、Web 服务器的主机与端口、客户标识</summary>
    public interface ISystemRunTime
    {
        DeploymentType GetDeploymentType();
        string GetWebServerPort();
        Dictionary<string, string> GetHostInfo();
        string GetCustomerKey();
    }
}
