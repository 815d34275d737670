/*
 * Accounting-period lookups by date or year, plus finding the first open and the latest closed
 * period.
 */
using System;
using Ufida.T.EAP.Data;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    /// <summary>会计期间服务 (no class of the repo implements it).</summary>
    public interface IPeriodService
    {
        int GetYear(DateTime date);
        int GetPeriod(DateTime date);
        PeriodDTO GetPeriodInfo(DateTime date);

        /// <summary>
        /// PeriodService returns 0 when the date is in a period, 1 when it is in one but after the
        /// login date, and -1 when no period holds it; period is replaced only when one is found.
        /// </summary>
        int GetPeriodInfo(DateTime date, ref PeriodDTO period);


        PeriodDTO GetFirstPeriodInfo(int year);

        DateTime GetYearMaxDate(int year);

        PeriodDTO GetFirstNoTerminalProcessedPeriod();

        PeriodDTO GetLatestTerminalProcessedPeriod();

        /// <summary>The account's years (column currentyear).</summary>
        UFTable GetYears();
        /// <summary>
        /// In PeriodService, period is null when the year has no period with that number.
        /// </summary>
        void GetPeriodInfo(int year, int month, out PeriodDTO period);
        System.Collections.Generic.IList<PeriodDTO> GetPeriodInfoList(int year);
        /// <summary>该年的启用期间</summary>
        int GetEnablePeriod(int year);
    }
}
