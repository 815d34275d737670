/*
 * One row of a member storage voucher, mapped to ME_MemberStorageDetail_b and linked to its header
 * by IdmemberStorageDTO. It records the stored, presented and valid amounts, the running balances,
 * and the member type before and after, each as an id and DTO pair.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_MemberStorageDetail_b")]
    public class MemberStorageDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? ThisStorageAmount { get; set; }
        public decimal? ThisPresentAmount { get; set; }
        public decimal? AfterBalanceStorage { get; set; }
        public decimal? ThisValidStorageAmount { get; set; }
        public object Idmember { get; set; }
        /// <summary>
        /// StorageDetails here is a string, whereas the header property of the same name is a list
        /// of these rows.
        /// </summary>
        public string StorageDetails { get; set; }
        public decimal? FullAmount { get; set; }
        public EnumItem StorageType { get; set; }
        public object IdmemberType { get; set; }
        public decimal? TotalStorageAmount { get; set; }
        public decimal? BalanceTotalStorage { get; set; }
        public object IdmemberTypeBefore { get; set; }
        public MemberTypeDTO MemberTypeBefore { get; set; }
        public object IdmemberStorageDTO { get; set; }
        public MemberTypeDTO MemberType { get; set; }
        public MemberDTO Member { get; set; }
    }
}
