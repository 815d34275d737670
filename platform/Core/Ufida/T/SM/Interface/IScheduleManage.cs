using System.Data;

namespace Ufida.T.SM.Interface
{
    /// <summary>The task service's schedules: list (id, name, type, timeStr, nextTime), run log (name, beginTime, endTime, result), run one now.</summary>
    public interface IScheduleManage
    {
        DataTable GetSchedules(bool isAll);
        DataTable GetScheduleLog(string scheduleName);
        void ExecSchedule(string scheduleName);
    }
}
