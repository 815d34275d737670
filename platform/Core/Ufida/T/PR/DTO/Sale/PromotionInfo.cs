/*
 * Defines the sale-side promotion request, made of a customer, a voucher date and detail lines,
 * and the response, a list of solutions that each carry inventory groups and gifts. The class
 * names SolutionDTO, InventoryInfoDTO and GiftsDTO also exist in Ufida.T.PR.DTO with typed fields,
 * so code that imports both namespaces must qualify them.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PR.DTO.Sale
{
    // 销售端促销请求与应答：数值以字符串传（成员按 030 的调用补）。
    [Serializable]
    public class PromotionRequestInfo
    {
        public object Idcustomer { get; set; }
        public DateTime VoucherDate { get; set; }
        /// <summary>
        /// The Details lists in both request and response start empty, and nothing here fills or
        /// checks them.
        /// </summary>
        public List<PromotionRequestDetailInfo> PromotionRequestDetailList { get; set; } = new List<PromotionRequestDetailInfo>();
    }

    [Serializable]
    public class PromotionRequestDetailInfo
    {
        public object IdInventory { get; set; }
        public object Idunit { get; set; }
        /// <summary>
        /// Quantity and Amount are non-nullable and read zero when unset, while DiscountRate and
        /// the two dates are nullable.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
        public decimal? DiscountRate { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ProductionDate { get; set; }
        public string InventoryKey { get; set; }
    }

    [Serializable]
    public class PromotionResponseInfo
    {
        public List<SolutionDTO> Details { get; set; } = new List<SolutionDTO>();
    }

    [Serializable]
    public class SolutionDTO
    {
        public object ID { get; set; }
        public string Code { get; set; }
        public object IdPromotionType { get; set; }
        public string PromotionTypeName { get; set; }
        public object IdPromotionObject { get; set; }
        public object IdMeetCondition { get; set; }
        public object IdTrussCondition { get; set; }
        /// <summary>
        /// GiftQuantity, AmountMeet and QuantityMeet are strings here but decimals in
        /// Ufida.T.PR.DTO.SolutionDTO, so moving values between the two needs explicit parsing and
        /// formatting.
        /// </summary>
        public string GiftQuantity { get; set; }
        public string AmountMeet { get; set; }
        public string QuantityMeet { get; set; }
        public string PromotionDesc { get; set; }
        public bool IsMemberIntegral { get; set; }
        public bool IsMultipleGift { get; set; }
        public string AboveDiscountEffect { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string CashBackWay { get; set; }
        public string BasePrice { get; set; }
        /// <summary>
        /// These three lists have no initializer, unlike Details, so they are null until a caller
        /// assigns them and readers must allow for that.
        /// </summary>
        public List<string> RequestInventoryKeyList { get; set; }
        public List<InventoryInfoDTO> InventoryGroup { get; set; }
        public List<GiftsDTO> Gifts { get; set; }
    }

    [Serializable]
    public class InventoryInfoDTO
    {
        public object IdInventory { get; set; }
        public object IdInventoryClass { get; set; }
        public object IdUnit { get; set; }
        public string GiftQuantity { get; set; }
        public string QuantityMeet { get; set; }
        public string Batch { get; set; }
        public string DueDate { get; set; }
        public string DueDays { get; set; }
        public string DueDaysRate { get; set; }
        public string DiscountRate { get; set; }
        public string DiscountAmount { get; set; }
        public string DiscountPrice { get; set; }
    }

    [Serializable]
    public class GiftsDTO
    {
        public object IdInventory { get; set; }
        public object IdUnit { get; set; }
        public string RetailPrice { get; set; }
        public bool IsBatch { get; set; }
        /// <summary>
        /// Spelled UserFreeItem here and in Ufida.T.PR.DTO.GiftsDTO, while PromotionDiscountsDTO
        /// names its flag UseFreeItem.
        /// </summary>
        public bool UserFreeItem { get; set; }
        public string Batch { get; set; }
        public string DueDate { get; set; }
        public string DueDays { get; set; }
        public string DueDaysRate { get; set; }
    }
}
