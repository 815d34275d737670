/*
 * Runs one expense apportionment plan: a stored procedure does the allocation for a computed
 * execute date, a sale expense allocation service then creates the allocation documents, and the
 * resulting IDs are written back to the plan's group details and recorded in a run-result table
 * and a voucher link table. A manual run holds the "CPM99" mutex function around the work. It
 * releases the function during the service call and again at the end. All steps share one
 * DBSession, committed or rolled back through ServiceMethodResvol. A general failure is recorded
 * as a failed run row through a second session.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct;

using Ufida.T.BAP.Base;

using Ufida.T.IR.Interface;
using Ufida.T.IR.DTO;
using Ufida.T.SA.Interface;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// 费用分摊方案执行
    /// </summary>
    public class ExpenseApportionPlanRunningBP
    {
        /// <summary>
        /// 描述：方案执行
        /// 日期：2016/2/29
        /// </summary>
        public void PlanRunning(CPMExpenseApportionePlanDTO planDTO, string manualTime, DateTime beginTime)
        {
            // Fetched before the try so that both the success path and the general catch can
            // release the function.
            Ufida.T.EAP.Mutex.Interface.IMutex mutex = ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();

            // A run is manual only when manualTime has non-blank text. Whitespace counts as
            // automatic, and manualTime must not be null because Trim is called before the try.
            bool isMannual = false;
            if (manualTime.Trim().Length > 0)
            {
                isMannual = true;
            }
            DBSession dBSession = DBSessionFactory.getDBSession();
            try
            {
                if (isMannual)
                {
                    // Registered inside the try, so a MutexException raised here reaches the catch
                    // that reports historical data being updated.
                    mutex.RegisterFunction(String.Empty, "CPM99");
                }
                
                bool isMonth=false;
                // A 7-character "yyyy-MM" becomes "yyyy-MM-01 00:00:00" and selects month mode. A
                // 10-character date gets midnight appended. Any other input, including blank, uses
                // the current time.
                if (manualTime.Trim().Length == 7)
                {
                    manualTime = manualTime.Trim() + "-01 00:00:00";
                    isMonth = true;
                }
                else if (manualTime.Trim().Length == 10)
                {
                    manualTime = manualTime.Trim() + " 00:00:00";
                }
                else
                {
                    manualTime = TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.Standard);
                }
                DateTime dtTime = TPDateTime.ToDateTime(manualTime, TPDateTime.ToDateTimeStyle.Standard);
                if (isMonth)
                {
                    // Moves to day 1, forward one month, then back one day to reach the month's
                    // last day. For a 30-day month, day 1 plus one month minus one day gives day
                    // 30.
                    DateTime lastTime = dtTime.AddDays(1 - dtTime.Day);
                    lastTime = lastTime.AddMonths(1);
                    dtTime = lastTime.AddDays(-1);
                }

                //执行存储过程
                SqlCommand cmd = dBSession.Command as SqlCommand;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "CPM_SP_GenExpAllVouByPlan";
                cmd.Parameters.AddWithValue("@executeDate", TPDateTime.ToString(dtTime, TPDateTime.ToStringStyle.Standard));
                cmd.Parameters.AddWithValue("@planID", planDTO.ID.ToString());
                cmd.Parameters.AddWithValue("@userID", new BusinessContext().UserInfo.UserID);
                // The procedure reports problems through this 300-character output text rather
                // than by raising an error.
                cmd.Parameters.Add("@executeResult", SqlDbType.NVarChar, 300).Direction = ParameterDirection.Output;

                dBSession.openConn();
                cmd.ExecuteNonQuery();

                // A non-empty result is thrown, so the work is rolled back and a failed run row is
                // written. A DBNull value converts to an empty string and counts as success.
                string executeResult = cmd.Parameters["@executeResult"].Value.ToString();
                if (executeResult != null && executeResult.Trim().Length > 0)
                {
                    throw new Exception(executeResult);
                }

                string sqlFlow = string.Empty;

                if (isMannual)
                {
                    // The function is released for the duration of AutoCreateByPlan and registered
                    // again once it returns.
                    mutex.LogoutFunction(String.Empty, "CPM99");
                }
                ISaleExpenseAllocationService saleExpenseAllocationSrv = ServiceFactory.getService<ISaleExpenseAllocationService>();
                saleExpenseAllocationSrv.AutoCreateByPlan();
                if (isMannual)
                {
                    mutex.RegisterFunction(String.Empty, "CPM99");
                }

                //单据源头回写
                sqlFlow = @"update A set A.idSaleExpenseAllocationDTO = B.RealID from CPM_ExpenseApportioneGroupDetail A inner join TEMP_0_" + new BusinessContext().UserInfo.UserID + "_SA_SaleExpenseAllocation B on A.idSaleExpenseAllocationDTO = B.ID";
                // Reads the per-user temp table TEMP_0_<UserID>_SA_SaleExpenseAllocation and
                // replaces each temporary ID in the group details with its RealID.
                dBSession.execute(sqlFlow);

                string idSaleExpenseAllocationDTOs=string.Empty;

                // Concatenates the distinct real IDs into one string with a trailing comma, such
                // as "12,15,".
                sqlFlow = @"declare @ids nvarchar(max)
                        set @ids = '';
                        select @ids = @ids + cast(idSaleExpenseAllocationDTO as nvarchar(20)) + ',' from 
                            (select distinct idSaleExpenseAllocationDTO from CPM_ExpenseApportioneGroupDetail A inner join TEMP_0_" + new BusinessContext().UserInfo.UserID + @"_SA_SaleExpenseAllocation B on A.idSaleExpenseAllocationDTO = B.RealID) Temp
                        select @ids ";
                idSaleExpenseAllocationDTOs = dBSession.executeScalar(sqlFlow,false).ToString();

                // An empty string means no allocations were linked. In that case neither a
                // run-result row nor link rows are written.
                if (idSaleExpenseAllocationDTOs.Length > 0)
                {
                    // Drops the trailing comma, so "12,15," becomes "12,15", which the insert
                    // below uses inside IN (...).
                    idSaleExpenseAllocationDTOs = idSaleExpenseAllocationDTOs.Substring(0, idSaleExpenseAllocationDTOs.Length - 1);
                    // Writes the success row ("成功") with an empty failure reason. Quotes in the
                    // user name are doubled for the SQL literal, and IsManual is 1 or 0.
                    sqlFlow = String.Format(@"insert into CPM_ExpenseApportionePlanRunResult([idPlan],[RunningTime],[BeginTime],[RunningResult],[FailureReason],[Runner],[idRunner],[idSaleExpenseAllocationDTOs],[createdtime],[IsManual]) 
                        values ({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})", planDTO.ID.ToString(),
                                                                                        TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.Standard),
                                                                                        TPDateTime.ToString(beginTime, TPDateTime.ToStringStyle.Standard),
                                                                                        "成功", "",
                                                                                        (new BusinessContext().UserInfo.UserName ?? string.Empty).Replace("'", "''"), new BusinessContext().UserInfo.UserID,
                                                                                        idSaleExpenseAllocationDTOs,
                                                                                        TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.Standard), isMannual ? 1 : 0);
                    dBSession.execute(sqlFlow);

                    // Links every expense voucher detail of these allocations to the plan. The
                    // source voucher date is stored as "yyyy-MM", the first 7 characters of style
                    // 120.
                    sqlFlow = String.Format(@"insert into CS_ExpenseVoucher_b_ExpenseApportionment([idSaleExpenseAllocationDTO],[idExpenseApportionePlanDTO],[idExpenseVoucherDetailDTO],[SaleDeliveryVoucherDate],[createdtime]) 
                        select distinct ExpenseDetail.idSaleExpenseAllocationDTO,{1},ExpenseDetail.idexpensevoucherdetail,CONVERT(varchar(7),SaleDetail.SourceVoucherDate,120),GETDATE()
                        from SA_SaleExpenseAllocationExpenseDetail ExpenseDetail
                        left join SA_SaleExpenseAllocationDetail SaleDetail on ExpenseDetail.idSaleExpenseAllocationDTO=SaleDetail.idSaleExpenseAllocationDTO
                        where ExpenseDetail.idSaleExpenseAllocationDTO in ({0})", idSaleExpenseAllocationDTOs, planDTO.ID.ToString());

                    dBSession.execute(sqlFlow);
                }

                if (isMannual)
                {
                    mutex.LogoutFunction(String.Empty, "CPM99");
                }
                // Commits only after every step has succeeded and the mutex has been released.
                ServiceMethodResvol.UserCtrlCommitTrans();
            }
            catch (MutexException)
            {
                // A mutex conflict rolls back and rethrows a fixed message, and no run-result row
                // is written for it.
                ServiceMethodResvol.UserCtrlRollBackTrans();
                throw new Exception("历史数据更新中，暂不能使用此功能！");
            }
            catch (Exception exp)
            {
                ServiceMethodResvol.UserCtrlRollBackTrans();
                // A separate session writes the failure row after the rollback, so the row is not
                // discarded with the failed work.
                DBSession tempDbSession = DBSessionFactory.getDBSession();
                // Records "失败" with the exception message, quotes doubled. The
                // idSaleExpenseAllocationDTOs column gets the literal text 'null'.
                string sqlFlow = String.Format(@"insert into CPM_ExpenseApportionePlanRunResult([idPlan],[RunningTime],[BeginTime],[RunningResult],[FailureReason],[Runner],[idRunner],[idSaleExpenseAllocationDTOs],[createdtime],[IsManual]) 
                        values ({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})", planDTO.ID.ToString(),
                                                                                        TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.Standard),
                                                                                        TPDateTime.ToString(beginTime, TPDateTime.ToStringStyle.Standard),
                                                                                        "失败", exp.Message.Replace("'", "''"),
                                                                                        (new BusinessContext().UserInfo.UserName ?? string.Empty).Replace("'", "''"), new BusinessContext().UserInfo.UserID, 
                                                                                        "null",
                                                                                        TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.Standard), isMannual ? 1 : 0);

                // The exception is not rethrown after this row is written, so callers see a normal
                // return for a failed run.
                tempDbSession.execute(sqlFlow);

                if (isMannual)
                {
                    mutex.LogoutFunction(String.Empty, "CPM99");
                }
            }
            finally
            {
                // Closes the main session on every path, including after either catch.
                dBSession.close();
            }
        }

    }
}
