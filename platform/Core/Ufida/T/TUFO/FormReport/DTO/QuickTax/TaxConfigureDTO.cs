/*
 * Carries tax-period settings: the current date, whether quarterly and annual filing apply, the
 * chosen quarter key, and per-quarter and yearly date ranges for reports and tax.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.DTO.QuickTax
{
    /// <summary>报税期间的设置。</summary>
    public class TaxConfigureDTO
    {
        public DateTime CurrentDate { get; set; }
        public bool CanQuartly { get; set; }
        public bool CanAnnual { get; set; }
        public int QuartlyKey { get; set; }
        public string TufoQuartlyYear { get; set; }
        public string TufoQuartlyMonth { get; set; }
        public string TufoAnnualYear { get; set; }
        /// <summary>
        /// None of the dictionaries is created here, so each one is null until a caller assigns it.
        /// </summary>
        public Dictionary<int, string> QuarterString { get; set; }
        public Dictionary<int, string> IndustryTypeAsFlag { get; set; }
        public Dictionary<int, DateTime> QuartlyBeginDate { get; set; }
        public Dictionary<int, DateTime> QuartlyEndDate { get; set; }
        public Dictionary<int, DateTime> QuartlyReportBeginDate { get; set; }
        public Dictionary<int, DateTime> QuartlyReportEndDate { get; set; }
        /// <summary>
        /// Plain DateTime values, so unset yearly dates hold DateTime.MinValue rather than null.
        /// </summary>
        public DateTime YearReportBeginDate { get; set; }
        public DateTime YearReportEndDate { get; set; }
        public DateTime YearTaxBeginDate { get; set; }
        public DateTime YearTaxEndDate { get; set; }
    }
}
