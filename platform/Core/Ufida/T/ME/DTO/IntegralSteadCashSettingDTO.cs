/*
 * Links a member type to a row in ME_IntegralSteadCashSetting, both by id and as a MemberTypeDTO.
 * IIntegralSteadCashSetting services it.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralSteadCashSetting")]
    public class IntegralSteadCashSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdmemberType { get; set; }
        public MemberTypeDTO MemberType { get; set; }
    }
}
