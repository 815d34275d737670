/*
 * A package of service projects with a price, a validity period, and IsLimit and Disabled flags.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class ServiceProjectPackage : Ufida.T.EAP.Domains.DTO
    {
        public int? ValidPeriod { get; set; }
        public bool IsLimit { get; set; }
        public decimal? Price { get; set; }
        public bool Disabled { get; set; }
        /// <summary>
        /// Starts as an empty list, so projects can be added right after construction.
        /// </summary>
        public List<ServiceProject> ServiceProjectDetail { get; set; } = new List<ServiceProject>();
    }
}
