/*
 * Maps AA_DR_MemberUpgradeRecord: the upgraded member and a nullable upgrade date.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    /// <summary>会员升级换卡记录（AA_DR_MemberUpgradeRecord）</summary>
    [Serializable, Table("AA_DR_MemberUpgradeRecord")]
    public class MemberUpgradeRecordDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
        public DateTime? UpgradeDate { get; set; }
    }
}
