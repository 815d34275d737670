/*
 * Records a member's card change: the member, the new card code and new code, a nullable creation
 * date and a memo.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    /// <summary>会员换卡（AA_DR_MemberChangeCard）</summary>
    [Serializable, Table("AA_DR_MemberChangeCard")]
    public class MemberChangeCardDTO : Ufida.T.EAP.Domains.DTO
    {
        public DateTime? CreateDate { get; set; }
        public string Memo { get; set; }
        public string NewCardCode { get; set; }
        public string NewCode { get; set; }
        /// <summary>
        /// Held as a whole DTO; no separate member id property is declared.
        /// </summary>
        public MemberDTO Member { get; set; }
    }
}
