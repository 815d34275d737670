/*
 * Declares the function-enable lookup of account information for a system id and a function code.
 */
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    /// <summary>功能启用服务。</summary>
    public interface IFunctionEnable
    {
        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccountInfo(string sysId, string functionCode);
    }
}
