using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>Archive DTOs the piece-wage DTOs refer to (by ID; no member is read here).</summary>
    [Serializable] public class RoutingDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProcessTeamDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ProjectDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class EquipmentDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class WorkCenterDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.AA.DTO
{
    [Serializable] public class InvLocationDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class BOMDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>存货条码（AA_InvBarCode）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_InvBarCode")]
    public class InvBarCodeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string BarCode { get; set; }
    }

    /// <summary>存货计量单位价格（AA_InventoryUnitPrice）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_InventoryUnitPrice")]
    public class InvUnitPriceDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idinventory { get; set; }
    }
}

namespace Ufida.T.AA.DTO
{
    [Serializable] public class CPMCopartnerDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.AA.DTO
{
    [Serializable] public class PartnerClassDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>往来单位地址（AA_PartnerAddress）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_PartnerAddress")]
    public class PartnerAddressDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idpartner { get; set; }
        public string Contact { get; set; }
        public string MobilePhone { get; set; }
    }
}
