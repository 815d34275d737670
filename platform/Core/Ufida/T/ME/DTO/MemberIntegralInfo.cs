/*
 * Summarises a member's points by source. It has one nullable decimal for each kind of movement
 * (retail, adjust, gift, clear, SteadCash, storage, project storage, sale, IntegralForStorage),
 * plus opening points and points used on the current date. It has no Table attribute, unlike the
 * voucher DTOs.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class MemberIntegralInfo : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO MemberDTO { get; set; }
        public decimal? IntegralRetail { get; set; }
        public decimal? IntegralAdjust { get; set; }
        public decimal? IntegralForGift { get; set; }
        public decimal? IntegralClear { get; set; }
        public decimal? IntegralSteadCash { get; set; }
        public decimal? IntegralStorage { get; set; }
        public decimal? IntegralProjectStorage { get; set; }
        public decimal? IntegralSale { get; set; }
        public decimal? IntegralForStorage { get; set; }
        public decimal? UseIntegralCurDate { get; set; }
        public decimal? OpenIntegral { get; set; }
        /// <summary>
        /// OprateDate and ClearDate are non-nullable, so they read DateTime.MinValue when unset.
        /// </summary>
        public DateTime OprateDate { get; set; }
        public DateTime ClearDate { get; set; }
    }
}
