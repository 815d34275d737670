/*
 * Carries a retail promotion match back to the till. It holds the header values of one promotion,
 * its rule rows, stores, priced retail lines, gifts and discounts, and the column set for a gift
 * picker. Type, way and condition settings are plain strings here, where SalesPromotionDTO holds
 * EnumItem values under the same names. Every list starts empty.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.DTO;

namespace Ufida.T.PR.DTO
{
    // 零售（POS）促销匹配的返回结构：枚举以其 Id 传（成员按 030 的调用补）。
    [Serializable]
    public class RetailPromotionReturnDTO : Ufida.T.EAP.Domains.DTO
    {
        public int PromotionId { get; set; }
        public string PromotionCode { get; set; }
        public string PromotionType { get; set; }
        public string PromotionTypeName { get; set; }
        public string PromotionObject { get; set; }
        public string PromotionStore { get; set; }
        public string PromotionDesc { get; set; }
        public string CashBackWay { get; set; }
        public string DiscountWay { get; set; }
        public string MeetCondition { get; set; }
        public string TrussCondition { get; set; }
        public bool IsMeetCondition { get; set; }
        public bool IsMemberDiscount { get; set; }
        public bool IsMemberIntegral { get; set; }
        public bool IsMultipleGift { get; set; }
        public bool IsOriginalPrice { get; set; }
        public bool IsUseIntegralAndCash { get; set; }
        public bool IsUseStorage { get; set; }
        public bool IsWholeDiscount { get; set; }
        public decimal? AboveDiscountEffect { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? OverallDiscountRate { get; set; }
        public decimal? GiftItem { get; set; }
        /// <summary>
        /// Each list is created with the object, so a new instance reads empty lists rather than
        /// null unless a caller assigns null.
        /// </summary>
        public List<SalesPromotionDetailDTO> Details { get; set; } = new List<SalesPromotionDetailDTO>();
        public List<SalesPromotionSubsDetailDTO> SubsDetails { get; set; } = new List<SalesPromotionSubsDetailDTO>();
        public List<SalesPromotionStoreDTO> Stores { get; set; } = new List<SalesPromotionStoreDTO>();
        /// <summary>
        /// RetailDetails and PromotionGifts share the RetailDetailDTO row type; the two sets of
        /// rows are kept apart only by which property holds them.
        /// </summary>
        public List<RetailDetailDTO> RetailDetails { get; set; } = new List<RetailDetailDTO>();
        public List<RetailDetailDTO> PromotionGifts { get; set; } = new List<RetailDetailDTO>();
        public List<PromotionDiscountsDTO> PromotionDiscounts { get; set; } = new List<PromotionDiscountsDTO>();
        public List<ViewInfoDTO> ViewInfos { get; set; } = new List<ViewInfoDTO>();
    }

    /// <summary>POS 赠品选择表的一列。</summary>
    [Serializable]
    public class ViewInfoDTO
    {
        /// <summary>
        /// Property names are lower camel case as written, and renaming them changes the member
        /// names that any name-based serializer writes.
        /// </summary>
        public string key { get; set; }
        public string dataIndex { get; set; }
        public string title { get; set; }
        public string textAlign { get; set; }
        public int width { get; set; }
        public bool readOnly { get; set; }
        public bool quick { get; set; }
        public int precision { get; set; }
        public int maxLength { get; set; }
        public string controlType { get; set; }
        public decimal minValue { get; set; }
    }

    [Serializable]
    public class PromotionDiscountsDTO
    {
        /// <summary>
        /// Idinventory, IdInventoryClass and Idunit are plain ints that read zero when unset, while
        /// the matching DTO references stay null until set.
        /// </summary>
        public int Idinventory { get; set; }
        public InventoryDTO Inventory { get; set; }
        public int IdInventoryClass { get; set; }
        public InventoryClassDTO InventoryClass { get; set; }
        public string Inid { get; set; }
        public EnumItem CorpBrand { get; set; }
        public int Idunit { get; set; }
        public UnitDTO Unit { get; set; }
        public decimal RetailPrice { get; set; }
        public decimal DiscountRate { get; set; }
        /// <summary>
        /// DiscountRateStr is a separate string next to the decimal DiscountRate, and nothing here
        /// keeps the two in step.
        /// </summary>
        public string DiscountRateStr { get; set; }
        public decimal DiscountAmount { get; set; }
        public bool IsBatch { get; set; }
        public bool UseFreeItem { get; set; }
    }

    /// <summary>商品的自由项（及批次、日期、序列号）：名称与标题。</summary>
    [Serializable]
    public class FreeItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
    }
}
