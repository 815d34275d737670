/*
 * Declares the receipt/payment voucher's data: a header mapped by its Table attribute to
 * ARAP_ReceivePayment, its detail lines and its multi-settlement rows. The header holds reference
 * objects and raw IDs side by side, such as Currency with Idcurrency and Partner with Idpartner,
 * plus maker, audit and BeiCheck fields. ArapReceivePaymentService fills the date, currency and
 * amounts in GetInstance, and the maker and state in Create.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

// The receipt/payment voucher's DTOs (the ARAP assemblies are not in the repo): the members 022 sets, and its audit (auditor, his id, audit date).
namespace Ufida.T.ARAP.DTO
{
    /// <summary>
    /// Only this header class has a Table attribute. The detail and settlement classes have none.
    /// </summary>
    [Serializable, Table("ARAP_ReceivePayment")]
    public class ArapReceivePaymentDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? Amount { get; set; }
        /// <summary>
        /// Starts as an empty list, so rows can be added without a null check. Details, by
        /// contrast, starts as null.
        /// </summary>
        public List<ArapMultiSettleDetailDTO> ArapMultiSettleDetails { get; set; } = new List<ArapMultiSettleDetailDTO>();
        public DateTime? BeiCheckTime { get; set; }
        public string BeiChecker { get; set; }
        public object BeiCheckerId { get; set; }
        public object BeiVoucherID { get; set; }
        /// <summary>
        /// GetInstance sets both Currency and Idcurrency from the same CurrencyDTO.
        /// </summary>
        public CurrencyDTO Currency { get; set; }
        public EnumItem DataSource { get; set; }
        public IList<ArapReceivePaymentDetailDTO> Details { get; set; }
        public object IdBeiVoucherType { get; set; }
        public object Idcurrency { get; set; }
        public object Idpartner { get; set; }
        /// <summary>
        /// GetInstance starts both OrigAmount and Amount at zero, not null.
        /// </summary>
        public decimal? OrigAmount { get; set; }
        public PartnerDTO Partner { get; set; }
        public DateTime? VoucherDate { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        /// <summary>
        /// Create fills this only when it is null, so a state the caller set is kept.
        /// </summary>
        public EnumItem VoucherState { get; set; }
        public decimal? ExchangeRate { get; set; }
        public string Auditor { get; set; }
        public object AuditorId { get; set; }
        public DateTime? AuditedDate { get; set; }
    }

    [Serializable]
    public class ArapReceivePaymentDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? AllowancesAmount { get; set; }
        public decimal? Amount { get; set; }
        public DateTime? ArrivalDate { get; set; }
        public string DetailCode { get; set; }
        public object DetailID { get; set; }
        public string DetailName { get; set; }
        public decimal? ExchangeRate { get; set; }
        public object IdDetailProject { get; set; }
        public object IdarapReceivePaymentDTO { get; set; }
        public object Idcurrency { get; set; }
        public object Iddepartment { get; set; }
        public object IdnoSettlePartner { get; set; }
        public object Idperson { get; set; }
        public object Idproject { get; set; }
        public object IdsourceOrderType { get; set; }
        public object IdvoucherType { get; set; }
        public decimal? OrigAllowancesAmount { get; set; }
        public decimal? OrigAmount { get; set; }
        public decimal? OrigNoSettleAmount { get; set; }
        public decimal? OrigVoucherAmount { get; set; }
        public decimal? OrigVoucherNoSettleAmount { get; set; }
        public string SourceOrderCode { get; set; }
        public object SourceOrderID { get; set; }
        public string SourceVoucherMemo { get; set; }
        public decimal? VoucherAmount { get; set; }
        public string VoucherCode { get; set; }
        public DateTime? VoucherDate { get; set; }
        public object VoucherDetailID { get; set; }
        public object VoucherID { get; set; }
    }
}

namespace Ufida.T.ARAP.DTO
{
    [Serializable]
    public class ArapMultiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Each settlement row refers to a settle style and a bank account by ID, with Amount and
        /// OrigAmount as nullable decimals.
        /// </summary>
        public object IdsettleStyle { get; set; }
        public object IdbankAccount { get; set; }
        public decimal? Amount { get; set; }
        public decimal? OrigAmount { get; set; }
    }
}
