/*
 * Vehicle row of AA_Truck whose only own member is TruckSource, an EnumItem.
 */
using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>车辆</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Truck")]
    public class TruckDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.Domains.EnumItem TruckSource { get; set; }
    }
}
