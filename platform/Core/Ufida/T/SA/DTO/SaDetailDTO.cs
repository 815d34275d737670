/*
 * Serializable base of sale detail lines, with discount rate, present flag, TaxAmount,
 * OrigTaxAmount and inventory, inherited by delivery and invoice details.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? DiscountRate { get; set; }
        public bool IsPresent { get; set; }
        public decimal? TaxAmount { get; set; }
        public InventoryDTO Inventory { get; set; }
        public decimal? OrigTaxAmount { get; set; }
    }
}
