using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdMarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrganDTO { get; set; }
    }
}
