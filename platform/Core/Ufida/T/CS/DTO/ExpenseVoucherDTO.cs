/*
 * Describes an expense voucher as a header and its detail rows. The header holds the partner, bill
 * type, direction, currency and summed amounts, and Details starts as an empty list, so callers
 * can add rows without a null check. Each detail carries a tax rate, an expense item id, and
 * paired Orig and plain amounts and taxes.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

// The expense voucher's DTOs (the CS assemblies are not in the repo): the members 022 sets.
namespace Ufida.T.CS.DTO
{
    [Serializable]
    public class ExpenseVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        public PartnerDTO Partner { get; set; }
        public EnumItem BillType { get; set; }
        public EnumItem ARAPAccountDirection { get; set; }
        public CurrencyDTO Currency { get; set; }
        /// <summary>
        /// Idcurrency is untyped, so it takes whatever id form the caller sets beside the Currency
        /// object.
        /// </summary>
        public object Idcurrency { get; set; }
        public List<ExpenseVoucherDetailDTO> Details { get; set; } = new List<ExpenseVoucherDetailDTO>();
        public decimal? OrigTaxAmountSum { get; set; }
        public decimal? TaxAmountSum { get; set; }
        public decimal? OrigAmount { get; set; }
        public decimal? Amount { get; set; }
        public object SourceVoucherID { get; set; }
    }

    [Serializable]
    public class ExpenseVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? TaxRate { get; set; }
        public object IdexpenseItem { get; set; }
        public decimal? TaxAmount { get; set; }
        public decimal? OrigTaxAmount { get; set; }
        public decimal? OrigAmount { get; set; }
        public decimal? Amount { get; set; }
        public decimal? OrigTax { get; set; }
        public decimal? Tax { get; set; }
    }
}
