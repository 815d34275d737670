/*
 * Service project row of AA_ServiceProject, pairing the untyped IdInventory key with its
 * InventoryDTO navigation and an IsIntegral flag.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_ServiceProject")]
    public class ServiceProjectDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdInventory { get; set; }
        public InventoryDTO Inventory { get; set; }
        public bool IsIntegral { get; set; }
    }
}
