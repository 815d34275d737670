/*
 * One row of a points-for-gift voucher, mapped to ME_IntegralForGift_b. IdintegralForGiftDTO holds
 * the id of the parent IntegralForGiftDTO. Inventory, warehouse and unit are each given as an id
 * plus a DTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForGift_b")]
    public class IntegralForGiftDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public InventoryDTO Inventory { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        public decimal? ExistingQuantity { get; set; }
        public object IdintegralForGiftDTO { get; set; }
        public decimal? NeedTotalIntegral { get; set; }
        public UnitDTO Unit { get; set; }
        public object Idwarehouse { get; set; }
        public object Idinventory { get; set; }
        public object Idunit { get; set; }
        /// <summary>
        /// Price, Amount and Quantity are nullable, so arithmetic on them gives null when any
        /// operand is unset; for example, Price 5 times a null Quantity is null.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Quantity { get; set; }
    }
}
