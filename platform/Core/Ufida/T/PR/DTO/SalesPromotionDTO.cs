using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.DTO
{
    [Serializable]
    public class SalesPromotionDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsMemberIntegral { get; set; }
    }
}
