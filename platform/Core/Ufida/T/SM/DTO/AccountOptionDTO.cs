using System;

namespace Ufida.T.SM.DTO
{
    /// <summary>An account option's value.</summary>
    [Serializable]
    public class AccountOptionDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Value { get; set; }
    }
}
