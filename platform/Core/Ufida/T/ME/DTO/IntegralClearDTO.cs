using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralClearDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
        public DateTime ClearDate { get; set; }
        public DateTime OprateDate { get; set; }
    }
}
