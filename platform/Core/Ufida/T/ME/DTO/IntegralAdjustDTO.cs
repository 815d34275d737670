/*
 * Describes one points adjustment mapped to table ME_IntegralAdjust and used by IIntegralAdjust.
 * The member appears twice, as the Idmember key and as a MemberDTO reference.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralAdjust")]
    public class IntegralAdjustDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal AdjustIntegral { get; set; }
        public string AdjustReason { get; set; }
        public DateTime? AdjustDate { get; set; }
        public MemberDTO Member { get; set; }
        public object Idmember { get; set; }
        /// <summary>
        /// AdjustReasonID holds a whole base DTO, not an id value, beside the free-text
        /// AdjustReason.
        /// </summary>
        public Ufida.T.EAP.Domains.DTO AdjustReasonID { get; set; }
    }
}
