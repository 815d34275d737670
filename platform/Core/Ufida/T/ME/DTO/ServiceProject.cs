/*
 * A service project as carried in a ServiceProjectPackage: unit price, quantity, service fee,
 * servicer and salesman performance rates, a validity period, and IsIntegral and Disabled flags.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class ServiceProject : Ufida.T.EAP.Domains.DTO
    {
        public decimal? UnitPrice { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? ServiceFee { get; set; }
        public decimal? ServicerPerfRate { get; set; }
        public decimal? SalesmanPerfRate { get; set; }
        public bool IsIntegral { get; set; }
        /// <summary>
        /// ValidPeriod is a nullable int, so null is distinct from a period of zero.
        /// </summary>
        public int? ValidPeriod { get; set; }
        public bool Disabled { get; set; }
    }
}
