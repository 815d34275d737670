/*
 * Maps an inventory item of AA_Inventory. It holds units for stock, purchase, sale, manufacture
 * and retail, plus a unit group, class, partner, warehouse, location and marketing organ. It also
 * carries tax rate, batch and shelf-life flags, costs and price lists. Linked records appear both
 * as objects and as raw ids, which are independent auto-properties that must be set separately.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_Inventory")]
    public class InventoryDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool UseFreeItem { get; set; }
        /// <summary>
        /// Typed as the base DTO rather than a specific class; its id is kept in IdBarCodeSolution.
        /// </summary>
        public Ufida.T.EAP.Domains.DTO BarCodeSolution { get; set; }
        public bool Disabled { get; set; }
        public object IdBarCodeSolution { get; set; }
        public object IdMarketingOrgan { get; set; }
        public object IdUnitByManufacture { get; set; }
        public object IdUnitByPurchase { get; set; }
        public object IdUnitByStock { get; set; }
        public object IdinvLocation { get; set; }
        public object Idpartner { get; set; }
        public object Idwarehouse { get; set; }
        public Ufida.T.AA.DTO.InvLocationDTO InvLocation { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit { get; set; }
        public Ufida.T.AA.DTO.UnitDTO UnitByManufacture { get; set; }
        public Ufida.T.AA.DTO.UnitDTO UnitByPurchase { get; set; }
        public Ufida.T.AA.DTO.UnitDTO UnitBySale { get; set; }
        public Ufida.T.AA.DTO.UnitDTO UnitByStock { get; set; }
        public Ufida.T.AA.DTO.UnitGroupDTO UnitGroup { get; set; }
        public object IdunitGroup { get; set; }
        public bool IsSingleUnit { get; set; }
        public bool IsUseSettlePieceWage { get; set; }
        public EnumItem DriverPieceUnit { get; set; }
        public bool IsBatch { get; set; }
        public bool IsQualityPeriod { get; set; }
        public object Idunit { get; set; }
        public EnumItem TaxRate { get; set; }
        public bool IsLaborCost { get; set; }
        public object IdinventoryClass { get; set; }
        public bool IsNew { get; set; }
        public EnumItem ProductInfo { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until set, unlike InvUnitPriceDTOs.
        /// </summary>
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
        /// <summary>
        /// Not nullable, so when unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime MadeRecordDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so unit prices can be added without a null check.
        /// </summary>
        public IList<InvUnitPriceDTO> InvUnitPriceDTOs { get; set; } = new List<InvUnitPriceDTO>();
        public decimal? AvagCost { get; set; }
        public decimal? LatestCost { get; set; }
    }
}
