/*
 * Defines the query a sale voucher sends to fetch promotions, and the shapes that come back. A
 * QueryPromotionParameterDTO holds the customer, the date and the detail lines. Answers come as
 * full-gift solutions, single cash-back results or single full-gift results. SolutionDTO carries
 * QueryDetailKeys strings and QueryDetailParameters rows alongside its inventory groups and gifts,
 * all typed with decimals and dates.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.DTO
{
    // 销售单取促销的查询参数与返回结构（成员按 030 的调用补）。
    public enum PromotionBatchType { NONE, Batch, DueDate, DueDays, DueDaysRate }

    [Serializable]
    public class QueryPromotionParameterDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idcustomer { get; set; }
        public DateTime VoucherDate { get; set; }
        public bool IsPriceStrategy { get; set; }
        /// <summary>
        /// A new query has an empty Details list, and IsPriceStrategy is false until set.
        /// </summary>
        public List<QueryPromotionDetailParameterDTO> Details { get; set; } = new List<QueryPromotionDetailParameterDTO>();
    }

    [Serializable]
    public class QueryPromotionDetailParameterDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdInventory { get; set; }
        public InventoryDTO Inventory { get; set; }
        public object Idunit { get; set; }
        public object IdInventoryClass { get; set; }
        public string InId { get; set; }
        public object Corpbrand { get; set; }
        /// <summary>
        /// Quantity and Amount are non-nullable decimals that read zero when unset, while
        /// DiscountRate, DueDate and ProductionDate are nullable and stay null.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
        public decimal? DiscountRate { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ProductionDate { get; set; }
        public string DetailKey { get; set; }
        public PromotionBatchType PrBatchType { get; set; }
        public object PrBatchValue { get; set; }
        /// <summary>
        /// Held as a string, unlike the object-typed ids above.
        /// </summary>
        public string PromotionPresentVoucherID { get; set; }
    }

    [Serializable]
    public class SaleFullGiftReturnDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Details here holds this namespace's SolutionDTO, with decimal and date fields, not the
        /// string-typed one of Ufida.T.PR.DTO.Sale.
        /// </summary>
        public List<SolutionDTO> Details { get; set; } = new List<SolutionDTO>();
    }

    [Serializable]
    public class SaleSingleCashBackReturnDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem PromotionType { get; set; }
        public EnumItem CashBackWay { get; set; }
        public EnumItem BasePrice { get; set; }
        public decimal? DiscountValue { get; set; }
        public string PromotionDesc { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public int? DueDays { get; set; }
        public decimal? DueDaysRate { get; set; }
        /// <summary>
        /// QueryParameterList starts empty. The batch fields above are nullable, but BeginDate and
        /// EndDate are not, so they read DateTime.MinValue when unset.
        /// </summary>
        public List<QueryPromotionDetailParameterDTO> QueryParameterList { get; set; } = new List<QueryPromotionDetailParameterDTO>();
    }

    [Serializable]
    public class SaleSingleFullGiftReturnDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idinventory { get; set; }
        /// <summary>
        /// Details and each DetailDTO's Gifts list start empty, and Idinventory is an untyped
        /// object.
        /// </summary>
        public List<DetailDTO> Details { get; set; } = new List<DetailDTO>();
    }

    [Serializable]
    public class DetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem PromotionType { get; set; }
        public string PromotionDesc { get; set; }
        public decimal? GiftItem { get; set; }
        public decimal? QuantityMeet { get; set; }
        public object IdUnit { get; set; }
        public List<GiftsDTO> Gifts { get; set; } = new List<GiftsDTO>();
    }

    [Serializable]
    public class SolutionDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdPromotionType { get; set; }
        public string PromotionTypeName { get; set; }
        public object IdPromotionObject { get; set; }
        public object IdMeetCondition { get; set; }
        public object IdTrussCondition { get; set; }
        /// <summary>
        /// These five decimals read zero when unset; AboveDiscountEffect is the only nullable
        /// number in this class.
        /// </summary>
        public decimal GiftQuantity { get; set; }
        public decimal AmountMeet { get; set; }
        public decimal QuantityMeet { get; set; }
        public decimal SaleQuantity { get; set; }
        public decimal SaleAmount { get; set; }
        public string PromotionDesc { get; set; }
        public bool IsMemberIntegral { get; set; }
        public bool IsMultipleGift { get; set; }
        public decimal? AboveDiscountEffect { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<string> QueryDetailKeys { get; set; } = new List<string>();
        public List<QueryPromotionDetailParameterDTO> QueryDetailParameters { get; set; } = new List<QueryPromotionDetailParameterDTO>();
        /// <summary>
        /// InventoryGroup and Gifts are typed IList but start as List, and each Clone call rebuilds
        /// all four lists as List whatever type was assigned.
        /// </summary>
        public IList<InventoryInfoDTO> InventoryGroup { get; set; } = new List<InventoryInfoDTO>();
        public IList<GiftsDTO> Gifts { get; set; } = new List<GiftsDTO>();

        /// <summary>A copy with its own lists (the rows themselves are shared).</summary>
        public override object Clone()
        {
            // The cast expects base.Clone to return a SolutionDTO, and each list constructor
            // throws ArgumentNullException when the matching property has been set to null.
            SolutionDTO copy = (SolutionDTO)base.Clone();
            copy.QueryDetailKeys = new List<string>(QueryDetailKeys);
            copy.QueryDetailParameters = new List<QueryPromotionDetailParameterDTO>(QueryDetailParameters);
            copy.InventoryGroup = new List<InventoryInfoDTO>(InventoryGroup);
            copy.Gifts = new List<GiftsDTO>(Gifts);
            return copy;
        }
    }

    [Serializable]
    public class InventoryInfoDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdInventory { get; set; }
        public object IdInventoryClass { get; set; }
        public object Corpbrand { get; set; }
        public object IdUnit { get; set; }
        /// <summary>
        /// QuantityMeet and GiftQuantity are non-nullable here; the due fields are nullable, and
        /// Batch is a string that stays null until set.
        /// </summary>
        public decimal QuantityMeet { get; set; }
        public decimal GiftQuantity { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public int? DueDays { get; set; }
        public decimal? DueDaysRate { get; set; }
    }

    [Serializable]
    public class GiftsDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdInventory { get; set; }
        // 满赠明细一处写作 Idinventory：同一属性。
        public object Idinventory { get { return IdInventory; } set { IdInventory = value; } }
        public object IdUnit { get; set; }
        public decimal? RetailPrice { get; set; }
        public bool IsBatch { get; set; }
        public bool UserFreeItem { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public int? DueDays { get; set; }
        public decimal? DueDaysRate { get; set; }
    }
}
