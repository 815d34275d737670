using System;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    public interface IPeriodService
    {
        int GetPeriodInfo(DateTime date, ref PeriodDTO period);
    }
}
