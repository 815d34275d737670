using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberDTO : Ufida.T.EAP.Domains.DTO
    {
        public string CardCode { get; set; }
        public string BalanceStorage { get; set; }
        public decimal? OpenIntegral { get; set; }
        public DateTime? CardPrintDate { get; set; }
        public decimal? BalanceIntegral { get; set; }
        public EnumItem MemberState { get; set; }
        public decimal? TotalIntegral { get; set; }
    }
}
