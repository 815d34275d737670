/*
 * Declares the DTOs of the RE settlement and related records, each deriving from the base DTO. The
 * settlement header and detail and the shift voucher pair carry table names; the rest are only
 * [Serializable]. RetailSettleDTO is the header: it holds its detail, merge, multi-settle and
 * pre-receive rows as lists and repeats several amounts that its detail rows also carry. Many of
 * the other classes add no members.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.DTO
{
    // 零售的单据 DTO（成员按 034 的调用补）。
    [Serializable, Table("RE_RetailSettle")]
    public class RetailSettleDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem ReceiveType { get; set; }
        /// <summary>
        /// SettleCustomer and IdsettleCustomer are separate properties, and nothing in this class
        /// keeps the object and its id in step; the same holds for Store and Idstore.
        /// </summary>
        public PartnerDTO SettleCustomer { get; set; }
        public object IdsettleCustomer { get; set; }
        /// <summary>
        /// VoucherDate and ReceivingMaturity are non-nullable, so an unset one holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime VoucherDate { get; set; }
        public object Idstore { get; set; }
        public StoreDTO Store { get; set; }
        public EnumItem DataSource { get; set; }
        /// <summary>
        /// All four list properties start as empty lists, so a new settlement can take rows with
        /// Add; a caller can still assign null.
        /// </summary>
        public List<RetailDetailMergeDTO> MergeReails { get; set; } = new List<RetailDetailMergeDTO>();
        public DateTime ReceivingMaturity { get; set; }
        /// <summary>
        /// The amounts are nullable decimals, so null is kept apart from 0.
        /// </summary>
        public decimal? WipeChange { get; set; }
        public List<RetailSettleDetailDTO> Details { get; set; } = new List<RetailSettleDetailDTO>();
        public decimal? DeductionRate { get; set; }
        public decimal? TotalSettleAmount { get; set; }
        public decimal? TotalAmount { get; set; }
        public decimal? TotalTaxAmount { get; set; }
        public decimal? TotalSettleTax { get; set; }
        public decimal? TotalSettleTaxAmount { get; set; }
        public List<RetailMutiSettleDetailDTO> MutiSettleDetails { get; set; } = new List<RetailMutiSettleDetailDTO>();
        public List<RetailSettlePreReceiveDTO> RetailSettlePreReceives { get; set; } = new List<RetailSettlePreReceiveDTO>();
        public decimal? UseStorageAmount { get; set; }
        public bool? IsAuto { get; set; }
        public EnumItem IsCancle { get; set; }
        public object Idproject { get; set; }
    }

    [Serializable, Table("RE_RetailSettle_b")]
    public class RetailSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// The detail repeats DeductionRate, WipeChange, TotalSettleAmount and Idproject from the
        /// header, and nothing here keeps the two levels consistent.
        /// </summary>
        public bool IsSource { get; set; }
        public decimal? TaxAmount { get; set; }
        public decimal? DeductionRate { get; set; }
        public decimal? WipeChange { get; set; }
        public decimal? TotalSettleAmount { get; set; }
        public decimal? SettleAmount { get; set; }
        public decimal? Amount { get; set; }
        public decimal? SettleTax { get; set; }
        public decimal? SettleTaxAmount { get; set; }
        public DateTime? CreatedTime { get; set; }
        public object Idproject { get; set; }
    }

    /// <summary>
    /// Tagged with table names but adding no members, so these carry only what the base DTO has.
    /// </summary>
    [Serializable, Table("RE_ShiftVoucher")]
    public class ShiftVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable, Table("RE_ShiftVoucher_b")]
    public class ShiftVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class RetailStorageDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
    }

    [Serializable]
    public class RetailMutiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? Amount { get; set; }
    }

    [Serializable]
    public class RetailDetailMergeDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// SourceVoucherTs is a string and SourceVoucherID an object; nothing here converts or
        /// checks either one.
        /// </summary>
        public string SourceVoucherTs { get; set; }
        public object SourceVoucherID { get; set; }
    }

    [Serializable]
    public class ReceiveDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// IdbankAccount and BankAccount are set independently, like the other id-and-object pairs
        /// in these DTOs.
        /// </summary>
        public object IdbankAccount { get; set; }
        public BankAccountDTO BankAccount { get; set; }
    }

    [Serializable]
    public class ReceiveDetailbDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class QueryInventoryPriceDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class PreRetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class PreRetailDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class PickupInventoryDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class POSSearchDesignDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class DailyDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class DailyDetailsDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class BatchSaleOutDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class ParameterDTOByRE : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Carries a whole InventoryDTO, the only member this class adds.
        /// </summary>
        public InventoryDTO Inventory { get; set; }
    }
    [Serializable]
    public class RetailSettlePreReceiveDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable]
    public class NortaRixuponDetailsDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
