using System;
using System.Data.SqlClient;
using Ufida.T.EAP.CommonException;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.CommonInterface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 任务设置（plainest form）：任务的锁定时间，即中心库（uftcenter，006 的 MutexBE 读它）Eap_TaskSetting 的 Locktime（分钟）。
    /// </summary>
    public class TaskService : ITaskService
    {
        private const string CenterDataSource = "uftcenter";

        /// <summary>The centre's lock time; none set: 120, as MutexBE takes it.</summary>
        public string GetLockTimeSetting()
        {
            object lockTime = DBSessionFactory.getDBSession(CenterDataSource).findValue("select Locktime from Eap_TaskSetting");
            return lockTime == null || lockTime is DBNull ? "120" : Convert.ToString(lockTime);
        }

        /// <summary>Keeps the setting's lock time (the one row of Eap_TaskSetting).</summary>
        public void UpdateLockTimeSetting(TaskSettingInf setting, string id)
        {
            DBSession session = DBSessionFactory.getDBSession(CenterDataSource);
            if (session.executeNonQuery("update Eap_TaskSetting set Locktime=@time", new SqlParameter("@time", setting.Locktime)) == 0)
            {
                session.executeNonQuery("insert into Eap_TaskSetting(Locktime) values(@time)", new SqlParameter("@time", setting.Locktime));
            }
        }
    }
}
