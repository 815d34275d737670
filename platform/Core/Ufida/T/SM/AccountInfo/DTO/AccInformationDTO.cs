using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>One account option (a row of eap_accInformation).</summary>
    [Serializable]
    public class AccInformationDTO : Ufida.T.EAP.Domains.DTO
    {
        public string SysId { get; set; }
        public string Value { get; set; }
    }
}
