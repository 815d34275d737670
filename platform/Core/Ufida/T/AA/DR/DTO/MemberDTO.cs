/*
 * Maps a member row of AA_DR_Member with its type, person and district, card data, storage and
 * integral balances, and totals.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_Member")]
    public class MemberDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? BalanceStorageDiscount { get; set; }
        public string Mobilephone { get; set; }
        public MemberTypeDTO MemberType { get; set; }
        /// <summary>
        /// Uid is a plain int, so an unset value reads as 0 rather than null.
        /// </summary>
        public int Uid { get; set; }
        public decimal? BalanceStorageDecimal { get; set; }
        public decimal? BalanceInteForStorage { get; set; }
        /// <summary>
        /// References come in pairs with id properties: MemberType with IdmemberType, Person with
        /// Idperson, District with Iddistrict.
        /// </summary>
        public object IdmemberType { get; set; }
        public DateTime? BirthDate { get; set; }
        public decimal? BalanceTotalStorage { get; set; }
        public decimal? TotalStorage { get; set; }
        public string CardCode { get; set; }
        /// <summary>
        /// BalanceStorage is text, while the other balances are nullable decimals.
        /// </summary>
        public string BalanceStorage { get; set; }
        public decimal? OpenIntegral { get; set; }
        public DateTime? CardPrintDate { get; set; }
        public decimal? BalanceIntegral { get; set; }
        public EnumItem MemberState { get; set; }
        public EnumItem IdentificationType { get; set; }
        public string Password { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public Ufida.T.AA.DTO.PersonDTO Person { get; set; }
        public object Idperson { get; set; }
        public Ufida.T.AA.DTO.DistrictDTO District { get; set; }
        public object Iddistrict { get; set; }
        public decimal? TotalIntegral { get; set; }
    }
}
