/*
 * Records one clearing of member points, mapped to table ME_IntegralClear and used by
 * IIntegralClear. The member and the handling person each come as an object id plus a DTO or a
 * name.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralClear")]
    public class IntegralClearDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdHandPerson { get; set; }
        public string HandPerson { get; set; }
        public string ClearReason { get; set; }
        public object Idmember { get; set; }
        public decimal? ClearIntegral { get; set; }
        /// <summary>
        /// Despite its name, this is a nullable decimal amount, not a date.
        /// </summary>
        public decimal? IntegralBalanceClearDate { get; set; }
        public MemberDTO Member { get; set; }
        /// <summary>
        /// ClearDate and OprateDate are non-nullable, so they read DateTime.MinValue until set.
        /// </summary>
        public DateTime ClearDate { get; set; }
        public DateTime OprateDate { get; set; }
    }
}
