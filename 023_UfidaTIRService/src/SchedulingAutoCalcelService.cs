/*
 * Scheduled job that runs expense apportionment plans for every account set. run calls autoCancel
 * and logs any exception that escapes it. autoCancel builds the account list according to the
 * deployment type, then opens a ContextManager for each account number and runs
 * ExpenseApportionePlanBP.RunPlan followed by a commit. All accounts receive the same run time,
 * and a failure in one account is logged before the loop moves on.
 */
using System;
using System.Collections.Specialized;
using Ufida.T.EAP.Scheduling;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.IR.Interface;
using Ufida.T.IR.BP;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.IR.Service
{ 
    public class SchedulingAutoCalcelService : SchedulingUnit, ISchedulingAutoService
    {
        private NameValueCollection flags = new NameValueCollection();
        /// <summary>
        /// Holds the most recent message; it is reassigned before each WriteLogs call.
        /// </summary>
        private string logs = string.Empty;
        /// <summary>
        /// Prefix added to every log message this job writes.
        /// </summary>
        private string keyWord = "费用分摊方案";

        private static readonly EAP.Logging.ILog log = LogManager.GetLogger("费用分摊方案调度服务");

        public override void run()
        {
            log.Warn("进入" + keyWord + "调度服务开始");
            try
            {
                autoCancel();
            }
            catch (Exception ex)
            {
                log.Error(keyWord + ":" + ex.StackTrace);
                log.Error(keyWord + ":" + ex.Message);
            }
            log.Warn("进入" + keyWord + "调度服务结束");
        }

        /// <summary>
        /// 自动摊销
        /// </summary>
        public void autoCancel()
        {
            //取所有账套 ,得到运行时间
            string version = string.Empty;
            version = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().ProductVersion;

            var cEnv = ServerConstants.GetDeploymentType();

            UFTable accountTable = new UFTable();
            if (cEnv == TPDeployment.DeploymentType.Standard)
            {
                // Standard deployments take the account list from the base-class helper with the
                // name Copartner instead of querying Eap_account.
                accountTable.DataTable = GetCurentServerDataBase("Copartner");
            }
            else
            {
                // Other deployments query Eap_account, and the session is closed in finally even
                // if the query throws.
                DBSession dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
                try
                {
                    // Matches accounts in state 1 or 2 whose versionNo starts with the first six
                    // characters of the product version. A shorter version string makes Substring
                    // throw, which run catches and logs.
                    accountTable = dbSession.findTable("SELECT cAcc_num,cAcc_Name FROM Eap_account where cState in (1,2) and versionNo like '" + version.Substring(0, 6) + "%' order by cAcc_num");
                }
                finally
                {
                    dbSession.close();
                }
            }
            if (accountTable.DataTable != null)
            {
                string coms = string.Empty;
                foreach (System.Data.DataRow row in accountTable.DataTable.Rows)
                {
                    coms = coms + row["cAcc_num"]?.ToString() + ",";
                }
                WriteLogs(keyWord + "：一共" + accountTable.DataTable.Rows.Count + "个账套，" + coms);
            }
            else
            {
                // A null table ends the job after logging, so no account is processed.
                WriteLogs(keyWord + "：accountTable.DataTable is null");
                return;
            }
            // Taken once, so every account runs its plans against the same time.
            DateTime time = DateTime.Now;
            string com = string.Empty;

            foreach (System.Data.DataRow rowItem in accountTable.DataTable.Rows)
            {
                try
                {
                    com = rowItem["cAcc_num"].ToString();
                    // The account number must parse as Int32. A non-numeric value throws, is
                    // caught below and logged, and the loop continues with the next account.
                    using (new ContextManager(Int32.Parse(com), false, true))
                    {
                        logs = "账套" + com + " 开始" + keyWord ;
                        WriteLogs(logs);

                        DoAutoCancelService(com, time);

                        logs = "账套" + com + " 结束" + keyWord ;
                        WriteLogs(logs);
                    }

                }
                catch (Ufida.T.EAP.ErrorInfo.BusinessException ex)
                {
                    logs = keyWord + "：" + ex.Message;
                    WriteLogs(logs);
                }
                catch (Exception ex)
                {
                    logs = keyWord + "：" + ex.Message;
                    WriteLogs(logs);
                }
            }
        }

        private void DoAutoCancelService(string cAcc_num, DateTime runTime)
        {
            try
            {
                ExpenseApportionePlanBP dirverBP = new ExpenseApportionePlanBP();
                dirverBP.RunPlan(runTime);
                // The commit runs only after RunPlan returns. An exception skips it and is logged
                // here, so it never reaches autoCancel's handlers.
                ServiceMethodResvol.UserCtrlCommitTrans();
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException ex)
            {
                logs = keyWord + "：" + ex.Message;
                WriteLogs(logs);
            }
            catch (Exception ex)
            {
                logs = keyWord + "：" + ex.Message;
                WriteLogs(logs);
            }
        }
        private void WriteLogs(string logmessage)
        {
            log.Warn(logmessage);
        }
    }
}
