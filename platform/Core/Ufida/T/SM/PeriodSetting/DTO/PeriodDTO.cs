/*
 * Accounting period DTO whose ICurrentYear, IID, BeginDate and EndDate are aliases for
 * CurrentYear, CurrentPeriod, DBegin and DEnd, so setting either name changes both.
 */
using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    /// <summary>An accounting period (SM_Period).</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("SM_Period")]
    public partial class PeriodDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsBizTerminalClosing { get; set; }
        public int CurrentYear { get; set; }
        public int CurrentPeriod { get; set; }
        public int ICurrentYear { get { return CurrentYear; } set { CurrentYear = value; } }
        /// <summary>
        /// Aliases the period number, not the DTO's ID.
        /// </summary>
        public int IID { get { return CurrentPeriod; } set { CurrentPeriod = value; } }
        public DateTime DBegin { get; set; }
        public DateTime DEnd { get; set; }
        public DateTime EndDate { get { return DEnd; } set { DEnd = value; } }
        public DateTime BeginDate { get { return DBegin; } set { DBegin = value; } }
    }
}
