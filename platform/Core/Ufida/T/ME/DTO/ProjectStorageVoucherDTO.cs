/*
 * Header of a project storage voucher, mapped to ME_ProjectStorage. It ties a member, customer,
 * settle customer, store, marketing organ and service class to a stored amount and points, with
 * effective and expiration dates. Project rows sit in Details and settlement rows in
 * StorageMutiSettleDetails. Both kinds of row point back through IdProjectStorageVoucherDTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_ProjectStorage")]
    public class ProjectStorageVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem DataSource { get; set; }
        public string PosCode { get; set; }
        public string ShiftVoucherCode { get; set; }
        public string ExternalCode { get; set; }
        public object IdStore { get; set; }
        public StoreDTO Store { get; set; }
        public decimal? StorageAmount { get; set; }
        /// <summary>
        /// ServiceClass is typed as ServiceProjectPackageDTO, not as the ServiceProjectPackage
        /// class in this namespace.
        /// </summary>
        public ServiceProjectPackageDTO ServiceClass { get; set; }
        public object IdServiceClass { get; set; }
        /// <summary>
        /// ExpirationDate and EffectiveDate are non-nullable and read DateTime.MinValue when unset,
        /// whereas AuditedDate is nullable.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public DateTime EffectiveDate { get; set; }
        public object IdMember { get; set; }
        public object MakerId { get; set; }
        public string Maker { get; set; }
        public string DayVoucherCode { get; set; }
        public object Idcustomer { get; set; }
        public PartnerDTO Customer { get; set; }
        public object IdsettleCustomer { get; set; }
        public PartnerDTO SettleCustomer { get; set; }
        public MemberDTO Member { get; set; }
        public object IdMemberType { get; set; }
        public DateTime VoucherDate { get; set; }
        public decimal? Points { get; set; }
        public DateTime? AuditedDate { get; set; }
        /// <summary>
        /// Neither child list has an initializer, so both are null on a new instance, unlike the
        /// settlement list of MemberStorageDTO.
        /// </summary>
        public IList<ProjectStorageVoucherMutiSettleDetailDTO> StorageMutiSettleDetails { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdMarketingOrgan { get; set; }
        public List<ProjectStorageVoucherProjectDetailDTO> Details { get; set; }
    }
}
