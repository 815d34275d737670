using System;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.CommonInterface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 任务设置（标准部署以外）：中心库（uftcenter）Eap_TaskSetting 的锁定时间（分钟），即 006 的 MutexBE 清除异常时所读的。
    /// </summary>
    public class TaskService : ITaskService
    {
        /// <summary>The centre's lock time; none set: 120, as MutexBE takes it.</summary>
        public string GetLockTimeSetting()
        {
            object lockTime = DBSessionFactory.getDBSession("uftcenter").findValue("select Locktime from Eap_TaskSetting");
            return lockTime == null || lockTime is DBNull ? "120" : Convert.ToString(lockTime);
        }

        public dynamic UpdateLockTimeSetting(params object[] args) { return null; }
    }
}
