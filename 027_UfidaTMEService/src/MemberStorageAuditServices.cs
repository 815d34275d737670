/*
 * Scheduled job that posts member stored-value vouchers. run hands
 * ScheduleServiceHepler.ExecuteList the three class identifiers Retail, NewRetail and Member, with
 * RunService as the per-account callback, and logs any exception that escapes. MemberStorageAudit
 * is a separate path. It loops over the scheduled accounts itself and gives ServiceFactory.Async
 * one lambda per account. Each lambda has its own ContextManager, commit or rollback, and slot
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.Interface;
using Ufida.T.EAP.Scheduling;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Logging;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.Service
{
    public class MemberStorageAuditServices : SchedulingUnit
    {
        private static readonly ILog log = LogManager.GetLogger("会员储值单记账服务调度Service");

        public override void run()
        {
            try
            {
                log.Warn("会员储值单记账服务-run1.1");
                List<string> ListIndentifier = new List<string>();
                ListIndentifier.Add("Retail");
                ListIndentifier.Add("NewRetail");
                ListIndentifier.Add("Member");
                //会员记账限时零售(NewRetail)、会员记账零售(Retail)、会员记账(Member)
                ScheduleServiceHepler.ExecuteList("会员储值单记账服务", ListIndentifier, RunService, true, true);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        public void MemberStorageAudit()
        {
            // 分类标识：Member
            // 用于对会员储值单进行窗口记账;（Member）
            // 零售与会员储值记账任务 加入 会员储值记账服务调度的需求，目前定义两个分类标识：
            // （Retail）零售记账
            // （NewRetail）限时零售记账
            List<string> classIdentList = new List<string>() { "Retail", "NewRetail", "Member" };
            var dt = CommonFunctionHelper.GetDRScheduleAccount(classIdentList).DataTable;
            foreach (DataRow row in dt.Rows)
            {
                // Each lambda captures row. In C# 5 and later the foreach variable is fresh on
                // every iteration, so each lambda sees its own account row.
                ServiceFactory.Async(() =>
                {
                    string cAcc_Num = row["cAcc_Num"].ToString();
                    using (ContextManager context = new ContextManager(int.Parse(cAcc_Num), false, true))
                    {
                        try
                        {
                            log.Warn("帐套编码：" + cAcc_Num + ",会员储值单记账服务开始");
                            ServiceFactory.getService<IMemberStorage>().MemberStorageAudit(cAcc_Num);
                            ServiceMethodResvol.UserCtrlCommitTrans();
                        }
                        catch (Exception ex)
                        {
                            // Rollback goes through ServiceMethodResvol rather than the context
                            // object, and the error is logged with the account number instead of
                            // being rethrown.
                            ServiceMethodResvol.UserCtrlRollBackTrans();
                            log.Error("帐套编码 " + cAcc_Num + " ,会员储值单记账服务发生错误：" + ex.Message);
                        }
                        finally
                        {
                            context.FreeNamedDataSlot();
                            // This also clears the #DoCodeConcurrent# slot from the logical call
                            // context, so no value under that name outlives this account's run.
                            CallContext.FreeNamedDataSlot("#DoCodeConcurrent#");
                            log.Warn("帐套编码：" + cAcc_Num + ",会员储值单记账服务结束");
                        }
                    }
                });
            }
        }

        public void RunService(string cAcc_num)
        {
            ServiceFactory.getService<IMemberStorage>().MemberStorageAudit(cAcc_num);
        }
    }
}
