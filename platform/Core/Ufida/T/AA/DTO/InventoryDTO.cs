using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InventoryDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idunit { get; set; }
        public EnumItem TaxRate { get; set; }
        public bool IsLaborCost { get; set; }
        public object IdinventoryClass { get; set; }
        public bool IsNew { get; set; }
        public EnumItem ProductInfo { get; set; }
        public IList<InventoryPriceDTO> InventoryPriceDTOs { get; set; }
        public string Specification { get; set; }
        public string Shorthand { get; set; }
        public InventoryClassDTO InventoryClass { get; set; }
        public decimal? InvSCost { get; set; }
        public PartnerDTO Partner { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public decimal? Expired { get; set; }
        public UnitDTO UnitByRetail { get; set; }
        public object IdUnitBySale { get; set; }
        public DateTime MadeRecordDate { get; set; }
        public IList<InvUnitPriceDTO> InvUnitPriceDTOs { get; set; }
        public decimal? AvagCost { get; set; }
        public decimal? LatestCost { get; set; }
    }
}
