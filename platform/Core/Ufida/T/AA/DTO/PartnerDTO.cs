/*
 * Maps a partner of AA_Partner. It holds payable, receivable and advance balances, bank, district,
 * class, marketing organs, sales department, salesman and settlement partner. It also carries
 * price grade, tax rate, contact data and sales credit terms. Linked records appear both as
 * objects and as raw ids, set separately.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_Partner")]
    public class PartnerDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? APBalance { get; set; }
        public decimal? ARBalance { get; set; }
        public Ufida.T.EAP.Domains.EnumItem Accbank { get; set; }
        public decimal? AdvPBalance { get; set; }
        public decimal? AdvRBalance { get; set; }
        public bool Disabled { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ReceiveMode { get; set; }
        public string CustomerLabourPriceType { get; set; }
        public Ufida.T.AA.DTO.DistrictDTO District { get; set; }
        public object IdPmarketingOrgan { get; set; }
        public object IdSettlementPartner { get; set; }
        public object Iddistrict { get; set; }
        public object IdmarketingOrgan { get; set; }
        public object IdpartnerClass { get; set; }
        public object IdsaleDepartment { get; set; }
        public object IdsaleMan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.PartnerClassDTO PartnerClass { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO PmarketingOrgan { get; set; }
        public Ufida.T.EAP.Domains.EnumItem PriceGrade { get; set; }
        public Ufida.T.AA.DTO.DepartmentDTO SaleDepartment { get; set; }
        public Ufida.T.AA.DTO.PersonDTO SaleMan { get; set; }
        /// <summary>
        /// StoreService.GetPartnerDTO returns only partners whose row has SellCustomer = 1.
        /// </summary>
        public bool SellCustomer { get; set; }
        public Ufida.T.AA.DTO.PartnerDTO SettlementPartner { get; set; }
        /// <summary>
        /// Starts as an empty list, so addresses can be added without a null check.
        /// </summary>
        public List<PartnerAddressDTO> PartnerAddresDTOs { get; set; } = new List<PartnerAddressDTO>();
        /// <summary>
        /// StoreService filters AA_Partner.idpartnerType by PartnerTypeEnum names such as
        /// 'Customer', not by this object.
        /// </summary>
        public EnumItem PartnerType { get; set; }
        public EnumItem TaxRate { get; set; }
        public string Contact { get; set; }
        public string MobilePhone { get; set; }
        /// <summary>
        /// SaleCreditDays and SaleCheckMonth are nullable. SaleSpaceMonth and SaleCheckDate default
        /// to 0, and SaleStartDate to DateTime.MinValue, when unset.
        /// </summary>
        public int? SaleCreditDays { get; set; }
        public DateTime SaleStartDate { get; set; }
        public int SaleSpaceMonth { get; set; }
        public int? SaleCheckMonth { get; set; }
        public int SaleCheckDate { get; set; }
    }
}
