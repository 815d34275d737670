using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Length { get; set; }
        public IList<Ufida.T.ME.DTO.IntegralForStorageRuleDTO> IntegralForStorageRuleDetails { get; set; }
        public decimal? GeneraIIntegral { get; set; }
        public decimal? GeneralAmount { get; set; }
        public decimal? NewproIntegral { get; set; }
        public decimal? NewproAmount { get; set; }
        public decimal? IsIntegral { get; set; }
        public decimal? OnlyInitPriceIntegral { get; set; }
        public string IntegralDetails { get; set; }
        public EnumItem IntegralType { get; set; }
        public string WeekDayInteMulti { get; set; }
        public bool IsMonday { get; set; }
        public bool IsTuesday { get; set; }
        public bool IsWednesday { get; set; }
        public bool IsThursday { get; set; }
        public bool IsFriday { get; set; }
        public bool IsSaturday { get; set; }
        public bool IsSunday { get; set; }
        public string MemberBirthdayInteMulti { get; set; }
        public EnumItem MemberBirthdayType { get; set; }
        public List<Ufida.T.EAP.Domains.DTO> IntegralDoubleDetails { get; set; }
        public List<Ufida.T.EAP.Domains.DTO> StorageRuleDetails { get; set; }
        public decimal? IsStorage { get; set; }
    }
}
