using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public interface ISystemRunTime
    {
        DeploymentType GetDeploymentType();
    }
}
