/*
 * Head and detail data shapes for query-price, quotation and bid-winning vouchers, each tied to
 * its table. Heads share XTDTO and lines share XTDetailDTO. Each head returns its own line list
 * through GetDetails, which AbsXTBEBase.Copy walks. Detail lists start as empty lists, so they are
 * not null on a new object, and the clone helpers make shallow copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.XT.DTO
{
    /// <summary>询价、报价、中标单据表头的基类：060 用到的公共字段。</summary>
    [Serializable]
    public abstract class XTDTO : Ufida.T.EAP.Domains.DTO
    {
        public DateTime VoucherDate { get; set; }
        public EnumItem VoucherState { get; set; }
        private EnumItem executeState;
        /// <summary>
        /// The setter passes the old and new value to ToChanged before storing; the other
        /// properties here are plain and pass nothing on.
        /// </summary>
        public EnumItem ExecuteState { get { return executeState; } set { ToChanged("ExecuteState", executeState, value); executeState = value; } }
        public VoucherTypeDTO SourceVoucherType { get; set; }
        public string IsNoModify { get; set; }
        /// <summary>
        /// IdmarketingOrgan and MarketingOrgan are separate properties, and setting one does not
        /// update the other.
        /// </summary>
        public object IdmarketingOrgan { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        /// <summary>
        /// Nullable dates and amounts stay null until set, unlike VoucherDate, which defaults to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? MadeDate { get; set; }
        public string Auditor { get; set; }
        public DateTime? AuditedDate { get; set; }
        public decimal? OrigTotalAmount { get; set; }
        public decimal? OrigTotalTaxAmount { get; set; }
        public DateTime? RequireDate { get; set; }
        public string Headline { get; set; }

        /// <summary>表体明细（各单据的明细集合）。</summary>
        public abstract IEnumerable GetDetails();

        /// <summary>只复制表头（明细集合另建）。</summary>
        public virtual Ufida.T.EAP.Domains.DTO CloneHead() { return (Ufida.T.EAP.Domains.DTO)MemberwiseClone(); }
    }

    /// <summary>询价、报价、中标单据明细的基类。</summary>
    [Serializable]
    public class XTDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public InventoryDTO Inventory { get; set; }
        public decimal Quantity { get; set; }
        public decimal? OrigDiscountAmount { get; set; }
        public decimal? OrigTaxAmount { get; set; }
        public VoucherTypeDTO SourceVoucherType { get; set; }
        public string InventoryBarCode { get; set; }
        public string DetailMemo { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares Inventory and SourceVoucherType with the
        /// original line.
        /// </summary>
        public virtual Ufida.T.EAP.Domains.DTO CloneSelf() { return (Ufida.T.EAP.Domains.DTO)MemberwiseClone(); }
    }

    /// <summary>询价单 XT70。</summary>
    [Serializable, Table("XT_QueryPrice")]
    public class QueryPriceDTO : XTDTO
    {
        /// <summary>
        /// GetDetails returns only these lines; vendor rows are reached through VendorDetails or
        /// GetVendorDetails, which return the same list.
        /// </summary>
        public IList<QueryPriceDetailDTO> QueryPriceDetails { get; set; } = new List<QueryPriceDetailDTO>();
        public IList<QueryPriceVendorDetailDTO> VendorDetails { get; set; } = new List<QueryPriceVendorDetailDTO>();
        public IList<QueryPriceVendorDetailDTO> GetVendorDetails() { return VendorDetails; }
        public override IEnumerable GetDetails() { return QueryPriceDetails; }
        public bool? CanPartQuotePrice { get; set; }
        public decimal? OrigCeilingAmount { get; set; }
        public EnumItem QueryPriceStyle { get; set; }
        public string Contact { get; set; }
        public string TelephoneNo { get; set; }
        public string BusinessTerm { get; set; }
        public string LastClosingPeriod { get; set; }
        public string AcceptAddress { get; set; }
        public string PayTypeDescription { get; set; }
        public string DeleveredConditions { get; set; }
        public string RequirementToVendor { get; set; }
        /// <summary>
        /// StopQuotePriceTime is nullable, so an unset deadline is null rather than a date.
        /// </summary>
        public DateTime? StopQuotePriceTime { get; set; }
        public PersonDTO RequisitionPerson { get; set; }
        public DepartmentDTO RequireDepartment { get; set; }
        public bool? TaxFlag { get; set; }
    }

    [Serializable, Table("XT_QueryPrice_b")]
    public class QueryPriceDetailDTO : XTDetailDTO
    {
        public decimal? OrigCeilingPrice { get; set; }
    }

    /// <summary>询价单的询价供应商。</summary>
    [Serializable, Table("XT_QueryPrice_Vendor")]
    public class QueryPriceVendorDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Partner and IdPartner are independent, and nothing here keeps them in step.
        /// </summary>
        public PartnerDTO Partner { get; set; }
        public object IdPartner { get; set; }
        public string Contact { get; set; }
        public string TelephoneNo { get; set; }
        public bool? HasQuotation { get; set; }
        public bool? HasBidWinningOrder { get; set; }
        public string BidWinningOrderVoucherCode { get; set; }
        public object BidWinningOrderVoucherID { get; set; }
        public bool? HasBidWinningResult { get; set; }
        public bool? IsWinBid { get; set; }

        /// <summary>抄来源 DTO 的自定义（动态）字段。</summary>
        public void CopyDynamicPropsFromDto(Ufida.T.EAP.Domains.DTO dto)
        {
            // Keys and values are read at the same index, so the source's two lists must be the
            // same length; each key is cast to string.
            for (int i = 0; i < dto.DynamicPropertyKeys.Count; i++) SetDynamicFieldValue((string)dto.DynamicPropertyKeys[i], dto.DynamicPropertyValues[i]);
        }
    }

    /// <summary>
    /// Declares no members of its own; it differs from the other relation types only by its table.
    /// </summary>
    [Serializable, Table("XT_QueryPrice_SourceRelation")]
    public class QueryPriceSourceRelationDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>报价单 XT80。</summary>
    [Serializable, Table("XT_Quotation")]
    public class QuotationDTO : XTDTO
    {
        public IList<QuotationDetailDTO> QuotationDetails { get; set; } = new List<QuotationDetailDTO>();
        public override IEnumerable GetDetails() { return QuotationDetails; }
        /// <summary>
        /// The bid-winning totals are nullable and stay null until set.
        /// </summary>
        public decimal? BidWinningOrigTotalAmount { get; set; }
        public decimal? BidWinningOrigTotalTaxAmount { get; set; }
        /// <summary>
        /// The shallow head clone gets a fresh empty QuotationDetails list, so lines added to the
        /// clone leave the original's lines alone; other references stay shared.
        /// </summary>
        public override Ufida.T.EAP.Domains.DTO CloneHead()
        {
            QuotationDTO head = (QuotationDTO)base.CloneHead();
            head.QuotationDetails = new List<QuotationDetailDTO>();
            return head;
        }
    }

    [Serializable, Table("XT_Quotation_b")]
    public class QuotationDetailDTO : XTDetailDTO
    {
        /// <summary>
        /// The bid-winning amounts sit beside the inherited discount and tax amounts, and Copy does
        /// not carry them over.
        /// </summary>
        public decimal? BidWinningOrigDiscountAmount { get; set; }
        public decimal? BidWinningOrigTaxAmount { get; set; }
    }

    [Serializable, Table("XT_Quotation_SourceRelation")]
    public class QuotationSourceRelationDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>中标单 XT90。</summary>
    [Serializable, Table("XT_BidWinningOrder")]
    public class BidWinningOrderDTO : XTDTO
    {
        /// <summary>
        /// Starts empty, and GetDetails returns this list.
        /// </summary>
        public IList<BidWinningOrderDetailDTO> BidWinningOrderDetails { get; set; } = new List<BidWinningOrderDetailDTO>();
        public override IEnumerable GetDetails() { return BidWinningOrderDetails; }
    }

    [Serializable, Table("XT_BidWinningOrder_b")]
    public class BidWinningOrderDetailDTO : XTDetailDTO
    {
        /// <summary>
        /// Partner and Idpartner are set separately; the id's spelling, with a lowercase p, differs
        /// from IdPartner on vendor rows.
        /// </summary>
        public PartnerDTO Partner { get; set; }
        public object Idpartner { get; set; }
        public string Contact { get; set; }
        public string TelephoneNo { get; set; }
        /// <summary>
        /// EnumItem, so there is no fixed member set here.
        /// </summary>
        public EnumItem DeliveryStyle { get; set; }
    }

    [Serializable, Table("XT_BidWinningOrder_SourceRelation")]
    public class BidWinningOrderSourceRelationDTO : Ufida.T.EAP.Domains.DTO { }
}
