/*
 * Runs scheduled expense apportionment plans. RunPlan stops at once when the account's SM
 * "Copartner" property is "0". Otherwise it reads enabled plans in the queried voucher state,
 * keeps those whose daily, monthly or month-end schedule is due and whose state is Waiting, and
 * then runs each one through ExpenseApportionPlanRunningBP. ExpenseApportionePlanState acts as a
 * per-plan marker shared across calls: Running is set before a plan executes and the entry is
 * deleted afterwards, so an overlapping call that finds a busy plan only logs a warning.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Logging;
using Ufida.T.IR.BE;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;

using System;
using System.Collections;
using System.Data;
using System.Transactions;
using System.Collections.Generic;
using Ufida.T.FI.Base.FcState;
using Ufida.T.IR.BizService.BatchWS;

namespace Ufida.T.IR.BP
{
    public class ExpenseApportionePlanBP : BusinessEntityBpBase<ExpenseApportionePlanBE, CPMExpenseApportionePlanDTO>, IExpenseApportionePlanService
    {
        /// <summary>
        /// Prefix for every logger name and log message written by this class.
        /// </summary>
        private string logKeyword = "费用分摊方案";

        /// <summary>
        /// 查询定时记账方案并且开始运行
        /// </summary>
        public void RunPlan(DateTime RunTime)
        {
            // Every message below, including the start and end of a run, is written at Warn level.
            ILog log = LogManager.GetLogger(logKeyword + "调度服务");
            //检查账套是否合法
            string AccountCode = new BusinessContext().UserInfo.AccountNum; //账套编号
            if (MetaDataProcessor.GetProperty("SM", "Copartner") == "0")
            {
                log.Warn(logKeyword + ":账套" + AccountCode + "未启用合伙人管理");
                return;
            }
            IExpenseApportionePlanService expenseApportionePlanService = ServiceFactory.getService<IExpenseApportionePlanService>();
            IList planListIList = new List<CPMExpenseApportionePlanDTO>();
            // Due plans are collected in full before any of them runs.
            foreach (CPMExpenseApportionePlanDTO planDTO in expenseApportionePlanService.FindList("*", " disabled = 0 and voucherstate=189"))
            {
                // The id values compared here and below are the ones the inline comments name; a
                // plan marked not to run is skipped whatever its schedule.
                if (planDTO.IsAutoRun.Id == "141") //不执行
                {
                    continue;
                }
                if (planDTO.CycleTypeId.Id == "56738") //如果是日
                {
                    // Reads the newest non-manual run result of this plan; manual runs are
                    // filtered out, so they do not count as the day's scheduled run.
                    DataTable dt = DBSessionFactory.getDBSession().findDataTable("select top 1 * from CPM_ExpenseApportionePlanRunResult where idPlan=" + planDTO.ID?.ToString() + " and IsManual=0 order by begintime desc ");
                    // MinValue stands for "never run", and its date never equals RunTime's date,
                    // so a new plan is due on its first day.
                    DateTime lastRunTime = DateTime.MinValue;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        lastRunTime = DateTime.Parse(dt.Rows[0]["begintime"].ToString());
                    }
                    // Compares dates only (short format), so a plan that already ran automatically
                    // today, at any hour, is skipped until the next day.
                    if (TPDateTime.ToString(lastRunTime, TPDateTime.ToStringStyle.Short) == TPDateTime.ToString(RunTime, TPDateTime.ToStringStyle.Short)
)
                    {
                        continue;
                    }

                    // Only the hour part of CycleTime is used, and the test is "at or after": with
                    // CycleTime "08:30", calls at 8, 9 or 23 o'clock all qualify, so a missed hour
                    // is caught up later that day. When the hour has not come yet, the plan falls
                    // past the monthly checks, which test other cycle ids, and is skipped.
                    if (int.Parse(planDTO.CycleTime.ToString().Split(':')[0]) <= int.Parse(RunTime.Hour.ToString()))
                    {
                        if (ExpenseApportionePlanState.Get(planDTO.ID) == ExpenseApportionePlanState.timingPlanStateEnum.Waiting)
                        {
                            planListIList.Add(planDTO);
                        }
                        else
                        {
                            log.Warn(logKeyword + ":账套" + AccountCode + "当前方案正在运行");
                        }
                        continue;
                    }
                }
                // The monthly and month-end checks use the current clock rather than RunTime.
                if (planDTO.CycleTypeId.Id == "56739")//如果是月
                {
                    // CycleDay is compared as text with today's day number, so "15" matches only
                    // on the 15th, and a day such as 31 never matches in shorter months.
                    if (planDTO.CycleDay.ToString() != DateTime.Now.Day.ToString())
                    {
                        continue;
                    }
                    // Unlike the daily case, the hour must match exactly: CycleTime "14:00"
                    // qualifies only during the 14 o'clock hour, and there is no later catch-up.
                    var cycleHour = planDTO.CycleTime.ToString().Split(':')[0];
                    var currentHour = DateTime.Now.Hour;
                    // Compares numbers, so an hour written with a leading zero, such as "09",
                    // equals 9.
                    if (int.Parse(cycleHour) != currentHour)
                    {
                        continue;
                    }
                    if (ExpenseApportionePlanState.Get(planDTO.ID) == ExpenseApportionePlanState.timingPlanStateEnum.Waiting)
                    {
                        planListIList.Add(planDTO);
                    }
                    else
                    {
                        log.Warn(logKeyword + ":账套" + AccountCode + "当前方案正在运行");
                    }
                    continue;
                }
                if (planDTO.CycleTypeId.Id == "56850")//如果是月末
                {
                    // Computes the last day of the current month. On 15 June, AddDays(1-15) gives
                    // 1 June, AddMonths(1) gives 1 July at midnight, and AddSeconds(-1) gives 30
                    // June 23:59:59; its Day, 30, differs from 15, so the plan is skipped until
                    // the 30th.
                    if (DateTime.Now.AddDays(1 - DateTime.Now.Day).Date.AddMonths(1).AddSeconds(-1).Day.ToString() != System.DateTime.Now.Day.ToString())
                    {
                        continue;
                    }
                    var cycleHour = planDTO.CycleTime.ToString().Split(':')[0];
                    var currentHour = DateTime.Now.Hour;
                    if (int.Parse(cycleHour) != currentHour)
                    {
                        continue;
                    }
                    if (ExpenseApportionePlanState.Get(planDTO.ID) == ExpenseApportionePlanState.timingPlanStateEnum.Waiting)
                    {
                        planListIList.Add(planDTO);
                    }
                    else
                    {
                        log.Warn(logKeyword + ":账套" + AccountCode + "当前方案正在运行");
                    }
                    continue;
                }
            }

            // Plans run one after another, in the order the query returned them.
            foreach (CPMExpenseApportionePlanDTO planDTO in planListIList)
            {
                // Marking the plan Running before the work lets a concurrent RunPlan call see it
                // as busy and leave it alone.
                ExpenseApportionePlanState.Set(planDTO.ID, ExpenseApportionePlanState.timingPlanStateEnum.Running);
                try
                {
                    log.Warn(logKeyword + "：开始执行方案：" + planDTO.Name);
                    //实例化执行程序
                    ExpenseApportionPlanRunningBP plan = new ExpenseApportionPlanRunningBP();
                    //执行方案
                    plan.PlanRunning(planDTO, string.Empty, RunTime);
                    log.Warn(logKeyword + "：结束执行方案：" + planDTO.Name);
                    // Removing the entry ends the Running mark before the next plan starts.
                    ExpenseApportionePlanState.Delete(planDTO.ID);
                }
                catch (Exception)
                {
                    // A failing plan has its mark removed too, and the exception is not rethrown,
                    // so the remaining plans in the list still run.
                    ExpenseApportionePlanState.Delete(planDTO.ID);
                }
            }
        }

    }
}
