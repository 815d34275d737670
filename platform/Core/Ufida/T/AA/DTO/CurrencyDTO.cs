using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>币种 (AA_Currency)</summary>
    [Serializable]
    public class CurrencyDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsNative { get; set; }
    }
}
