using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    /// <summary>账套选项</summary>
    public interface IAccountOptionService
    {
        AccInformationDTO GetAccountInfo(string name);
        object GetAccValue(string dsName, string name);
        AccInformationDTO GetAccountInfoByName(string dsName, string name);
    }
}
