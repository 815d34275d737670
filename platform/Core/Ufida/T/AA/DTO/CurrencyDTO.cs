/*
 * Maps a currency of AA_Currency with its exchange rates, its rate type and its native and
 * disabled flags.
 */
using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>币种 (AA_Currency)</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Currency")]
    public partial class CurrencyDTO : Ufida.T.EAP.Domains.DTO
    {
        public CurrencyDTO()
        {
            // Starts with an empty rate list, so rates can be added without a null check.
            ExChangeRateDTOs = new System.Collections.Generic.List<Ufida.T.AA.DTO.ExChangeRateDTO>();
        }

        public bool Disabled { get; set; }
        public System.Collections.Generic.List<Ufida.T.AA.DTO.ExChangeRateDTO> ExChangeRateDTOs { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ExChangeRateType { get; set; }
        public bool IsNative { get; set; }
    }
}
