using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>An account option as the account-information service returns it.</summary>
    [Serializable]
    public class AccountInfoDTO : EAP.Domains.DTO
    {
    }
}
