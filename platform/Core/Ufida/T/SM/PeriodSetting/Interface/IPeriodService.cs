using System;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    /// <summary>会计期间服务。</summary>
    public interface IPeriodService
    {
        int GetYear(DateTime date);
        int GetPeriod(DateTime date);
    }
}
