/*
 * Scheduled job that downloads member stored-value vouchers. run gives
 * ScheduleServiceHepler.ExecuteList the single class identifier "UMember" and RunService as its
 * per-account callback. Any exception escaping that call is logged by its message only.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.Interface;
using Ufida.T.EAP.Scheduling;
using Ufida.T.EAP.Logging;
using Ufida.T.DR.Base;

namespace Ufida.T.ME.Service
{
    public class DownLoadMemberStorageFromUMemberServices : SchedulingUnit
    {
        private static readonly ILog log = LogManager.GetLogger("批量拉取会员储值单调度Service");

        public override void run()
        {
            try
            {
                List<string> ListIndentifier = new List<string>();
                ListIndentifier.Add("UMember");
                ScheduleServiceHepler.ExecuteList("批量拉取会员储值单调度", ListIndentifier, RunService, true, false);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// The account number argument is not forwarded, because the IMemberStorage call takes no
        /// parameters.
        /// </summary>
        public void RunService(string cAcc_num)
        {
            ServiceFactory.getService<IMemberStorage>().DownLoadMemberStorageFromUMember();
        }
    }
}
