using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class TimesCardDTO : Ufida.T.EAP.Domains.DTO
    {
        public string BalanceTimes { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public decimal? BalanceAmount { get; set; }
        public decimal? ProjectAmount { get; set; }
        public string BuyTimes { get; set; }
        public string UsedTimes { get; set; }
        public decimal? UsedAmount { get; set; }
    }
}
