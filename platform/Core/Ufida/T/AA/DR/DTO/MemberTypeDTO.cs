/*
 * Maps a member type of AA_DR_MemberType: its integral, discount and storage settings, plus the
 * detail lists that hold their lines.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_MemberType")]
    public class MemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? BottomAmount { get; set; }
        public string Length { get; set; }
        /// <summary>
        /// Declared as an IList, unlike the other detail collections, which are List.
        /// </summary>
        public IList<Ufida.T.ME.DTO.IntegralForStorageRuleDTO> IntegralForStorageRuleDetails { get; set; }
        public decimal? GeneraIIntegral { get; set; }
        public decimal? GeneralAmount { get; set; }
        public decimal? NewproIntegral { get; set; }
        public decimal? NewproAmount { get; set; }
        public bool IsIntegral { get; set; }
        public bool OnlyInitPriceIntegral { get; set; }
        /// <summary>
        /// IntegralDetails, IntegralDoubleDetails and DiscountDetails start as empty lists, so
        /// adding to them needs no null check. StorageRuleDetails and IntegralForStorageRuleDetails
        /// start null.
        /// </summary>
        public List<IntegralDTO> IntegralDetails { get; set; } = new List<IntegralDTO>();
        public EnumItem IntegralType { get; set; }
        public decimal? WeekDayInteMulti { get; set; }
        /// <summary>
        /// One flag per weekday, Monday through Sunday, kept alongside WeekDayInteMulti and
        /// WeekDayDesc.
        /// </summary>
        public bool IsMonday { get; set; }
        public bool IsTuesday { get; set; }
        public bool IsWednesday { get; set; }
        public bool IsThursday { get; set; }
        public bool IsFriday { get; set; }
        public bool IsSaturday { get; set; }
        public bool IsSunday { get; set; }
        public decimal? MemberBirthdayInteMulti { get; set; }
        public EnumItem MemberBirthdayType { get; set; }
        public List<IntegralDoubleDetailDTO> IntegralDoubleDetails { get; set; } = new List<IntegralDoubleDetailDTO>();
        public List<StorageRuleDetailDTO> StorageRuleDetails { get; set; }
        public bool IsDiscount { get; set; }
        public bool IsNeedPwd { get; set; }
        public string InitPassword { get; set; }
        /// <summary>
        /// Nullable, so an unset period stays distinct from a period of 0.
        /// </summary>
        public int? ValidityPeriod { get; set; }
        /// <summary>
        /// IsSystem is an int, not a bool like the other Is flags.
        /// </summary>
        public int IsSystem { get; set; }
        public decimal? InitIntegral { get; set; }
        public decimal? GeneralDiscountRate { get; set; }
        public decimal? NewproDiscountRate { get; set; }
        public EnumItem DiscountType { get; set; }
        public string WeekDayDesc { get; set; }
        public List<MemberTypeDiscountDTO> DiscountDetails { get; set; } = new List<MemberTypeDiscountDTO>();
        public bool IsStorage { get; set; }
    }
}
