using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class ProjectStorageVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        public List<ProjectStorageVoucherMutiSettleDetailDTO> StorageMutiSettleDetails { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdMarketingOrgan { get; set; }
        public List<ProjectStorageVoucherProjectDetailDTO> Details { get; set; }
    }
}
