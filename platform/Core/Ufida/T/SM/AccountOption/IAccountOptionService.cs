/*
 * Contract for reading the account options in eap_accInformation, by name, per system or per data
 * source, for saving one option or a whole options page, and for finding an options-page
 * middleware.
 */
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    /// <summary>账套选项</summary>
    public interface IAccountOptionService
    {
        AccInformationDTO GetAccountInfo(string name);
        AccInformationDTO GetAccountInfo(string sysId, string name);
        object GetAccValue(string dsName, string name);
        AccInformationDTO GetAccountInfoByName(string dsName, string name);
        bool Update(AccInformationDTO accInfo);
        AccInformationUpdateResult Update(System.Collections.Generic.List<Ufida.T.SM.DTO.AccInformationView> views);
        System.Action<Ufida.T.SM.DTO.GetAccMiddlewareContext> GetMiddlewareInvork(string name);
    }
}
