using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    /// <summary>账套选项</summary>
    public interface IAccountOptionService
    {
        AccInformationDTO GetAccountInfo(string name);
        AccInformationDTO GetAccountInfo(string sysId, string name);
        void Update(AccInformationDTO dto);
        object GetAccValue(string dsName, string name);
        AccInformationDTO GetAccountInfoByName(string dsName, string name);
    }
}
