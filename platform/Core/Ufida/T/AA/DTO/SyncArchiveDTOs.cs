/*
 * Declares four archive DTOs mapped to AA tables. Project class and RdStyle are trees linked to
 * their own type through Idparent and Parent. A unit group carries its units. The fourth holds a
 * currency's exchange rate rows.
 */
using System;

// 项目分类、计量单位组、收发类别、汇率
namespace Ufida.T.AA.DTO
{
    [Serializable, Ufida.T.EAP.Domains.Table("AA_ProjectClass")]
    public class ProjectClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idparent { get; set; }
        public ProjectClassDTO Parent { get; set; }
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_UnitGroup")]
    public class UnitGroupDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so code can add units to a new group without
        /// creating the list first.
        /// </summary>
        public System.Collections.Generic.List<Ufida.T.AA.DTO.UnitDTO> UnitDTOs { get; set; } = new System.Collections.Generic.List<Ufida.T.AA.DTO.UnitDTO>();
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_RdStyle")]
    public class RdStyleDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public RdStyleDTO Parent { get; set; }
    }

    /// <summary>币种的汇率（AA_ExchangeRate，币种的行，idcurrency）</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_ExchangeRate")]
    public class ExChangeRateDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Key of the owning currency; CurrencyService.SaveRates sets it from the currency's ID
        /// before creating a new rate.
        /// </summary>
        public object Idcurrency { get; set; }
        public DateTime? AdjustDate { get; set; }
        public decimal? ExchangeRate { get; set; }
        public string AccountDateRange { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ExChangeRateStyle { get; set; }
    }
}
