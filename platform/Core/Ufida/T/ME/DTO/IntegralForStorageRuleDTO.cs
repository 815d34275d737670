/*
 * One member-type rule that pairs a FullIntegral points figure with an InteForStorageAmount,
 * mapped to AA_DR_MemberType_IntegralForStorageRule.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("AA_DR_MemberType_IntegralForStorageRule")]
    public class IntegralForStorageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? FullIntegral { get; set; }
        public decimal? InteForStorageAmount { get; set; }
    }
}
