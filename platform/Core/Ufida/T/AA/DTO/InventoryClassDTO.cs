/*
 * Maps an inventory class of AA_InventoryClass as a tree node: its parent as object and as id,
 * depth, InId, and end-node and disabled flags.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_InventoryClass")]
    public class InventoryClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public bool IsEndNode { get; set; }
        public InventoryClassDTO Parent { get; set; }
        public int Depth { get; set; }
        public string InId { get; set; }
        public object Idparent { get; set; }
    }
}
