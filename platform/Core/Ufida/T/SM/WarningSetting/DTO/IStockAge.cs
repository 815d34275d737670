// Stand-in (037): platform types of Ufida.T.SM.WarningSetting.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.WarningSetting.DTO
{
    /// <summary>
    /// A single query that says whether stock-age data exists for a given where text.
    /// </summary>
    public interface IStockAge
    {
        bool StockAgeHasData(string where);
    }

    /// <summary>
    /// Every property is dynamic, so reads and writes are bound at run time and accept a value of
    /// any type. Property names must match what callers use, exactly as spelled.
    /// </summary>
    public class WarningSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// The time and days settings each come as name, value, caption and default properties.
        /// </summary>
        public dynamic WarningTime { get; set; }
        public dynamic WarningTimeCaption { get; set; }
        public dynamic WarningTimeDefault { get; set; }
        public dynamic WarningMode { get; set; }
        public dynamic WarningName { get; set; }
        public dynamic IsChecked { get; set; }
        public dynamic WaringCaption { get; set; }
        public dynamic WarningDaysName { get; set; }
        public dynamic WarningDays { get; set; }
        public dynamic WarningDaysCaption { get; set; }
        public dynamic WarningDaysDefault { get; set; }
        public dynamic WarningTimeName { get; set; }
    }
}
