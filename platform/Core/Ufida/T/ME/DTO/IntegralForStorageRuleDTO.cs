using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForStorageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? FullIntegral { get; set; }
        public decimal? InteForStorageAmount { get; set; }
    }
}
