using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class PartnerDTO : Ufida.T.EAP.Domains.DTO
    {
        public List<PartnerAddressDTO> PartnerAddresDTOs { get; set; } = new List<PartnerAddressDTO>();
        public EnumItem PartnerType { get; set; }
        public EnumItem TaxRate { get; set; }
        public string Contact { get; set; }
        public bool Disabled { get; set; }
        public object Iddistrict { get; set; }
        public string MobilePhone { get; set; }
        public int? SaleCreditDays { get; set; }
        public DateTime SaleStartDate { get; set; }
        public int SaleSpaceMonth { get; set; }
        public int? SaleCheckMonth { get; set; }
        public int SaleCheckDate { get; set; }
    }
}
