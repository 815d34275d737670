/*
 * Maps a line of AA_DR_MemberType_Integral, held in MemberTypeDTO.IntegralDetails. It has an
 * Amount and Integral pair, optionally tied to an inventory, inventory class or brand, with each
 * reference next to its id property.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_MemberType_Integral")]
    public class IntegralDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idinventory { get; set; }
        public decimal Amount { get; set; }
        public decimal Integral { get; set; }
        public InventoryClassDTO InventoryClass { get; set; }
        public Ufida.T.AA.DTO.InventoryDTO Inventory { get; set; }
        public object IdinventoryClass { get; set; }
        public EnumItem Brand { get; set; }
    }
}
