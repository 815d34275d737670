using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    /// <summary>功能启用服务。</summary>
    public interface IFunctionEnable
    {
        AccInformationDTO GetAccountInfo(string dsName, string name);
    }
}
