/*
 * Deserializes one page of a cash-account journal query. Item holds the entries, Total and
 * TotalAll hold summed income and payment, Prev holds a single earlier journal record, and
 * TotalCount gives the number of matching rows. Every member binds through an explicit
 * JsonProperty key. Amounts use decimal, so money values are not rounded through floating point.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CashAccountDetailResponseJsonObj
    {
        [JsonProperty("item")]
        public List<CashAccountDetail> Item { get; set; }

        [JsonProperty("total")]
        public Total Total { get; set; }

        [JsonProperty("prev")]
        public Prev Prev { get; set; }

        [JsonProperty("totalAll")]
        public TotalAll TotalAll { get; set; }

        /// <summary>
        /// TotalCount is read from the top level; TotalAll carries its own totalCount key, and the
        /// two are bound independently.
        /// </summary>
        [JsonProperty("totalCount")]
        public long TotalCount { get; set; }
    }

    /// <summary>
    /// One journal entry. The nullable members ReceiptAmount, DisbursementAmount,
    /// IncomeDisbursementTypeId and VoucherId read a JSON null or an absent key as null rather than
    /// 0. BalanceAmount is non-nullable and reads as 0 when its key is absent.
    /// </summary>
    public class CashAccountDetail
    {
        [JsonProperty("cashJournalSrcEnum")]
        public string CashJournalSrcEnum { get; set; }

        [JsonProperty("sequenceNum")]
        public long SequenceNum { get; set; }

        [JsonProperty("isBeginning")]
        public bool IsBeginning { get; set; }

        [JsonProperty("bizDate")]
        public DateTimeOffset BizDate { get; set; }

        [JsonProperty("glAccountId")]
        public long GlAccountId { get; set; }

        [JsonProperty("receiptAmount")]
        public decimal? ReceiptAmount { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("acctgPeriod")]
        public string AcctgPeriod { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("incomeDisbursementTypeId")]
        public long? IncomeDisbursementTypeId { get; set; }

        /// <summary>
        /// Elements are left untyped, so callers get whatever object Json.NET builds for each array
        /// item.
        /// </summary>
        [JsonProperty("vApplyDetailList")]
        public object[] VApplyDetailList { get; set; }

        [JsonProperty("balanceAmount")]
        public decimal BalanceAmount { get; set; }

        [JsonProperty("incomeDisbursementCategoryEnum")]
        public string IncomeDisbursementCategoryEnum { get; set; }

        [JsonProperty("finAccountId")]
        public long FinAccountId { get; set; }

        /// <summary>
        /// The key is spelled couterpartyAccountName and must stay so to bind.
        /// </summary>
        [JsonProperty("couterpartyAccountName")]
        public string CouterpartyAccountName { get; set; }

        /// <summary>
        /// Bound to the dateType key under the name DateTypeDetail.
        /// </summary>
        [JsonProperty("dateType")]
        public string DateTypeDetail { get; set; }

        [JsonProperty("disbursementAmount")]
        public decimal? DisbursementAmount { get; set; }

        [JsonProperty("voucherId")]
        public long? VoucherId { get; set; }

        [JsonProperty("voucherType")]
        public string VoucherType { get; set; }

        [JsonProperty("voucherNo")]
        public string VoucherNo { get; set; }
    }

    /// <summary>
    /// Unlike CashAccountDetail, every amount and IncomeDisbursementTypeId here is non-nullable, so
    /// a JSON null in those keys makes deserialization throw, and a missing key leaves 0.
    /// </summary>
    public class Prev
    {
        [JsonProperty("acctgPeriod")]
        public string AcctgPeriod { get; set; }

        [JsonProperty("balanceAmount")]
        public decimal BalanceAmount { get; set; }

        [JsonProperty("bizDate")]
        public DateTimeOffset BizDate { get; set; }

        [JsonProperty("cashJournalSrcEnum")]
        public string CashJournalSrcEnum { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("createdStamp")]
        public DateTimeOffset CreatedStamp { get; set; }

        [JsonProperty("createdUserId")]
        public long CreatedUserId { get; set; }

        [JsonProperty("disbursementAmount")]
        public decimal DisbursementAmount { get; set; }

        [JsonProperty("finAccountId")]
        public long FinAccountId { get; set; }

        [JsonProperty("glAccountId")]
        public long GlAccountId { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("incomeDisbursementTypeId")]
        public long IncomeDisbursementTypeId { get; set; }

        [JsonProperty("isBeginning")]
        public bool IsBeginning { get; set; }

        [JsonProperty("lastUpdatedStamp")]
        public DateTimeOffset LastUpdatedStamp { get; set; }

        [JsonProperty("lastUpdatedUserId")]
        public long LastUpdatedUserId { get; set; }

        [JsonProperty("receiptAmount")]
        public decimal ReceiptAmount { get; set; }

        [JsonProperty("sequenceNum")]
        public long SequenceNum { get; set; }

        [JsonProperty("tenantId")]
        public long TenantId { get; set; }

        [JsonProperty("versionNo")]
        public long VersionNo { get; set; }
    }

    /// <summary>
    /// Total has a totalBalance key that TotalAll lacks, while TotalAll adds totalCount.
    /// </summary>
    public class Total
    {
        [JsonProperty("totalIncome")]
        public decimal TotalIncome { get; set; }

        [JsonProperty("totalPay")]
        public decimal TotalPay { get; set; }

        [JsonProperty("totalBalance")]
        public decimal TotalBalance { get; set; }
    }

    public class TotalAll
    {
        [JsonProperty("totalCount")]
        public long TotalCount { get; set; }

        [JsonProperty("totalIncome")]
        public decimal TotalIncome { get; set; }

        [JsonProperty("totalPay")]
        public decimal TotalPay { get; set; }
    }
}
