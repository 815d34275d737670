/*
 * Header of an IntegralForStorage voucher, mapped to ME_IntegralForStorage and serviced through
 * IIntegralForStorage. It carries the customer, marketing organ, post state and auditor, and its
 * ForStorageDetails rows.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForStorage")]
    public class IntegralForStorageDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idcustomer { get; set; }
        public PartnerDTO Customer { get; set; }
        public DateTime VoucherDate { get; set; }
        public string Auditor { get; set; }
        public EnumItem PostState { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public object IdmarketingOrgan { get; set; }
        /// <summary>
        /// This list has no initializer, so it is null until a caller assigns one.
        /// </summary>
        public List<IntegralForStorageDetailDTO> ForStorageDetails { get; set; }
    }
}
