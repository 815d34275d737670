/*
 * Header of a points-for-gift voucher, mapped to ME_IntegralForGift and serviced by
 * IIntegralForGift. Its rows are IntegralForGiftDetailDTO items held in Details. Related records
 * (member, warehouse, store, marketing organ) each appear as an object id and as a DTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForGift")]
    public class IntegralForGiftDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool AutoOutStock { get; set; }
        public EnumItem OutStockState { get; set; }
        public EnumItem VoucherState { get; set; }
        public MemberDTO Member { get; set; }
        public object Idmember { get; set; }
        public DateTime VoucherDate { get; set; }
        public string Maker { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        public object Idwarehouse { get; set; }
        public object IdmemberType { get; set; }
        public StoreDTO Store { get; set; }
        public int PrintCount { get; set; }
        public object Idstore { get; set; }
        /// <summary>
        /// The three points figures are nullable, so null stands for "not set" and is distinct from
        /// zero.
        /// </summary>
        public decimal? IntegralBalance { get; set; }
        public decimal? MemberIntegral { get; set; }
        public decimal? ThisTotalIntegral { get; set; }
        public object IdmarketingOrgan { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        /// <summary>
        /// Details starts as an empty List, so a new voucher can take rows without first creating
        /// the collection. A caller can still assign null to it.
        /// </summary>
        public IList<IntegralForGiftDetailDTO> Details { get; set; } = new List<IntegralForGiftDetailDTO>();
    }
}
