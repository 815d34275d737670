using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.DTO
{
    /// <summary>促销单（PR_SalesPromotion）：只有调用方用到的成员</summary>
    [Serializable, Table("PR_SalesPromotion")]
    public class SalesPromotionDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsMemberIntegral { get; set; }
        public bool IsMemberDiscount { get; set; }
        public bool IsOriginalPrice { get; set; }
        public bool IsMonday { get; set; }
        public bool IsTuesday { get; set; }
        public bool IsWednesday { get; set; }
        public bool IsThursday { get; set; }
        public bool IsFriday { get; set; }
        public bool IsSaturday { get; set; }
        public bool IsSunday { get; set; }
        public EnumItem PromotionType { get; set; }
        public EnumItem PromotionObject { get; set; }
        public EnumItem MeetCondition { get; set; }
        public EnumItem CashBackWay { get; set; }
        public EnumItem DiscountWay { get; set; }
        public string MemberType { get; set; }
        public DateTime VoucherDate { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public DateTime? CreatedTime { get; set; }
        public DateTime? Updated { get; set; }
        public decimal? UseQuantity { get; set; }
        public decimal? OverallDiscountRate { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? GiftItem { get; set; }
        public List<SalesPromotionDetailDTO> Details { get; set; } = new List<SalesPromotionDetailDTO>();
        public List<SalesPromotionSubsDetailDTO> SubsDetails { get; set; } = new List<SalesPromotionSubsDetailDTO>();
        public List<SalesPromotionStoreDTO> Stores { get; set; } = new List<SalesPromotionStoreDTO>();
        public List<SalesPromotionMemberTypeDTO> MemberTypes { get; set; } = new List<SalesPromotionMemberTypeDTO>();
    }

    /// <summary>促销单的存货（分类、品牌）行</summary>
    [Serializable]
    public class SalesPromotionLineDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdsalesPromotionDTO { get; set; }
        public object IdsalesPromotionDetailDTO { get; set; }
        public object Idinventory { get; set; }
        public object IdinventoryClass { get; set; }
        public object Idunit { get; set; }
        public EnumItem CorpBrand { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? DiscountRate { get; set; }
        public decimal? AdditionalPrice { get; set; }
        public decimal? GiftItem { get; set; }
    }

    [Serializable]
    public class SalesPromotionDetailDTO : SalesPromotionLineDTO
    {
        public List<SalesPromotionMultDetailDTO> MultDetails { get; set; } = new List<SalesPromotionMultDetailDTO>();
    }

    [Serializable]
    public class SalesPromotionMultDetailDTO : SalesPromotionLineDTO { }

    [Serializable]
    public class SalesPromotionSubsDetailDTO : SalesPromotionLineDTO { }

    [Serializable]
    public class SalesPromotionStoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdsalesPromotionDTO { get; set; }
        public object Idstore { get; set; }
    }

    [Serializable]
    public class SalesPromotionMemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdsalesPromotionDTO { get; set; }
        public object IdmemberType { get; set; }
    }
}
