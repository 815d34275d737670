/*
 * Scheduled job for automatic member upgrade. run logs start and end warnings around one
 * ScheduleServiceHepler.ExecuteList call, which uses class identifier "Member" and RunService as
 * the per-account callback. MemberAtuoUpgrade loops over accounts itself: it reads the scheduled
 * accounts for "Member", then opens a ContextManager for each and commits or rolls back around the
 * upgrade call.
 */
using System;
using System.Collections.Generic;
using Ufida.T.ME.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Scheduling;
using Ufida.T.EAP.Logging;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Aop.Util;


namespace Ufida.T.ME.Service
{
    public class MemberAtuoUpgradeService : SchedulingUnit
    {
        private static readonly ILog log = LogManager.GetLogger("会员自动升级服务");

        public override void run()
        {
            log.Warn("会员自动升级服务开始");
            try
            {
                List<string> ListIndentifier = new List<string>();
                ListIndentifier.Add("Member");
                ScheduleServiceHepler.ExecuteList("会员自动升级服务", ListIndentifier, RunService, true, false);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            // This line sits after the catch, so the end marker is logged whether or not
            // ExecuteList threw.
            log.Warn("会员自动升级服务结束");
        }

        /// <summary>
        /// 会员自动升级服务
        /// </summary>
        private void MemberAtuoUpgrade()
        {
            // 分类标识：Member
            List<string> classIdentList = new List<string>() { "Member" };
            var dt = CommonFunctionHelper.GetDRScheduleAccount(classIdentList).DataTable;
            foreach (System.Data.DataRow row in dt.Rows)
            {
                string cAcc_Num = row["cAcc_Num"].ToString();
                // int.Parse runs outside the try, so a non-numeric cAcc_Num throws here and ends
                // the loop for the remaining accounts.
                using (ContextManager context = new ContextManager(int.Parse(cAcc_Num), false, true))
                {
                    try
                    {
                        ServiceFactory.getService<IMemberUpgrade>().MemberAtuoUpgrade(cAcc_Num);
                        context.commitTrans();
                    }
                    catch (Exception ex)
                    {
                        // Rollback is per account, so one failing account neither undoes nor stops
                        // the others.
                        context.rollBackTrans();
                        log.Error("会员自动升级调度服务错误" + ex.Message);
                    }
                    finally
                    {
                        context.FreeNamedDataSlot();
                    }
                }
            }
        }

        public void RunService(string cAcc_num)
        {
            ServiceFactory.getService<IMemberUpgrade>().MemberAtuoUpgrade(cAcc_num);
        }
    }
}
