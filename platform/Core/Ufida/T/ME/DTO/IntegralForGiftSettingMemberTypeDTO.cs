/*
 * Child row of IntegralForGiftSettingDTO, mapped to ME_IntegralForGiftSetting_MemberType, linking
 * the parent setting id to a member type id.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForGiftSetting_MemberType")]
    public class IntegralForGiftSettingMemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdmemberType { get; set; }
        public object IdintegralForGiftSettingDTO { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// SequenceNumber is a string, so any sort on it is textual: "10" sorts before "2".
        /// </summary>
        public string SequenceNumber { get; set; }
    }
}
