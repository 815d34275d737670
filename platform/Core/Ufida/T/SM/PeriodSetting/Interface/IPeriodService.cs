using System;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    /// <summary>会计期间服务。</summary>
    public interface IPeriodService
    {
        int GetYear(DateTime date);
        int GetPeriod(DateTime date);
        PeriodDTO GetPeriodInfo(DateTime date);
        int GetPeriodInfo(DateTime date, ref PeriodDTO period);
        void GetPeriodInfo(int year, int month, out PeriodDTO period);
    }
}
