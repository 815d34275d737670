/*
 * Maps AA_DR_MemberIntegralDetails, one change to a member's Integral, with its type, change
 * reason, maker, date, marketing organ and voucher code.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_MemberIntegralDetails")]
    public class MemberIntegralDetailsDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idmember { get; set; }
        public decimal? Integral { get; set; }
        public MemberDTO Member { get; set; }
        public string Maker { get; set; }
        public string MakerId { get; set; }
        public EnumItem IntegralType { get; set; }
        public DateTime? CreateDate { get; set; }
        public object IdmarketingOrgan { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public string IntegralChangeReason { get; set; }
        /// <summary>
        /// Typed as the base DTO, so any DTO may be assigned, and code reading it must cast to
        /// reach derived members.
        /// </summary>
        public Ufida.T.EAP.Domains.DTO AdjustReasonID { get; set; }
        public string VoucherCode { get; set; }
    }
}
