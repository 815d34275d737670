using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForStorageDTO : Ufida.T.EAP.Domains.DTO
    {
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdmarketingOrgan { get; set; }
        public List<IntegralForStorageDetailDTO> ForStorageDetails { get; set; }
    }
}
