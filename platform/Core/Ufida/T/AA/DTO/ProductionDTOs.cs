/*
 * Declares archive DTOs over Ufida.T.EAP.Domains.DTO, all of them Serializable. The ones with a
 * Table attribute name the table they map to. The empty ones carry no table and serve only as
 * types that other DTOs point at. Keys to other archives are held as object in Id-prefixed
 * properties next to a typed navigation property for the same archive, such as IdMarketingOrgan
 * beside MarketingOrgan. Inventory locations and partner classes point to their own type through
 * Idparent and Parent. No member here has logic.
 */
using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>Archive DTOs the piece-wage DTOs refer to (by ID; no member is read here).</summary>
    [Serializable] public class RoutingDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessTeamDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Project")] public class ProjectDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object IdMarketingOrgan { get; set; }
        public object Idclass { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.ProjectClassDTO ProjectClass { get; set; }
        /// <summary>
        /// The @ lets the C# keyword class serve as the property name, so reflection and
        /// serialization see it as class.
        /// </summary>
        public Ufida.T.AA.DTO.ProjectClassDTO @class { get; set; }
    }
    [Serializable] public class EquipmentDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class WorkCenterDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.AA.DTO
{
    [Serializable, Ufida.T.EAP.Domains.Table("AA_InventoryLocation")] public class InvLocationDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public InvLocationDTO Parent { get; set; }
    }
    [Serializable] public class BOMDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>存货条码（AA_InvBarCode）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_InvBarCode")]
    public class InvBarCodeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string BarCode { get; set; }
        /// <summary>
        /// The inventory key is held untyped as object, with no navigation property beside it.
        /// </summary>
        public object IdinventoryDTO { get; set; }
    }

    /// <summary>存货计量单位价格（AA_InventoryUnitPrice）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_InventoryUnitPrice")]
    public class InvUnitPriceDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idunit { get; set; }
        public object IdunitGroup { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit { get; set; }
        public Ufida.T.AA.DTO.UnitGroupDTO UnitGroup { get; set; }
        public object Idinventory { get; set; }
        /// <summary>
        /// Nullable, so an unset rate reads as null rather than 0.
        /// </summary>
        public decimal? RateOfExchange { get; set; }
    }
}

namespace Ufida.T.AA.DTO
{
    [Serializable] public class CPMCopartnerDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.AA.DTO
{
    [Serializable, Ufida.T.EAP.Domains.Table("AA_PartnerClass")] public class PartnerClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public string InId { get; set; }
        public bool Disabled { get; set; }
        public object IdMarketingOrgan { get; set; }
        public object Idparent { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public PartnerClassDTO Parent { get; set; }
    }

    /// <summary>往来单位地址（AA_PartnerAddress）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_PartnerAddress")]
    public partial class PartnerAddressDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idpartner { get; set; }
        public string Contact { get; set; }
        public string MobilePhone { get; set; }
        public bool IsDefaultAddress { get; set; }
        public string ShipmentAddress { get; set; }
    }
}
