/*
 * One service project row of a project storage voucher, mapped to ME_ProjectStorage_b and linked
 * by IdProjectStorageVoucherDTO. It holds quantity, prices, discount and amount, plus a person's
 * percentage and commission.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_ProjectStorage_b")]
    public class ProjectStorageVoucherProjectDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// All money and rate fields are nullable decimals, so a row can carry a quantity while its
        /// amount is still null.
        /// </summary>
        public decimal? Amount { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? Discount { get; set; }
        public object IdPerson { get; set; }
        public decimal? Percentage { get; set; }
        public decimal? CommissionAmount { get; set; }
        public object IdProjectStorageVoucherDTO { get; set; }
        public object IdServiceProject { get; set; }
        public ServiceProjectDTO ServiceProject { get; set; }
        public PersonDTO Person { get; set; }
        /// <summary>
        /// IsPresent is non-nullable and defaults to false.
        /// </summary>
        public bool IsPresent { get; set; }
    }
}
