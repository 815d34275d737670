/*
 * Carries a times card's figures: times bought, used and left, the amounts used, left and of its
 * project, and the expiry date.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class TimesCardDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? BalanceTimes { get; set; }
        /// <summary>
        /// Unlike the other fields this one is not nullable, so when unset it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public decimal? BalanceAmount { get; set; }
        public decimal? ProjectAmount { get; set; }
        public decimal? BuyTimes { get; set; }
        public decimal? UsedTimes { get; set; }
        public decimal? UsedAmount { get; set; }
    }
}
