/*
 * One project line inside a PackageInfo: name, code, id, quantity used, and servicer fee and
 * performance figures.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO.MemberMBDTO
{
    [Serializable]
    public class ProjectInfo : Ufida.T.EAP.Domains.DTO
    {
        public string ProjectName { get; set; }
        public string ProjectCode { get; set; }
        public decimal? UseQuantity { get; set; }
        public string ProjectID { get; set; }
        public object IdServicePerson { get; set; }
        /// <summary>
        /// ProjectServiceFee is a string, unlike the decimal rate and fee beside it, so it must be
        /// parsed before any arithmetic.
        /// </summary>
        public string ProjectServiceFee { get; set; }
        public decimal? ProjectServicerPerfRate { get; set; }
        public decimal? ProjectServicerPerfFee { get; set; }
        public string IDKey { get; set; }
    }
}
