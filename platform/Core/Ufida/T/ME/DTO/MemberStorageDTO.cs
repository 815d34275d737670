using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class MemberStorageDTO : Ufida.T.EAP.Domains.DTO
    {
        public string CardCode { get; set; }
        public MemberDTO Member { get; set; }
        public List<MemberStorageDetailDTO> StorageDetails { get; set; }
        public List<MemberStorageMutiSettleDetailDTO> StorageMutiSettleDetails { get; set; }
        public MemberDTO IntegralMember { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdmarketingOrgan { get; set; }
    }
}
