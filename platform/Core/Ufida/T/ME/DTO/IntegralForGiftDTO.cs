using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForGiftDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? IntegralBalance { get; set; }
        public decimal? MemberIntegral { get; set; }
        public decimal? ThisTotalIntegral { get; set; }
        public object IdmarketingOrgan { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public List<IntegralForGiftDetailDTO> Details { get; set; }
    }
}
