/*
 * Maps a store of AA_DR_Store with its district, customers, warehouse, department and marketing
 * organ. It also holds its settle style, POS, cash shield and shift lines.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_Store")]
    public class StoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.DistrictDTO District { get; set; }
        public object IdmarketingOrgan { get; set; }
        /// <summary>
        /// Holds an enum item; the StoreType class constants Store and SpecialCounter name its ids.
        /// </summary>
        public EnumItem StoreType { get; set; }
        public PartnerDTO Customer { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        /// <summary>
        /// StorageSettleStyleDetails starts null, while the four detail lists below start empty.
        /// </summary>
        public List<StorageSettleStyleDetailDTO> StorageSettleStyleDetails { get; set; }
        public string Abbreviation { get; set; }
        public string Shorthand { get; set; }
        public string Address { get; set; }
        public object Idwarehouse { get; set; }
        public DepartmentDTO Department { get; set; }
        public object Iddepartment { get; set; }
        /// <summary>
        /// Customer and SettlementCustomer are both PartnerDTO references, each paired with its own
        /// id: Idcustomer and IdsettlementCustomer.
        /// </summary>
        public object Idcustomer { get; set; }
        public PartnerDTO SettlementCustomer { get; set; }
        public object IdsettlementCustomer { get; set; }
        public MarketingOrganDTO MarketingOrgan { get; set; }
        public List<StoreSettleStyleDTO> SettleStyleDetails { get; set; } = new List<StoreSettleStyleDTO>();
        public List<POSDTO> POSDetails { get; set; } = new List<POSDTO>();
        public List<CashShieldDTO> CashShieldDetails { get; set; } = new List<CashShieldDTO>();
        public List<StoreShiftDTO> ShiftDetails { get; set; } = new List<StoreShiftDTO>();
        public bool Disabled { get; set; }
    }
}
