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

    /// <summary>产品的编译信息</summary>
    public interface IBuildInfo
    {
        Ufida.T.EAP.DataStruct.Context.PatchBuildInfo GetPatchBuildInfo();
    }

    /// <summary>域名注册信息（lanmeriaUser、lanmeriaUserId、accessToken、domainAll）</summary>
    public interface IDomainManager
    {
        Dictionary<string, string> GetDomainInfor();
    }

    /// <summary>系统选项</summary>
    public interface ISystemOptionService
    {
        string GetValue(string name);
    }
}
