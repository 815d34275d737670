using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>一项账套选项（eap_accinformation）：名称与值</summary>
    [Serializable]
    public class AccInformationDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Value { get; set; }
    }
}
