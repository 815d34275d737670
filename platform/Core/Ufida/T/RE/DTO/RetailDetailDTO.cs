/*
 * Declares the retail detail row tagged RE_Retail_b, with prices, quantities, tax, discount and
 * commission amounts, inventory and unit references, and a list of RetailDetailPromotionDTO
 * records; INewRetail.UpdateRetailDetailPromotion takes one such row.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.DTO
{
    [Serializable, Table("RE_Retail_b")]
    public class RetailDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Almost every amount is a nullable decimal, so null stays distinct from 0, and C#
        /// arithmetic with a null operand yields null.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? TaxAmount { get; set; }
        public decimal? TaxRate { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? RetailAmount { get; set; }
        public decimal? DiscountRate { get; set; }
        public decimal? Tax { get; set; }
        public decimal? Amount { get; set; }
        public object Idperson { get; set; }
        public string MCServiceFee { get; set; }
        public decimal? Percentage { get; set; }
        public decimal? CommissionAmount { get; set; }
        public object Idinventory { get; set; }
        public InventoryDTO Inventory { get; set; }
        public bool IsPresent { get; set; }
        public object Idunit { get; set; }
        public decimal? BookingQuantity { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? MemberPrice { get; set; }
        public decimal? MemberDiscountRate { get; set; }
        public decimal? TaxPrice { get; set; }
        public decimal? BookingAmount { get; set; }
        public decimal? AccountAmount { get; set; }
        public UnitDTO Unit { get; set; }
        /// <summary>
        /// Unlike the other numbers, UnitExchangeRate is non-nullable and is 0 on a new object
        /// until it is set.
        /// </summary>
        public decimal UnitExchangeRate { get; set; }
        public decimal? DetailDiscountAmount { get; set; }
        public decimal? TotalDiscountRate { get; set; }
        public string PromotionTypeStr { get; set; }
        /// <summary>
        /// Starts as an empty list, so promotions can be added without a null check.
        /// </summary>
        public List<RetailDetailPromotionDTO> PromotionDetails { get; set; } = new List<RetailDetailPromotionDTO>();
    }

    /// <summary>零售明细上记下的一条促销。</summary>
    [Serializable]
    public class RetailDetailPromotionDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// The promotion is referenced by an object-typed id, and its kind by an EnumItem.
        /// </summary>
        public object IdSalesPromotionDTO { get; set; }
        public EnumItem PromotionType { get; set; }
    }
}
