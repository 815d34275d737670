using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    /// <summary>Account options; no class of the repo implements it.</summary>
    public interface IAccountOptionService
    {
        AccInformationDTO GetAccountInfo(string name);
    }
}
