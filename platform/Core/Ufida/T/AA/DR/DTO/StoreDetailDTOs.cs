/*
 * Declares the detail lines of stores and member types, and the member records that refer to a
 * member: settle styles, POS, cash shields, shifts, discounts, retail, storage details and
 * integral doubles.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    // 门店、会员类型的明细与会员的关联单据：只有调用方用到的成员

    /// <summary>门店类型（枚举项 id）</summary>
    public static class StoreType
    {
        /// <summary>
        /// Ids of the enum items that StoreDTO.StoreType can carry.
        /// </summary>
        public const string Store = "Store", SpecialCounter = "SpecialCounter";
    }

    /// <summary>门店的结算方式明细（AA_DR_Store_SettleStyle，idstoredto 为门店）</summary>
    [Serializable, Table("AA_DR_Store_SettleStyle")]
    public class StoreSettleStyleDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Each reference has its id: SettleStyle with IdsettleStyle, BankAccount with
        /// IdbankAccount.
        /// </summary>
        public SettleStyleDTO SettleStyle { get; set; }
        public object IdsettleStyle { get; set; }
        public BankAccountDTO BankAccount { get; set; }
        public object IdbankAccount { get; set; }
    }

    /// <summary>
    /// One POS of a store, listed in StoreDTO.POSDetails.
    /// </summary>
    [Serializable]
    public class POSDTO : Ufida.T.EAP.Domains.DTO
    {
        public string POSCode { get; set; }
        public string POSName { get; set; }
    }

    [Serializable]
    public class CashShieldDTO : Ufida.T.EAP.Domains.DTO
    {
        public string CashShieldCode { get; set; }
    }

    /// <summary>
    /// A shift line of StoreDTO.ShiftDetails with an enum shift name.
    /// </summary>
    [Serializable]
    public class StoreShiftDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem ShiftName { get; set; }
        /// <summary>
        /// StartTime is text, not a DateTime.
        /// </summary>
        public string StartTime { get; set; }
    }

    /// <summary>
    /// A line of MemberTypeDTO.DiscountDetails: a nullable DiscountRate together with an inventory
    /// class, an inventory and its unit, and a brand.
    /// </summary>
    [Serializable]
    public class MemberTypeDiscountDTO : Ufida.T.EAP.Domains.DTO
    {
        public InventoryClassDTO InventoryClass { get; set; }
        public object IdinventoryClass { get; set; }
        public InventoryDTO Inventory { get; set; }
        public object Idinventory { get; set; }
        public string InventoryUnit { get; set; }
        public EnumItem Brand { get; set; }
        public decimal? DiscountRate { get; set; }
    }

    /// <summary>会员零售（AA_DR_MemberRetail）</summary>
    [Serializable, Table("AA_DR_MemberRetail")]
    public class MemberRetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
        public DateTime? VoucherDate { get; set; }
        /// <summary>
        /// ConsumeType is kept as plain text.
        /// </summary>
        public string ConsumeType { get; set; }
    }

    /// <summary>会员储值明细（AA_DR_MemberStorageDetails）</summary>
    [Serializable, Table("AA_DR_MemberStorageDetails")]
    public class MemberStorageDetailsDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
        /// <summary>
        /// StorageType is an enum item, and VoucherCode is plain text.
        /// </summary>
        public EnumItem StorageType { get; set; }
        public DateTime? CreateDate { get; set; }
        public string VoucherCode { get; set; }
    }

    /// <summary>积分加倍（会员类型的积分加倍明细）</summary>
    [Serializable]
    public class IntegralDoubleDTO : IntegralDoubleDetailDTO
    {
    }
}
