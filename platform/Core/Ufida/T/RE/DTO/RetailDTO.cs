/*
 * Declares the retail header DTO tagged RE_Retail: user, store, POS and member fields, status
 * EnumItems, and four lists of child rows for details, storage, payment and NortaRixupon records.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.DTO
{
    [Serializable, Table("RE_Retail")]
    public class RetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public object UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Each list starts empty on a new object, so rows can be added at once; a caller can still
        /// replace a list with null.
        /// </summary>
        public List<RetailDetailDTO> RetailDetails { get; set; } = new List<RetailDetailDTO>();
        public List<RetailStorageDetailDTO> RetailStorageDetails { get; set; } = new List<RetailStorageDetailDTO>();
        public List<RetailPaymentDetailDTO> RetailPaymentDetails { get; set; } = new List<RetailPaymentDetailDTO>();
        public List<NortaRixuponDetailsDTO> NortaRixuponDetails { get; set; } = new List<NortaRixuponDetailsDTO>();
        public object Idstore { get; set; }
        public StoreDTO Store { get; set; }
        public string POSCode { get; set; }
        public string POSName { get; set; }
        public object IdmarketingOrgan { get; set; }
        public EnumItem DistributionMode { get; set; }
        public EnumItem DataSource { get; set; }
        public EnumItem DeliveryStatus { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public EnumItem ReceiveStatus { get; set; }
        public object IdbusiType { get; set; }
        /// <summary>
        /// VoucherDate is non-nullable and defaults to DateTime.MinValue, while DeliveryDate may be
        /// null; AuditedTime and IsNotlimited are strings, so no date or flag parsing happens here.
        /// </summary>
        public DateTime VoucherDate { get; set; }
        public string UserCode { get; set; }
        public EnumItem Shift { get; set; }
        public string AuditedTime { get; set; }
        public object Idmember { get; set; }
        public MemberDTO Member { get; set; }
        public object IDMemberType { get; set; }
        public string IsNotlimited { get; set; }
    }
}
