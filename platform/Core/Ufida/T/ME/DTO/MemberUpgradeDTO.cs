/*
 * One member's upgrade, mapped to ME_MemberUpgrade and handled by IMemberUpgrade. It holds the
 * member, the new member type, the new code and card code, the handling person, and a MemberTs
 * string.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_MemberUpgrade")]
    public class MemberUpgradeDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberTypeDTO NewMemberType { get; set; }
        public string HandPerson { get; set; }
        public object IdHandPerson { get; set; }
        public MemberDTO Member { get; set; }
        public string MemberTs { get; set; }
        public string NewCardCode { get; set; }
        public string NewCode { get; set; }
        public object Idmember { get; set; }
        public object IdnewMemberType { get; set; }
    }
}
