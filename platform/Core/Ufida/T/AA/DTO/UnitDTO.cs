/*
 * Unit-of-measure row of AA_Unit, linked to its group by the untyped IdunitGroup key and the
 * UnitGroup navigation, with flags for main, single and group units.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_Unit")]
    public class UnitDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// ChangeType1 and ChangeType are separate EnumItem properties; nothing here keeps them
        /// equal.
        /// </summary>
        public Ufida.T.EAP.Domains.EnumItem ChangeType1 { get; set; }
        public bool Disabled { get; set; }
        public object IdunitGroup { get; set; }
        public bool IsGroup { get; set; }
        public bool IsMainUnit { get; set; }
        public bool IsSingleUnit { get; set; }
        public string RateDescription { get; set; }
        public Ufida.T.AA.DTO.UnitGroupDTO UnitGroup { get; set; }
        public EnumItem ChangeType { get; set; }
        public decimal ChangeRate { get; set; }
    }
}
