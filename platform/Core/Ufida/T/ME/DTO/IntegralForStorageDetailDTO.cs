/*
 * One member row of an IntegralForStorage voucher, mapped to ME_IntegralForStorage_b, with points
 * and storage balances before and after. IIntegralForStorage.MemberChanged returns lists of these
 * rows.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForStorage_b")]
    public class IntegralForStorageDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// The Before balances are non-nullable and default to zero. The converted amounts and the
        /// After balances below are nullable, so they stay null until set.
        /// </summary>
        public decimal BalanceIntegralBefore { get; set; }
        public decimal BalanceStorageBefore { get; set; }
        public decimal BalanceInteForStorageBefore { get; set; }
        public decimal? ForStorageIntegral { get; set; }
        public decimal? ForStorageAmount { get; set; }
        public decimal? BalanceIntegralAfter { get; set; }
        public decimal? BalanceStorageAfter { get; set; }
        public decimal? BalanceInteForStorageAfter { get; set; }
        public MemberDTO Member { get; set; }
        public object Idmember { get; set; }
    }
}
