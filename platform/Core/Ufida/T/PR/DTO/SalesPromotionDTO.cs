/*
 * Defines the sales promotion header and its row types. Each is marked Serializable, and each
 * except SalesPromotionParameterDTO is tagged with a PR_SalesPromotion table name. The header
 * holds Details, Customers, MemberTypes, Stores and SubsDetails lists, each row carrying an
 * IdsalesPromotionDTO, and each detail row holds its own MultDetails gift rows. Settings such as
 * type, way and condition are EnumItem values, while BeginTime, EndTime, Week and EffectDate are
 * plain strings. The two null-tolerant getters mean MemberTypes and MultDetails never read as
 * null.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.DTO
{
    [Serializable, Table("PR_SalesPromotion")]
    public class SalesPromotionDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem PromotionCustomer { get; set; }
        public EnumItem PromotionStore { get; set; }
        public bool IsPRBatch { get; set; }
        public bool IsWholeDiscount { get; set; }
        public bool IsChanged { get; set; }
        /// <summary>
        /// IsNoModify and EffectDate are typed as strings, and nothing in this class parses or
        /// checks their text.
        /// </summary>
        public string IsNoModify { get; set; }
        public string EffectDate { get; set; }
        public string Auditor { get; set; }
        public DateTime? AuditedDate { get; set; }
        public bool IsOriginalPrice { get; set; }
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// UseQuantity starts at zero rather than null, so a new header reads 0 until set;
        /// assigning null is still allowed.
        /// </summary>
        public decimal? UseQuantity { get; set; } = 0;
        public EnumItem PromotionType { get; set; }
        public EnumItem PromotionObject { get; set; }
        public EnumItem VoucherState { get; set; }
        public DateTime VoucherDate { get; set; }
        /// <summary>
        /// BeginDate and EndDate are non-nullable and read DateTime.MinValue when unset, while
        /// BeginTime and EndTime are separate strings.
        /// </summary>
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        /// <summary>
        /// These are seven separate day flags plus the Week string, and nothing here keeps Week in
        /// step with the flags.
        /// </summary>
        public bool IsMonday { get; set; }
        public bool IsTuesday { get; set; }
        public bool IsWednesday { get; set; }
        public bool IsThursday { get; set; }
        public bool IsFriday { get; set; }
        public bool IsSaturday { get; set; }
        public bool IsSunday { get; set; }
        public string Week { get; set; }
        /// <summary>
        /// These EnumItem settings share names with the string fields of RetailPromotionReturnDTO,
        /// and they are null when unset.
        /// </summary>
        public EnumItem CashBackWay { get; set; }
        public EnumItem DiscountWay { get; set; }
        public EnumItem MeetCondition { get; set; }
        public EnumItem TrussCondition { get; set; }
        public bool IsMeetCondition { get; set; }
        public bool IsMemberDiscount { get; set; }
        public bool IsMultipleGift { get; set; }
        public bool IsUseIntegralAndCash { get; set; }
        public bool IsUseStorage { get; set; }
        /// <summary>
        /// All rule thresholds and rates are nullable, so null and zero are distinct values.
        /// </summary>
        public decimal? AboveDiscountEffect { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? OverallDiscountRate { get; set; }
        public decimal? GiftItem { get; set; }
        /// <summary>
        /// IdmarketingOrgan is untyped and MarketingOrgan is a separate reference; setting one
        /// leaves the other as it was.
        /// </summary>
        public object IdmarketingOrgan { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public string MemberType { get; set; }
        public string PromotionDesc { get; set; }
        public string PromotionDetails { get; set; }
        public string PromotionTitle { get; set; }
        /// <summary>
        /// Details, Customers, Stores and SubsDetails start empty but, unlike MemberTypes, keep a
        /// null if one is assigned.
        /// </summary>
        public List<SalesPromotionDetailDTO> Details { get; set; } = new List<SalesPromotionDetailDTO>();
        public List<SalesPromotionCustomerDTO> Customers { get; set; } = new List<SalesPromotionCustomerDTO>();
        /// <summary>
        /// Backing field for MemberTypes. A null assigned through the setter stays here until the
        /// next read swaps in one new empty list, which later reads then return.
        /// </summary>
        private IList<SalesPromotionMemberTypeDTO> memberTypes = new List<SalesPromotionMemberTypeDTO>();
        /// <summary>The member types; set to null (030 does for customer promotions) it answers an empty list, as 029 reads it.</summary>
        public IList<SalesPromotionMemberTypeDTO> MemberTypes { get { return memberTypes ?? (memberTypes = new List<SalesPromotionMemberTypeDTO>()); } set { memberTypes = value; } }
        public List<SalesPromotionStoreDTO> Stores { get; set; } = new List<SalesPromotionStoreDTO>();
        public List<SalesPromotionSubsDetailDTO> SubsDetails { get; set; } = new List<SalesPromotionSubsDetailDTO>();
        public bool IsMemberIntegral { get; set; }
    }

    /// <summary>
    /// A promotion detail row: inventory, class, unit and store ids beside their DTO references,
    /// batch and due values, and meet, discount, gift and limit figures that are all nullable
    /// numbers.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_b")]
    public class SalesPromotionDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? RetailPrice { get; set; }
        public decimal? MemberPrice { get; set; }
        public decimal? RestrictionQuantity { get; set; }
        public decimal? AvagCost { get; set; }
        public decimal? LatestCost { get; set; }
        public decimal? InvSCost { get; set; }
        /// <summary>
        /// The detail row carries an IdsalesPromotionDetailDTO of its own next to
        /// IdsalesPromotionDTO.
        /// </summary>
        public object IdsalesPromotionDetailDTO { get; set; }
        public object IdinventoryClass { get; set; }
        public object Idunit { get; set; }
        public object Idstore { get; set; }
        public decimal? AdditionalPrice { get; set; }
        public object IdsalesPromotionDTO { get; set; }
        public object Idinventory { get; set; }
        public InventoryDTO Inventory { get; set; }
        public InventoryClassDTO InventoryClass { get; set; }
        public string Inid { get; set; }
        public EnumItem CorpBrand { get; set; }
        public UnitDTO Unit { get; set; }
        public string Batch { get; set; }
        public DateTime? DueDate { get; set; }
        public int? DueDays { get; set; }
        public decimal? DueDaysRate { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? PieceMeet { get; set; }
        public decimal? TrussQuantity { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? DiscountPrice { get; set; }
        public decimal? DiscountRate { get; set; }
        public decimal? GiftItem { get; set; }
        public decimal? LimitedSaleQuantity { get; set; }
        public decimal? DayLimitedSaleQuantity { get; set; }
        public string PromotionDesc { get; set; }
        /// <summary>
        /// Starts as an empty list, and a null held here lasts only until the next read of
        /// MultDetails.
        /// </summary>
        private List<SalesPromotionMultDetailDTO> multDetails = new List<SalesPromotionMultDetailDTO>();
        /// <summary>The gift rows; set to null (030's till gift look-up does, then reads it) it answers an empty list, as MemberTypes.</summary>
        public List<SalesPromotionMultDetailDTO> MultDetails { get { return multDetails ?? (multDetails = new List<SalesPromotionMultDetailDTO>()); } set { multDetails = value; } }
    }

    /// <summary>
    /// SalesPromotionParameterDTO carries only an InventoryDTO and, unlike the row types, has no
    /// Table attribute.
    /// </summary>
    [Serializable]
    public class SalesPromotionParameterDTO : Ufida.T.EAP.Domains.DTO
    {
        public InventoryDTO Inventory { get; set; }
    }

    /// <summary>
    /// A customer scope row: ids for customer class, department, district, person and customer,
    /// each beside its DTO reference. The untyped id and the reference are set independently.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_Customer")]
    public class SalesPromotionCustomerDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdsalesPromotionDTO { get; set; }
        public object IdCustomerClass { get; set; }
        public object IdDepartment { get; set; }
        public object IdDistrict { get; set; }
        public object IdPerson { get; set; }
        public object IdCustomer { get; set; }
        public PartnerDTO Customer { get; set; }
        public PartnerClassDTO CustomerClass { get; set; }
        public DepartmentDTO Department { get; set; }
        public DistrictDTO District { get; set; }
        public PersonDTO Person { get; set; }
        /// <summary>
        /// Spelled Createdtime here, while the store row and the header use CreatedTime.
        /// </summary>
        public DateTime? Createdtime { get; set; }
    }

    /// <summary>
    /// Row type for the header's SubsDetails list. It carries both IdsalesPromotionDTO and
    /// IdsalesPromotionDetailDTO, and its limit and price figures are nullable.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_Subs")]
    public class SalesPromotionSubsDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? RetailPrice { get; set; }
        public decimal? LimitedGiftQuantity { get; set; }
        public decimal? DayLimitedGiftQuantity { get; set; }
        public UnitDTO Unit { get; set; }
        public object IdsalesPromotionDTO { get; set; }
        public object IdsalesPromotionDetailDTO { get; set; }
        public object Idinventory { get; set; }
        public object IdinventoryClass { get; set; }
        public object Idunit { get; set; }
        public object Idstore { get; set; }
        public decimal? AdditionalPrice { get; set; }
        public decimal? GiftItem { get; set; }
        public InventoryDTO Inventory { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? PieceMeet { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? DiscountRate { get; set; }
        public string PromotionDesc { get; set; }
    }

    /// <summary>
    /// Row type for each detail's MultDetails list. Like the subs row it carries both ids, and it
    /// adds InventoryClass, Inid and CorpBrand values.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_Mult")]
    public class SalesPromotionMultDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? RetailPrice { get; set; }
        public decimal? LimitedGiftQuantity { get; set; }
        public decimal? DayLimitedGiftQuantity { get; set; }
        public UnitDTO Unit { get; set; }
        public object IdsalesPromotionDetailDTO { get; set; }
        public object Idinventory { get; set; }
        public object IdinventoryClass { get; set; }
        public object Idunit { get; set; }
        public object Idstore { get; set; }
        public decimal? AmountMeet { get; set; }
        public decimal? QuantityMeet { get; set; }
        public decimal? GiftItem { get; set; }
        public object IdsalesPromotionDTO { get; set; }
        public InventoryDTO Inventory { get; set; }
        public InventoryClassDTO InventoryClass { get; set; }
        public string Inid { get; set; }
        public EnumItem CorpBrand { get; set; }
        public decimal? AdditionalPrice { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? DiscountRate { get; set; }
    }

    /// <summary>
    /// A member type row: the untyped IdmemberType beside the MemberTypeDTO reference.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_MemberType")]
    public class SalesPromotionMemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdsalesPromotionDTO { get; set; }
        public object IdmemberType { get; set; }
        public MemberTypeDTO MemberType { get; set; }
    }

    /// <summary>
    /// A store scope row: store, department and district ids beside their references, with
    /// StoreType as an EnumItem.
    /// </summary>
    [Serializable, Table("PR_SalesPromotion_Store")]
    public class SalesPromotionStoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdDepartment { get; set; }
        public object IdDistrict { get; set; }
        public object IdsalesPromotionDTO { get; set; }
        public object Idstore { get; set; }
        public StoreDTO Store { get; set; }
        public EnumItem StoreType { get; set; }
        public DepartmentDTO Department { get; set; }
        public DistrictDTO District { get; set; }
        public DateTime? CreatedTime { get; set; }
    }
}
