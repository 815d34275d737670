/*
 * Warehouse row of AA_Warehouse with a Disabled flag, holding its marketing organ as both the
 * untyped IdmarketingOrgan key and a MarketingOrganDTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_Warehouse")]
    public class WarehouseDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object IdmarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
    }
}
