using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    public interface IAccountOptionService
    {
        AccInformationDTO GetAccountInfo(string sysId, string name);
    }
}
