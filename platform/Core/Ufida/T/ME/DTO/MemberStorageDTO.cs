/*
 * Header of a member storage voucher, mapped to ME_MemberStorage and serviced by IMemberStorage
 * and INewRetailMemberStorage. Most related records come as an object id plus a DTO: customer,
 * settle customer, member, integral member, store and marketing organ. Amount rows sit in
 * StorageDetails and settlement rows in StorageMutiSettleDetails. The child rows point back
 * through IdmemberStorageDTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_MemberStorage")]
    public class MemberStorageDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem PostState { get; set; }
        public EnumItem ReconciliationStatus { get; set; }
        public EnumItem DataSource { get; set; }
        public string ExternalCode { get; set; }
        public decimal? StorageAmount { get; set; }
        public decimal? Integral { get; set; }
        public string Maker { get; set; }
        public int UID { get; set; }
        public DateTime VoucherDate { get; set; }
        public decimal? MemberQuantity { get; set; }
        public decimal? SingleStorageAmount { get; set; }
        public object Idcustomer { get; set; }
        public PartnerDTO Customer { get; set; }
        public object IdsettleCustomer { get; set; }
        public PartnerDTO SettleCustomer { get; set; }
        public object Idstore { get; set; }
        public string Auditor { get; set; }
        /// <summary>
        /// AuditedTime is a string, not a DateTime, so its format is whatever the writer used.
        /// </summary>
        public string AuditedTime { get; set; }
        public object IdIntegralMember { get; set; }
        public object Idmember { get; set; }
        public object MakerId { get; set; }
        public StoreDTO Store { get; set; }
        public string CardCode { get; set; }
        public MemberDTO Member { get; set; }
        /// <summary>
        /// StorageDetails has no initializer and starts null, whereas StorageMutiSettleDetails
        /// below starts as an empty list. A loop over the first one needs a null check on a new
        /// instance.
        /// </summary>
        public IList<MemberStorageDetailDTO> StorageDetails { get; set; }
        public IList<MemberStorageMutiSettleDetailDTO> StorageMutiSettleDetails { get; set; } = new List<MemberStorageMutiSettleDetailDTO>();
        public MemberDTO IntegralMember { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdmarketingOrgan { get; set; }
    }
}
