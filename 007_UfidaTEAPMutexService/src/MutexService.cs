/*
 * Fronts the mutex subsystem. Most public members build a fresh FunctionListBE, MutexContentBE,
 * UseFunctionLogBE or MutexBE for each call and pass the arguments straight through, so nothing is
 * kept between calls except two static loggers, and the caller is read from
 * TPContext.Current.User. The main path is the conflict check: RegisterFunction and RegisterMutex
 * call an ISMutex/IsMutex overload, which finds the data source name and asks MutexBE whether the
 * function is taken. Outside the cloud deployment that check runs under a shared granule lock
 * named "Mutex", polled every 50 ms. A conflict becomes a MutexException unless the user has one
 * of two fixed names.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Threading;

using Ufida.T.EAP.Logging;

using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.DTO;

using Ufida.T.EAP.Mutex.BE;

using Ufida.T.SM.SecurityStrategy;

using Ufida.T.EAP.CommonInterface.SystemManagement;

using Ufida.T.EAP.Interface;
using Ufida.T.EAP.RedisTool.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop.Encrypt;
namespace Ufida.T.EAP.Mutex.Service
{
    /// <summary>
    /// Has no instance fields, so one instance behaves like any other. Each result comes from a
    /// business entity built inside the method, and that entity is thrown away when the method
    /// returns.
    /// </summary>
    public class MutexService : IMutex
    {
        /// <summary>
        /// Static logger shared by every instance. The refresh, check, Redis-cleanup and count
        /// paths write their warnings and errors here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("EAP_Mutex.log", "互斥服务");
        /// <summary>
        /// Second static logger, written only by CheckFunctions in this class.
        /// </summary>
        private static ILog logLgoin = LogManager.GetLogger("login.log", "Login.Service");

        #region Implementation of IMutexService

        #region function
        /// <summary>
        /// 添加功能acc_num 已去掉
        /// </summary>
        /// <param name="fDto"></param>
        /// <returns></returns>
        public bool AddFunction(Eap_FunctionListDTO fDto)
        {
            // A new FunctionListBE is created for each call. No validation happens here, so the
            // DTO reaches the entity exactly as the caller built it, and the boolean comes
            // straight back.
            FunctionListBE beF = new FunctionListBE();
            return beF.AddFunction(fDto);
        }

        /// <summary>
        /// 功能修改
        /// </summary>
        /// <param name="fDto"></param>
        /// <returns></returns>
        public bool UpateFunction(Eap_FunctionListDTO fDto)
        {
            // Same pattern as AddFunction. The BE method keeps the same misspelt name, so renaming
            // one side means renaming both.
            FunctionListBE beF = new FunctionListBE();
            return beF.UpateFunction(fDto);
        }

        /// <summary>
        /// 删除功能
        /// </summary>
        /// <param name="flID"></param>
        /// <returns></returns>
        public bool DeleteFunction(string flID)
        {
            // The id string is passed unchanged. Whether an unknown id yields false or an
            // exception is decided entirely by FunctionListBE.
            FunctionListBE fl = new FunctionListBE();
            return fl.DeleteFunction(flID);
        }

        #endregion

        #region mutex
        /// <summary>
        /// 添加互斥内容
        /// </summary>
        /// <param name="mDto"></param>
        /// <param name="isSucceed">是否添加成功</param>
        /// <returns></returns>
        [Obsolete]
        public EAP.ErrorInfo.MutexMsgInfo AddMutex(EAP_MutexContentDTO mDto, out bool isSucceed)
        {
            // isSucceed is assigned by MutexContentBE through the out parameter. The MutexMsgInfo
            // it returns is handed back without inspection.
            MutexContentBE mBE = new MutexContentBE();
            return mBE.AddMutex(mDto, out isSucceed);
        }

        /// <summary>
        /// 修改互斥
        /// </summary>
        /// <param name="mDto"></param>
        /// <returns></returns>
        [Obsolete]
        public bool UpdateMutex(EAP_MutexContentDTO mDto)
        {
            // Returns MutexContentBE's boolean for the update unchanged.
            MutexContentBE mBE = new MutexContentBE();
            return mBE.UpdateMutex(mDto);
        }

        /// <summary>
        /// 删除互斥
        /// </summary>
        /// <param name="mcID"></param>
        /// <returns></returns>
        [Obsolete]
        public bool DeleteMutex(string mcID)
        {
            // Deletes by the mutex content id, whereas DeleteAsFunctionTag below deletes by
            // function tag.
            MutexContentBE mBE = new MutexContentBE();
            return mBE.DeleteMutex(mcID);
        }
        /// <summary>
        /// Removes mutex content by function tag rather than by record id. The tag goes to
        /// MutexContentBE as given.
        /// </summary>
        [Obsolete]
        public bool DeleteAsFunctionTag(string functionTag)
        {
            MutexContentBE mBE = new MutexContentBE();
            return mBE.DeleteAsFunctionTag(functionTag);
        }
        /// <summary>
        /// 系统资源配置
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public UFTable GetMutexContent()
        {
            // Returns the UFTable built by MutexContentBE without filtering or copying it here.
            MutexContentBE mBE = new MutexContentBE();
            return mBE.GetMutexContent();
        }
        #endregion
        #region task
        /// <summary>
        /// 获取任务日志
        /// </summary>
        /// <param name="blnLoadAll">是否加载所有人的任务日志</param>
        /// <param name="strAccountID">正式账套号</param>
        /// <param name="strUserID">用户ID</param>
        /// <param name="state">任务状态</param>
        /// <param name="strSortExpression">排序字段</param>
        /// <returns>任务日志的集合</returns>
        [Obsolete]
        public UFTable GetTasks(bool blnLoadAll, string strAccountID, string strUserID, TaskState state, string strSortExpression, bool IsAdmin)
        {
            // All six arguments are forwarded in the same order, including IsAdmin, which the BE
            // uses together with blnLoadAll.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetTasks(blnLoadAll, strAccountID, strUserID, state, strSortExpression, IsAdmin);
        }
        /// <summary>
        /// 获取任务日志
        /// </summary>
        [Obsolete]
        public UFTable GetPagingTasks(string cacc_num, string strUserID, TaskState state, string action, int pointId, int pageSize)
        {
            UseFunctionLogBE BE = new UseFunctionLogBE();
            // The BE's parameter order differs from this method's: it takes user, state, account,
            // pointId, action, pageSize, whereas this method takes account, user, state, action,
            // pointId, pageSize. Keep this mapping when changing either signature.
            return BE.GetPagingTasks(strUserID, state, cacc_num, pointId, action, pageSize);
        }
        [Obsolete]
        public UFTable GetAccountAllCategory(bool IsAdmin)
        {
            // IsAdmin is the only input. The category list is whatever UseFunctionLogBE returns
            // for it.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetAccountAllCategory(IsAdmin);
        }
        [Obsolete]
        public UFTable GetUserAllCategory(bool IsAdmin)
        {
            // Same shape as GetAccountAllCategory, but grouped per user by the BE.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetUserAllCategory(IsAdmin);
        }
        /// <summary>
        /// 获取指定账套的在线用户
        /// </summary>
        /// <param name="cacc_Num"></param>
        /// <returns></returns>
        public UFTable GetOnlineUser(int cacc_Num)
        {
            // Takes the account number as an int, while most other members here take it as a
            // string.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetOnlineUser(cacc_Num);
        }

        /// <summary>
        /// cloud 环境下获取所有账套的在线用户，eap环境下请继续使用 GetOnlineUser(int cacc_Num)
        /// </summary>
        /// <returns></returns>
        public DataTable GetOnlineUser()
        {
            // The parameterless overload returns a plain DataTable rather than a UFTable.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetOnlineUser();
        }
        [Obsolete]
        /// <param name="functionTag"></param>
        /// <returns></returns>
        public UFTable GetUseFunctionAsFunction(string functionTag)
        {
            // IsMutexByUser also calls this and treats a result of exactly one row as a single
            // current holder of the function.
            UseFunctionLogBE BE = new UseFunctionLogBE();
            return BE.GetUseFunctionAsFunction(functionTag);
        }

        /// <summary>
        /// 清除登录异常信息
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public bool ClearAllException()
        {
            // Returns the BE's result for clearing every stored login exception.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearAllException();
        }

        /// <summary>
        /// 清除登录异常信息
        /// </summary>
        /// <param name="strAccountID"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearAllException(string strAccountID)
        {
            // Same as the parameterless overload, limited to one account id string.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearAllException(strAccountID);
        }

        /// <summary>
        /// 清除登录异常信息
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public bool ClearExceptionExceptMB()
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Delegates to the BE variant that leaves out one category of entries, as chosen
            // inside UseFunctionLogBE.
            return b.ClearExceptionExceptMB();
        }

        /// <summary>
        /// 清除指定功能申请任务
        /// </summary>
        /// <param name="uflID"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearFunctionAsID(string uflID)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Clears one apply task by its id, without an account filter.
            return b.ClearFunctionAsID(uflID);
        }

        /// <summary>
        /// 清除指定功能申请任务,而其它账套的指定功能的申请任务依然保留
        /// </summary>
        /// <param name="uflID"></param>
        /// <param name="cacc_num"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearFunctionExceptSelf(string uflID, int cacc_num)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Takes the same two arguments as the ClearFunctionAsID overload below; only the BE
            // method that receives them differs.
            return b.ClearFunctionExceptSelf(uflID, cacc_num);
        }

        /// <summary>
        /// 清除指定功能申请任务,而其它账套的指定功能的申请任务将会被清除
        /// </summary>
        /// <param name="uflID"></param>
        /// <param name="cacc_num"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearFunctionAsID(string uflID, int cacc_num)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // The account number goes to the BE as an int, matching ClearFunctionExceptSelf.
            return b.ClearFunctionAsID(uflID, cacc_num);
        }

        /// <summary>
        /// 清除用户指定的功能申请登录
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functions"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearApplyAsFunctions(string url, List<string> functions)
        {
            // The three ClearApplyAsFunctions overloads differ only in the extra filter: none, a
            // task id, or an account number.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearApplyAsFunctions(url, functions);
        }

        /// <summary>
        /// 清除当前账套指定的功能申请登录任务
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functions"></param>
        /// <param name="taskID"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearApplyAsFunctions(string url, List<string> functions, string taskID)
        {
            // Adds the task id to the URL and function list, so only that task's entries are
            // targeted.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearApplyAsFunctions(url, functions, taskID);

        }

        /// <summary>
        /// 清除指定账套指定的功能申请任务
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functions"></param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearApplyAsFunctions(string url, string acaaNum, List<string> functions)
        {
            // The account number is passed as a string here, before the function list, which is
            // the reverse of the BE's other overloads.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearApplyAsFunctions(url, acaaNum, functions);
        }

        /// <summary>
        /// 清除功能申请登录信息(仅账套登录的)
        /// </summary>
        [Obsolete]
        public void ClearApplyAsAccount()
        {
            // Returns nothing, so callers cannot tell whether any row was removed.
            UseFunctionLogBE b = new UseFunctionLogBE();
            b.ClearApplyAsAccount();
        }

        /// <summary>
        /// 清除指定功能的申请登录任务
        /// </summary>
        /// <param name="function">功能</param>
        /// <returns></returns>
        [Obsolete]
        public bool ClearApplyAsFunction(string function)
        {
            // Clears by a single function code, for every user and account as far as the BE
            // applies it.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.ClearApplyAsFunction(function);
        }

        /// <summary>
        /// 清除功能申请登录信息(仅账套登录的)
        /// </summary>
        /// <param name="acaaNum">账套号</param>
        [Obsolete]
        public void ClearApplyAsAccount(string acaaNum)
        {
            // Account-scoped form of ClearApplyAsAccount. The string account number is not
            // normalised here.
            UseFunctionLogBE b = new UseFunctionLogBE();
            b.ClearApplyAsAccount(acaaNum);
        }

        /// <summary>
        /// 清理用户退出登录的用户
        /// </summary>
        [Obsolete]
        public void ClearApplyAsRefresh()
        {
            // Writes a warning-level entry on every refresh so the call shows up in the mutex log
            // even when no user is found.
            log.Warn("ClearApplyAsRefresh,刷新任务");
            UseFunctionLogBE b = new UseFunctionLogBE();
            // When the context user is null or not a UserInfo, nothing is cleared and no log entry
            // is written.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                // The user's entries are cleared before AddLog, so the clear cannot remove the new
                // entry built below.
                b.ClearApplyAsUser();
                EAP_UseFunctionLogDTO uDTO = new EAP_UseFunctionLogDTO();
                // A new GUID per call gives every written entry its own UseLogID.
                uDTO.UseLogID = Guid.NewGuid().ToString();
                uDTO.UserID = user.UserID;
                uDTO.UserName = user.UserName;
                uDTO.PersonName = user.PersonName;
                // The same literal that ClearMutexRedisToken compares against, case-insensitively,
                // to pick login rows.
                uDTO.Url = "Login.aspx";
                uDTO.HostAddress = user.WebClientIP;
                uDTO.HostName = user.MachineName;
                uDTO.FunctionName = ResourceHelper.GetResourceValue("Account", "Account1102");//"退出登录"
                uDTO.State = TaskState.Starting;
                uDTO.Description = ResourceHelper.GetResourceValue("Account", "Account1102"); //"退出登录";
                // Round-tripping through Convert.ToInt32 drops leading zeros, so "007" is stored
                // as "7". A null account string becomes "0", and a non-numeric one throws
                // FormatException out of this method.
                uDTO.Acaa_Num = Convert.ToInt32(user.AccountNum).ToString();
                // FunctionTag and TaskID are both the fixed login tag, the same tag that
                // GetLoginCount and GetLoginCountWithOut count.
                uDTO.FunctionTag = "SYS11001";
                uDTO.TaskID = "SYS11001";
                uDTO.Version = user.VersionType;
                b.AddLog(uDTO);
            }
        }
        /// <summary>
        /// 清理用户退出登录的用户
        /// </summary>
        [Obsolete]
        public void ClearApplyAsRefresh(string taskID)
        {
            // Identical to the parameterless overload except that the caller's task id is logged
            // and stored.
            log.Warn("ClearApplyAsRefresh,刷新任务：" + taskID);
            UseFunctionLogBE b = new UseFunctionLogBE();
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                // Cleared before the new entry is added, for the same reason as in the
                // parameterless overload.
                b.ClearApplyAsUser();
                EAP_UseFunctionLogDTO uDTO = new EAP_UseFunctionLogDTO();
                uDTO.UseLogID = Guid.NewGuid().ToString();
                uDTO.UserID = user.UserID;
                uDTO.UserName = user.UserName;
                uDTO.PersonName = user.PersonName;
                uDTO.Url = "Login.aspx";
                uDTO.HostAddress = user.WebClientIP;
                uDTO.HostName = user.MachineName;
                uDTO.FunctionName = ResourceHelper.GetResourceValue("Account", "Account1102");//"退出登录"
                uDTO.State = TaskState.Starting;
                uDTO.Description = ResourceHelper.GetResourceValue("Account", "Account1102"); //"退出登录";
                uDTO.Acaa_Num = Convert.ToInt32(user.AccountNum).ToString();
                uDTO.FunctionTag = "SYS11001";
                // This is the only field that differs from the parameterless overload; here the
                // task id comes from the caller instead of the login tag.
                uDTO.TaskID = taskID;
                uDTO.Version = user.VersionType;
                b.AddLog(uDTO);
            }
        }
        /// <summary>
        /// 清理登路页退出登录的的用户
        /// </summary>
        /// <param name="taskID"></param>
        public void ClearLoginApplyAsRefresh(string taskID)
        {
            // The message text is the same as ClearApplyAsRefresh's, so entries from both methods
            // can only be told apart by what follows them.
            log.Warn("ClearApplyAsRefresh,刷新任务：" + taskID);
            UseFunctionLogBE b = new UseFunctionLogBE();
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                // Uses the BE variant that keeps the login entry. Rather than writing a new log
                // row, it extends the existing tasks through RefreshTaskTime.
                b.ClearApplyAsUserButLogin();
                // AccountNum is passed unnormalised here, unlike the refresh methods above that
                // convert it to an int string.
                this.RefreshTaskTime(user.AccountNum, user.UserID, user.VersionType);
            }
        }
        /// <summary>
        /// 清除用户所有的登录状态
        /// </summary>
        [Obsolete]
        public void ClearApplyAsUser()
        {
            // Clears the current user's entries as resolved inside UseFunctionLogBE; no user
            // argument is passed.
            UseFunctionLogBE b = new UseFunctionLogBE();
            b.ClearApplyAsUser();
        }

        [Obsolete]
        public void ClearApplyAsOrganUser(string idMarketingOrgan)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // The organ id is passed unchanged to the organ-scoped clear.
            b.ClearApplyAsOrganUser(idMarketingOrgan);
        }
        /// <summary>
        /// 清除指定会话ID的用户登录状态
        /// </summary>
        [Obsolete]
        public void ClearApplyAsUserBySession(string taskID)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // The argument is named taskID but documented as a session id; it is passed as is.
            b.ClearApplyAsUserBySession(taskID);
        }
        /// <summary>
        /// 清除指定用户的登录状态
        /// </summary>
        [Obsolete]
        public void ClearApplyAsUser(string accountNum, string userID)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Clears by account and user id together. Neither value is normalised here.
            b.ClearApplyAsUser(accountNum, userID);
        }

        /// <summary>
        /// 清除指定用户登录状态
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="userName"></param>
        [Obsolete]
        public void ClearMutexByUserName(string accountNum, string userName)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Matches on user name rather than user id; the names go to the BE unchanged.
            b.ClearMutexByUserName(accountNum, userName);
        }
        /// <summary>
        /// 清除指定URL的登录状态
        /// </summary>
        [Obsolete]
        public void ClearApplyAsUrl(string url)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // URL-only clear across every account, as applied by the BE.
            b.ClearApplyAsUrl(url);
        }
        /// <summary>
        /// 清除指定Url的登录状态
        /// </summary>
        [Obsolete]
        public void ClearApplyAsUrl(string url, string acaaNum)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Adds an account filter to the URL clear.
            b.ClearApplyAsUrl(url, acaaNum);
        }
        /// <summary>
        /// 清除所有人的登录状态
        /// </summary>
        [Obsolete]
        public void ClearApply()
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Parameterless, so the BE clears entries for every user.
            b.ClearApply();
        }

        /// <summary>
        /// 根据功能任务删除功能互斥信息(包括任务)
        /// </summary>
        /// <param name="taskID">任务号</param>
        [Obsolete]
        public void ClearMutex(string taskID)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // The two-argument and list overloads below narrow this task-wide clear to one or
            // several function codes.
            b.ClearMutex(taskID);
        }

        /// <summary>
        /// 根据功能标识删除功能互斥信息(包括任务)
        /// </summary> 
        [Obsolete]
        public void ClearMutex(string taskID, string functionCode)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Clears only the given function code under the task.
            b.ClearMutex(taskID, functionCode);
        }
        [Obsolete]
        public void ClearMutex(string taskID, IList<string> functionCodes)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            b.ClearMutex(taskID, functionCodes);
        }
        /// <summary>
        /// 添加EAP后台管理员登录
        /// </summary>
        [Obsolete]
        public string AddAdminTask()
        {
            // Returns whatever AddLog returns for the new entry, or null when there is no UserInfo
            // in the context.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                UseFunctionLogBE b = new UseFunctionLogBE();
                EAP_UseFunctionLogDTO uDTO = new EAP_UseFunctionLogDTO();
                uDTO.UseLogID = Guid.NewGuid().ToString();
                // An empty UserID is replaced by the fixed id string "2147483647", and an empty
                // UserName by "Admin". Reading Length requires both values to be non-null.
                uDTO.UserID = (user.UserID.Length < 1) ? "2147483647" : user.UserID;
                uDTO.UserName = (user.UserName.Length < 1) ? "Admin" : user.UserName;
                uDTO.PersonName = user.PersonName;
                uDTO.Url = "Login.aspx";
                uDTO.HostAddress = user.WebClientIP;
                uDTO.HostName = user.MachineName;
                // A literal name and an empty description are used, unlike the refresh methods,
                // which read a localised resource text.
                uDTO.FunctionName = "Login";
                uDTO.State = TaskState.Starting;
                uDTO.Description = string.Empty;
                // Normalised the same way as in ClearApplyAsRefresh: "007" becomes "7", and
                // non-numeric text throws.
                uDTO.Acaa_Num = Convert.ToInt32(user.AccountNum).ToString();
                uDTO.FunctionTag = "SYS11001";
                uDTO.Version = user.VersionType;
                // The parameterless overload stores the login tag as the task id; the overload
                // below stores the caller's task id instead.
                uDTO.TaskID = "SYS11001";
                return b.AddLog(uDTO);
            }
            // A null return tells the caller that no entry was written.
            return null;
        }

        /// <summary>
        /// Same entry as AddAdminTask() apart from TaskID.
        /// </summary>
        [Obsolete]
        public string AddAdminTask(string taskID)
        {
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                UseFunctionLogBE b = new UseFunctionLogBE();
                EAP_UseFunctionLogDTO uDTO = new EAP_UseFunctionLogDTO();
                uDTO.UseLogID = Guid.NewGuid().ToString();
                uDTO.UserID = (user.UserID.Length < 1) ? "2147483647" : user.UserID;
                uDTO.UserName = (user.UserName.Length < 1) ? "Admin" : user.UserName;
                uDTO.PersonName = user.PersonName;
                uDTO.Url = "Login.aspx";
                uDTO.HostAddress = user.WebClientIP;
                uDTO.HostName = user.MachineName;
                uDTO.FunctionName = "Login";
                uDTO.State = TaskState.Starting;
                uDTO.Description = string.Empty;
                uDTO.Acaa_Num = Convert.ToInt32(user.AccountNum).ToString();
                uDTO.FunctionTag = "SYS11001";
                uDTO.Version = user.VersionType;
                // The only field that differs from the parameterless AddAdminTask.
                uDTO.TaskID = taskID;
                return b.AddLog(uDTO);
            }
            return null;
        }
        #endregion
        #region check
        /// <summary>
        /// 获取登录的账套数
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public int GetLoginCount()
        {
            // Counts login-tag entries for the current user's version type, and returns 0 when
            // there is no UserInfo.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                MutexBE BE = new MutexBE();
                return BE.GetLoginCount(@"SYS11001", user.VersionType);
            }
            return 0;
        }
        /// <summary>
        /// 获取登录的账套数
        /// </summary>
        ///  <param name="where">条件如：DsName！='test' and Version=0，不传则获取所有用户的账套数,加入缓存机制</param>
        /// <returns></returns>
        [Obsolete]
        public int GetLoginCount(string where)
        {
            // The filter text is passed unchanged to UseFunctionLogCacheManager, which serves the
            // count from its cache.
            return UseFunctionLogCacheManager.GetCount(where);
        }
        /// <summary>
        /// 获取登录的账套数(指定用户以外的)
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public int GetLoginCountWithOut()
        {
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                MutexBE BE = new MutexBE();
                // Adds the current user's id, so the BE count leaves that user out.
                return BE.GetLoginCount(@"SYS11001", user.UserID, user.VersionType);
            }
            return 0;
        }

        /// <summary>
        /// 判断该账套，该功能是否登录
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        [Obsolete]
        public bool IsLogined(string accountNum, string functionTag, VersionTypeEnum version, string taskId)
        {
            // Pure delegation. The account, tag, version and task id reach MutexBE unchanged.
            MutexBE BE = new MutexBE();
            return BE.IsLogined(accountNum, functionTag, version, taskId);
        }

        /// <summary>
        /// 判断该用户是否使用该功能，如果该用户在其它账套登录了其功能，亦返回true
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public bool CheckUserUseFunction()
        {
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                // Starts from the raw account string so a failed conversion still leaves a usable
                // value.
                string accNum = user.AccountNum;
                try
                {
                    // "0012" becomes "12". If conversion throws, the error is logged and the raw
                    // text, such as "A01", is used unchanged.
                    accNum = Convert.ToInt32(accNum).ToString();
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
                MutexBE BE = new MutexBE();
                // Checks by user name, not user id, against the login tag for the user's version.
                return BE.CheckUserUseFunction(accNum, user.UserName, @"SYS11001", user.VersionType);
            }
            // Returns false when there is no UserInfo in the context.
            return false;
        }
        /// <summary>
        /// 判断该用户是否使用该功能，如果该用户在其它账套登录了其功能，亦返回true
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        [Obsolete]
        public bool CheckUserIsLogined(string accountNum, string userId)
        {
            // Passes account and user id through unchanged; unlike the overloads below, there is
            // no numeric check here.
            MutexBE BE = new MutexBE();
            return BE.CheckUserIsLogined(accountNum, userId);
        }


        [Obsolete]
        public bool CheckUserUseFunction(string accountNum, string userName, string functionTag, VersionTypeEnum version)
        {
            try
            {
                // "0012" becomes "12". Non-numeric text such as "abc" lands in the catch and
                // yields false, so it is reported as not in use.
                accountNum = Convert.ToInt32(accountNum).ToString();
            }
            catch (Exception ex)
            {
                log.Warn("传入的账套号不是数字型；" + ex.Message);
                return false;
            }

            MutexBE BE = new MutexBE();
            // Unlike the parameterless overload, the tag and version come from the caller rather
            // than from the context.
            return BE.CheckUserUseFunction(accountNum, userName, functionTag, version);
        }

        [Obsolete]
        public bool CheckOrganUserUseFunction(string accountNum, string userName, string functionTag, VersionTypeEnum version, string idMarketingOrgan)
        {
            try
            {
                // Same normalisation as CheckUserUseFunction: a non-numeric account returns false
                // before MutexBE is reached.
                accountNum = Convert.ToInt32(accountNum).ToString();
            }
            catch (Exception ex)
            {
                log.Warn("传入的账套号不是数字型；" + ex.Message);
                return false;
            }

            MutexBE BE = new MutexBE();
            // Adds the organ id as the last argument to the organ-aware BE check.
            return BE.CheckOrganUserUseFunction(accountNum, userName, functionTag, version, idMarketingOrgan);
        }

        /// <summary>
        /// 判断该用户是否使用该功能，如果该用户在其它账套登录了其功能，亦返回true
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="userName"></param>
        /// <param name="taskID"></param>
        /// <param name="functionTag"></param>
        /// <returns></returns>
        [Obsolete]
        public bool CheckUserUseFunction(string accountNum, string userName, string taskID, string functionTag, VersionTypeEnum version)
        {
            try
            {
                // Normalises the account exactly as the four-argument overload does.
                accountNum = Convert.ToInt32(accountNum).ToString();
            }
            catch (Exception ex)
            {
                log.Warn("传入的账套号不是数字型；" + ex.Message);
                return false;
            }
            MutexBE BE = new MutexBE();
            // This method takes taskID before functionTag, but MutexBE receives functionTag before
            // taskID. Keep that swap if either signature changes.
            return BE.CheckUserUseFunction(accountNum, userName, functionTag, taskID, version);
        }
        /// <summary>
        /// 判断该用户是否使用该功能，如果该用户在其它账套登录了其功能，亦返回true
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="userName"></param>
        /// <param name="taskID"></param>
        /// <param name="functionTag"></param>
        /// <returns></returns>
        [Obsolete]
        public bool CheckUserUseFunctionFromCleintType(string accountNum, string userName, string taskID, string functionTag, VersionTypeEnum version, string clientType)
        {
            try
            {
                // Same numeric normalisation; non-numeric text returns false.
                accountNum = Convert.ToInt32(accountNum).ToString();
            }
            catch (Exception ex)
            {
                log.Warn("传入的账套号不是数字型；" + ex.Message);
                return false;
            }
            MutexBE BE = new MutexBE();
            // Same argument swap as CheckUserUseFunction, with clientType appended last.
            return BE.CheckUserUseFunctionFromClientType(accountNum, userName, functionTag, taskID, version, clientType);
        }

        /// <summary>
        /// 判断该账套是否使用该功能
        /// </summary>
        /// <param name="accountNum"></param>
        [Obsolete]
        public void CheckUserFunction(string accountNum)
        {
            // Throws a MutexException carrying the BE's message when one is returned. It returns
            // silently when there is no UserInfo or no conflict.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                MutexBE BE = new MutexBE();
                MutexMsgInfo info = BE.CheckUserFunction(accountNum, user.UserID, user.VersionType);
                if (info != null)
                {
                    throw new MutexException(info);
                }
            }
        }
        /// <summary>
        /// 判断该账套是否使用了多个功能
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="functionTags"></param>
        /// 
        [Obsolete]
        public void CheckFunctions(string accountNum, List<string> functionTags)
        {
            logLgoin.Warn("CheckFunctions caccNum:" + accountNum);
            // The conversion is needed for the user id and version type passed below; without a
            // UserInfo the method does nothing.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                logLgoin.Warn("CheckFunctions userInfo is not null username:" + user.UserName + " dsName:" + user.DataSource);
                MutexBE BE = new MutexBE();
                // Tags are checked in list order, and the first conflict throws, so later tags are
                // not checked.
                foreach (string functionTag in functionTags)
                {
                    logLgoin.Warn("CheckFunctions userInfo is not null username:" + user.UserName + " dsName:" + user.DataSource);
                    // Each tag gets its own BE call with the same account, user id and version.
                    MutexMsgInfo info = BE.CheckFunction(accountNum, user.UserID, functionTag, user.VersionType);
                    if (info != null)
                    {
                        throw new MutexException(info);
                    }
                }
            }
        }
        /// <summary>
        /// 根据url、当前账套、功能标识，判断是否有互斥
        /// </summary>
        /// <returns>错误信息</returns>
        [Obsolete]
        public MutexMsgInfo ISMutex(string url, string functionTag, out bool isMutex)
        {
            // With no context user, the caller gets isMutex false and an empty MutexMsgInfo.
            isMutex = false;
            MutexMsgInfo info = new MutexMsgInfo();
            IUser user = TPContext.Current.User;
            if (user != null)
            {
                // Uses the current user's account, Starting state and an empty description, then
                // goes through the six-argument ISMutex.
                return this.ISMutex(url, user.AccountNum, functionTag, TaskState.Starting, "", out isMutex);
            }
            return info;
        }

        /// <summary>
        /// 根据url、当前账套、功能标识，判断是否有任务互斥
        /// </summary>
        /// <returns>错误信息</returns>
        [Obsolete]
        public MutexMsgInfo IsMutex(string url, string functionTag, string taskID,out bool isMutex)
        {
            // Defaults are set first so the no-user path still returns valid outputs.
            isMutex = false;
            MutexMsgInfo info = new MutexMsgInfo();
            IUser user = TPContext.Current.User;
            if (user != null)
            {
                // Routes to the seven-argument IsMutex, the only overload chain that carries a
                // task id.
                return this.IsMutex(url, user.AccountNum, functionTag, TaskState.Starting, "", taskID, out isMutex);
            }
            return info;
        }

        /// <summary>
        /// The deployment type decides between the unlocked cloud branch and the lock-and-poll
        /// branch in every check below that reaches MutexBE, and it also gates
        /// ClearMutexRedisToken.
        /// </summary>
        private bool IsCloud()
        {

            return (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Cloud);
        }
        /// <summary>
        /// 判断是否有互斥
        /// </summary>
        /// <param name="taskID">任务ID</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns>返回错误</returns>
        [Obsolete]
        public MutexMsgInfo IsMutex(string taskID, string functionTag, out bool isMutex)
        {
            // Read as IUser and used without a null check; IsLogin decides between the check and
            // SessionException.
            var user = TPContext.Current.User;

            if (user.IsLogin)
            {
                isMutex = false;
                var BE = new MutexBE();
                MutexMsgInfo info = new MutexMsgInfo();
                // Both services are looked up on every call; nothing is cached in this class.
                var granuleService = ServiceFactory.getService<IGranuleLockService>();
                var acc = ServiceFactory.getService<IAccount>();
                // Every locked check in this class uses the same lock name, so all of them are
                // serialised against each other.
                string soucename = "Mutex";
                string strmsg = null;
                bool isNeedLoop = true;
                // Always the current user's account. This overload takes no account argument.
                string sAccNum = user.AccountNum;
                //云版情况
                if (IsCloud())
                {
                    // Cloud branch: no granule lock. Exceptions are logged and swallowed, so the
                    // caller gets the MutexMsgInfo created above, and isMutex stays false unless
                    // MutexBE set it before failing.
                    try
                    {
                        string dsName = acc.GetDsName(Convert.ToInt32(sAccNum));
                        // Unlike the URL-based overloads, this BE call receives the whole UserInfo
                        // and the task id, and no cached state.
                        info = BE.IsMutex(dsName, user as UserInfo, taskID, functionTag, out isMutex);
                    }
                    catch (Exception ex)
                    {
                        log.Error("MutexService.IsMutex Error:" + ex.Message);
                        log.Error("functionTag=" + functionTag);
                        log.Error("taskID=" + taskID);
                        log.Error("userInfo.UserName=" + user.UserName);
                    }
                    return info;
                }
                // Polls until the lock is free. Each pass that finds the lock held sleeps 50 ms,
                // and there is no upper bound on how long it waits.
                while (isNeedLoop)
                {
                    if (!granuleService.IsLocked(soucename, ref strmsg))
                    {
                        // The lock value records who holds it; a user named "demo" stores
                        // "demoUsed".
                        strmsg = user.UserName + "Used";
                        granuleService.AddLock(soucename, strmsg);
                        try
                        {
                            // The account must be an integer string. A conversion or lookup
                            // failure propagates to the caller after the finally block has
                            // released the lock.
                            string dsName = acc.GetDsName(Convert.ToInt32(sAccNum));
                            info = BE.IsMutex(dsName, user as UserInfo, taskID, functionTag, out isMutex);

                        }
                        finally
                        {
                            // Setting the flag inside finally ends the loop after the first
                            // attempt, whether or not the check succeeded, so a failure is never
                            // retried.
                            isNeedLoop = false;
                            granuleService.ReleaseLock(soucename);
                        }
                    }
                    else
                    {
                        // Waits 50 ms before testing the lock again.
                        Thread.Sleep(50);

                    }
                }
                return info;
            }
            // Reached only when the context user is not logged in.
            throw new SessionException();
        }

        /// <summary>
        /// 判断是否有互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="isMutex"></param>
        /// <returns>错误信息，null表示没有互斥</returns>
        [Obsolete]
        public MutexMsgInfo IsMutex(string url, string acaaNum, string functionTag, string taskID, out bool isMutex)
        {
            // Defaults are set first so the no-user path returns false with an empty MutexMsgInfo.
            isMutex = false;
            MutexMsgInfo info = new MutexMsgInfo();
            IUser user = TPContext.Current.User;
            if (user != null)
            {
                // Adds Starting and an empty description, then uses the seven-argument overload
                // with the task id.
                return this.IsMutex(url, acaaNum, functionTag, TaskState.Starting, "", taskID, out isMutex);
            }
            return info;
        }
        /// <summary>
        ///  判断是否有互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="isMutex"></param>
        /// <returns>错误信息，null表示没有互斥</returns>
        [Obsolete]
        public MutexMsgInfo ISMutex(string url, string acaaNum, string functionTag, out bool isMutex)
        {
            // Chain: this overload adds Starting, the next adds an empty description, and the
            // six-argument ISMutex does the work.
            return this.ISMutex(url, acaaNum, functionTag, TaskState.Starting, "", out isMutex);
        }
        /// <summary>
        ///  判断是否有互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="state"></param>
        /// <param name="isMutex"></param>
        /// <returns>错误信息，null表示没有互斥</returns>
        [Obsolete]
        public MutexMsgInfo ISMutex(string url, string acaaNum, string functionTag, TaskState state, out bool isMutex)
        {
            // Passes the caller's state on, but the six-argument overload replaces it with the
            // cached state before MutexBE sees it.
            return this.ISMutex(url, acaaNum, functionTag, state, "", out isMutex);
        }
        /// <summary>
        /// 判断是否有互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="state"></param>
        /// <param name="description">描述信息,如果该参数为null，则默认死重要提示;若使用空字符串数据库会报错，所以建议传" "</param>
        /// <param name="isMutex"></param>
        /// <returns></returns>
        [Obsolete]
        public MutexMsgInfo ISMutex(string url, string acaaNum, string functionTag, TaskState state, string description, out bool isMutex)
        {
            // Single quotes are doubled, the form a quote takes inside a SQL string literal, so
            // "a'b" becomes "a''b". A null url throws here.
            url = url.Replace("'", "''");
            isMutex = false;
            MutexBE BE = new MutexBE();
            MutexMsgInfo info = new MutexMsgInfo();

            IGranuleLockService granuleService = ServiceFactory.getService<IGranuleLockService>();
            // Without a UserInfo the method skips both branches and returns isMutex false with an
            // empty MutexMsgInfo.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                IAccount acc = ServiceFactory.getService<IAccount>();
                string soucename = "Mutex";
                string strmsg = null;

                bool isNeedLoop = true;
                // Cloud branch: unlocked, exceptions logged and swallowed, and it returns before
                // the RefreshTaskTime call at the end.
                if (IsCloud())
                {
                    try
                    {
                        string dsName = acc.GetDsName(Convert.ToInt32(acaaNum));
                        // The state argument is overwritten with the state cached for this data
                        // source and function, so the caller's value never reaches MutexBE.
                        state = MutexContentCacheManager.GetStateAsFunction(dsName, functionTag);
                        info = BE.IsMutex(url, dsName, acaaNum, functionTag, state, description, out isMutex);
                    }
                    catch (Exception ex)
                    {
                        log.Error("MutexService.IsMutex2 Error:" + ex.Message);
                        log.Error("functionTag=" + functionTag);
                        log.Error("url=" + url);
                        log.Error("userInfo.UserName=" + user.UserName);
                    }
                    return info;
                }
                // Same lock-poll-release loop as the task-id IsMutex. Exceptions from the lookup
                // or the check propagate after the lock is released.
                while (isNeedLoop)
                {
                    if (!granuleService.IsLocked(soucename, ref strmsg))
                    {
                        strmsg = user.UserName + "Used";
                        granuleService.AddLock(soucename, strmsg);
                        try
                        {
                            string dsName = acc.GetDsName(Convert.ToInt32(acaaNum));
                            // As in the cloud branch, the cached state replaces the caller's
                            // state.
                            state = MutexContentCacheManager.GetStateAsFunction(dsName, functionTag);
                            info = BE.IsMutex(url, dsName, acaaNum, functionTag, state, description, out isMutex);

                        }
                        finally
                        {
                            isNeedLoop = false;
                            granuleService.ReleaseLock(soucename);
                        }
                    }
                    else
                    {

                        Thread.Sleep(50);

                    }
                }
                // Runs only in the non-cloud path, after the lock is released, and extends the
                // user's task times for the checked account.
                this.RefreshTaskTime(acaaNum, user.UserID, user.VersionType);
            }
            return info;
        }

        /// <summary>
        /// 根据url、当前账套、功能标识，判断是否有互斥，如果是同一任务，则不认为互斥（用于波导web服务等多任务，但只注册一个任务）
        /// </summary>
        /// <returns>错误信息</returns>
        [Obsolete]
        public MutexMsgInfo IsMutexByUser(string url, string taskID, string functionTag, string userId, bool isOwnMutex, out bool isMutex)
        {
            // Escaped up front, although the isOwnMutex branch does not use url.
            url = url.Replace("'", "''");

            // When the caller owns the mutex, the plain task-id check decides, ignoring userId.
            if (isOwnMutex)
            {
                return this.IsMutex(taskID, functionTag, out isMutex);
            }
            else
            {
                MutexMsgInfo info = new MutexMsgInfo();
                // Lists the current entries for this function and uses them to decide who holds
                // it.
                UFTable uFTable = GetUseFunctionAsFunction(functionTag);

                if (uFTable != null && uFTable.Count == 1)
                {
                    // With exactly one entry, a case-insensitive match on UserID means the same
                    // user already holds it: a row holding "ABC" with userId "abc" gives no
                    // conflict.
                    if (uFTable.DataTable.Rows[0]["UserID"].ToString().Equals(userId, StringComparison.OrdinalIgnoreCase))
                    {
                        isMutex = false;
                    }
                    else
                    {
                        // A single entry held by a different user falls back to the full task-id
                        // check.
                        return this.IsMutex(taskID, functionTag, out isMutex);
                    }
                }
                else
                {
                    // With zero entries, several entries or a null table, isMutex stays false. The
                    // function is then registered under the task, and that call throws a
                    // MutexException itself on a conflict.
                    isMutex = false;
                    RegisterFunctionByTask(url, functionTag, taskID);
                    //次任务的功能是第一次登陆  
                }

                // Every path through this branch that reaches here returns the empty MutexMsgInfo
                // created above.
                return info;
            }
        }
        /// <summary>
        /// 根据账套号判断单据互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="state"></param>
        /// <param name="description"></param>
        /// <param name="isMutex"></param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        [Obsolete]
        public MutexMsgInfo IsMutex(string url, string acaaNum, string functionTag, TaskState state, string description, out bool isMutex, string dsName)
        {
            // Same escaping as the other URL-based checks; a null url throws before any lookup.
            url = url.Replace("'", "''");
            isMutex = false;
            MutexBE BE = new MutexBE();
            MutexMsgInfo info = new MutexMsgInfo();

            IGranuleLockService granuleService = ServiceFactory.getService<IGranuleLockService>();
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                var acc = ServiceFactory.getService<IAccount>();
                string soucename = "Mutex";
                string strmsg = null;

                bool isNeedLoop = true;
                if (IsCloud())
                {
                    try
                    {
                        // The data source comes from the caller instead of being resolved from
                        // acaaNum, which is only passed on to MutexBE and RefreshTaskTime.
                        string dsName2 = dsName;
                        // The caller's state is replaced with the cached state for the given data
                        // source.
                        state = MutexContentCacheManager.GetStateAsFunction(dsName2, functionTag);
                        info = BE.IsMutex(url, dsName2, acaaNum, functionTag, state, description, out isMutex);
                    }
                    catch (Exception ex)
                    {
                        log.Error("MutexService.IsMutex3 Error:" + ex.Message);
                        log.Error("functionTag=" + functionTag);
                        log.Error("url=" + url);
                        log.Error("userInfo.UserName=" + user.UserName);
                    }
                    return info;
                }

                // Same lock-poll-release loop as the other URL overloads, keyed on the shared
                // "Mutex" lock name.
                while (isNeedLoop)
                {
                    if (!granuleService.IsLocked(soucename, ref strmsg))
                    {
                        strmsg = user.UserName + "Used";
                        granuleService.AddLock(soucename, strmsg);
                        try
                        {
                            string dsName2 = dsName;
                            state = MutexContentCacheManager.GetStateAsFunction(dsName2, functionTag);
                            info = BE.IsMutex(url, dsName2, acaaNum, functionTag, state, description, out isMutex);

                        }
                        finally
                        {
                            isNeedLoop = false;
                            granuleService.ReleaseLock(soucename);
                        }
                    }
                    else
                    {
                        Thread.Sleep(50);

                    }
                }
                // As in the six-argument ISMutex, only the non-cloud path reaches this refresh.
                this.RefreshTaskTime(acaaNum, user.UserID, user.VersionType);
            }
            return info;
        }
        [Obsolete]
        public MutexMsgInfo IsMutex(string url, string acaaNum, string functionTag, TaskState state, string description, string taskID, out bool isMutex)
        {
            // Seven-argument form reached by every task-id wrapper, such as RegisterFunctionByTask
            // and the five-argument IsMutex.
            url = url.Replace("'", "''");
            isMutex = false;
            MutexBE BE = new MutexBE();
            MutexMsgInfo info = new MutexMsgInfo();

            IGranuleLockService granuleService = ServiceFactory.getService<IGranuleLockService>();
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                var acc = ServiceFactory.getService<IAccount>();
                string soucename = "Mutex";
                string strmsg = null;

                bool isNeedLoop = true;
                // Here the cloud and locked branches sit in an if/else, so the RefreshTaskTime
                // call at the end runs after either branch, unlike the other URL overloads.
                if (IsCloud())
                {
                    try
                    {
                        string dsName = acc.GetDsName(Convert.ToInt32(acaaNum));
                        state = MutexContentCacheManager.GetStateAsFunction(dsName, functionTag);
                        // Passes the task id to MutexBE, so the BE's task-aware check is used.
                        info = BE.IsMutex(url, dsName, acaaNum, functionTag, state, description, taskID, out isMutex);
                    }
                    catch (Exception ex)
                    {
                        log.Error("MutexService.IsMutex4 Error:" + ex.Message);
                        log.Error("functionTag=" + functionTag);
                        log.Error("url=" + url);
                        log.Error("userInfo.UserName=" + user.UserName);
                    }
                }
                else
                {
                    // Same polling loop: 50 ms sleeps, one attempt, and the lock is released in
                    // finally.
                    while (isNeedLoop)
                    {
                        if (!granuleService.IsLocked(soucename, ref strmsg))
                        {
                            strmsg = user.UserName + "Used";
                            granuleService.AddLock(soucename, strmsg);
                            try
                            {

                                string dsName = acc.GetDsName(Convert.ToInt32(acaaNum));
                                // The cached state replaces the caller's state in the locked
                                // branch as well.
                                state = MutexContentCacheManager.GetStateAsFunction(dsName, functionTag);
                                info = BE.IsMutex(url, dsName, acaaNum, functionTag, state, description, taskID, out isMutex);
                            }
                            finally
                            {
                                isNeedLoop = false;
                                granuleService.ReleaseLock(soucename);
                            }
                        }
                        else
                        {
                            Thread.Sleep(50);

                        }
                    }
                }
                // Extends the user's task times even when the cloud branch logged an exception.
                this.RefreshTaskTime(acaaNum, user.UserID, user.VersionType);
            }
            return info;
        }

        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functionTag"></param>
        [Obsolete]
        public void RegisterFunction(string url, string functionTag)
        {
            // Goes through the two-argument ISMutex, so the current user's account and the
            // Starting state are used.
            bool isMutex = false;
            MutexMsgInfo info = this.ISMutex(url, functionTag, out isMutex);
            // The special-user lookup runs only after a conflict is found, and either condition
            // alone stops the throw.
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        [Obsolete]
        public void RegisterFunctionByTask(string url, string functionTag, string taskID)
        {
            bool isMutex = false;
            // Checks under the given task id using the current user's account.
            MutexMsgInfo info = this.IsMutex(url, functionTag, taskID, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                // Logs the conflicting function, task id and url before throwing, so rejected
                // registrations can be traced.
                log.Warn("RegisterFunctionByTask function:" + info.FunctionName + " taskid:" + taskID + " url=" + url);
                throw new MutexException(info);
            }
        }
        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        [Obsolete]
        public void RegisterFunction(string url, string acaaNum, string functionTag)
        {
            bool isMutex = false;
            // Explicit account; Starting state and an empty description are filled in downstream.
            MutexMsgInfo info = this.ISMutex(url, acaaNum, functionTag, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        /// <summary>
        /// 登记互斥
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="dsName"></param>
        [Obsolete]
        public void RegisterMutex(string url, string acaaNum, string functionTag, string dsName)
        {
            bool isMutex = false;
            // The only register path that supplies its own data source name; it reaches the dsName
            // IsMutex overload.
            MutexMsgInfo info = this.IsMutex(url, acaaNum, functionTag, TaskState.Starting, "", out isMutex, dsName);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="taskID"></param>
        [Obsolete]
        public void RegisterFunction(string url, string acaaNum, string functionTag, string taskID)
        {
            bool isMutex = false;
            // Resolves to the five-argument IsMutex, which adds Starting and an empty description
            // and carries the task id.
            MutexMsgInfo info = this.IsMutex(url, acaaNum, functionTag, taskID, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="description"></param>
        [Obsolete]
        public void RegisterFunction(string url, string acaaNum, string functionTag, string taskID, string description)
        {
            bool isMutex = false;
            // Only this register overload passes both a description and a task id.
            MutexMsgInfo info = this.IsMutex(url, acaaNum, functionTag, TaskState.Starting, description, taskID, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="state"></param>
        [Obsolete]
        public void RegisterFunction(string url, string acaaNum, string functionTag, TaskState state)
        {
            bool isMutex = false;
            // The state is forwarded but replaced by the cached state before MutexBE sees it.
            MutexMsgInfo info = this.ISMutex(url, acaaNum, functionTag, state, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }

        /// <summary>
        /// Exempts exactly two fixed user names from conflict exceptions, compared
        /// case-sensitively.
        /// </summary>
        private bool IsSpecialUser()
        {
            // Dereferenced without a null check; callers reach here only after a conflict was
            // found.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user.UserName == "lanmeriasimulateuser" || user.UserName == "lanmeriasimulateposuser")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 登记功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        /// <param name="state"></param>
        /// <param name="description"></param>
        [Obsolete]
        public void RegisterFunction(string url, string acaaNum, string functionTag, TaskState state, string description)
        {
            bool isMutex = false;
            // Six-argument ISMutex; as elsewhere, the state is replaced by the cached state.
            MutexMsgInfo info = this.ISMutex(url, acaaNum, functionTag, state, description, out isMutex);
            if (isMutex && !IsSpecialUser())
            {
                throw new MutexException(info);
            }
        }
        #endregion
        /// <summary>
        /// 注销功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functionTag"></param>
        [Obsolete]
        public bool LogoutFunction(string url, string functionTag)
        {
            // The BE's boolean result is returned unchanged; the account comes from the BE's own
            // context.
            UseFunctionLogBE uFucLoginBE = new UseFunctionLogBE();
            return uFucLoginBE.LogoutFunction(url, functionTag);
        }
        /// <summary>
        /// 注销功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        [Obsolete]
        public bool LogoutFunction(string url, string acaaNum, string functionTag)
        {
            // Explicit-account form of LogoutFunction.
            UseFunctionLogBE uFucLoginBE = new UseFunctionLogBE();
            return uFucLoginBE.LogoutFunction(url, acaaNum, functionTag);
        }
        [Obsolete]
        public List<string> GetFunctionCodes(string code)
        {
            // Codes are cached per data source, so the current user's DataSource chooses the
            // cache.
            IUser user = TPContext.Current.User;
            if (user != null)
            {
                return FunctionCacheManager.GetFucntionCodes(user.DataSource, code);
            }
            // Returns an empty list rather than null when there is no user.
            return new List<string>();
        }
        [Obsolete]
        public string GetTaskID(string requestURL, string tabTitle)
        {
            // Delegates with an empty menu code, which the three-argument overload does not use
            // anyway.
            return this.GetTaskID(requestURL, tabTitle, "");
        }
        [Obsolete]
        public string GetTaskID(string requestURL, string tabTitle, string menuCode)
        {
            // The task id is just the trimmed tab title: "  Sales " gives "Sales", and null gives
            // null. The URL and menu code are not used.
            return tabTitle?.Trim();
        }
        #region 账套许可数

        /// <summary>
        /// 根据功能ID获取已开通账套数
        /// </summary>
        /// <param name="functionCode">功能ID</param>
        /// <returns></returns>
        [Obsolete]
        public int GetSiteCountByFunction(string functionCode)
        {
            // License counts come from UseFunctionLogBE; nothing is computed here.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetSiteCountByFunction(functionCode);
        }
        /// <summary>
        /// 获取模块账套许可数
        /// </summary>
        /// <param name="modelClassType">模块类型</param>
        /// <returns></returns>
        [Obsolete]
        public int GetSiteCountByModelClassType(ModelTypeEnum modelClassType)
        {
            // Module-wide count with no user filter.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetSiteCountByModelClassType(modelClassType);
        }
        /// <summary>
        /// 获取模块账套许可数
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="modelClassType"></param>
        /// <returns></returns>
        [Obsolete]
        public int GetSiteCountByModelClassType(string userID, ModelTypeEnum modelClassType)
        {
            // Same count narrowed to one user id.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetSiteCountByModelClassType(userID, modelClassType);
        }
        [Obsolete]
        public int GetSiteCountByModelClassType(string userID, ModelTypeEnum modelClassType, List<ModelTypeEnum> modelTypes)
        {
            // Adds a list of module types that the BE takes into account alongside modelClassType.
            return new UseFunctionLogBE().GetSiteCountByModelClassType(userID, modelClassType, modelTypes);
        }
        /// <summary>
        /// 查询某业务套某功能账套许可数信息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="modelClassType"></param>
        /// <returns></returns>
        [Obsolete]
        public int GetSiteCountByModelClassType(string userID, string modelClassType)
        {
            // Takes the module type as a string instead of the enum; the BE resolves it.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetSiteCountByModelClassType(userID, modelClassType);
        }
        /// <summary>
        /// 根据模块ID和用户ID获取账套授权数量
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="modelClassType"></param>
        /// <returns></returns>
        [Obsolete]
        public int GetOccupiedCountByModelClassType(string userID, ModelTypeEnum modelClassType)
        {
            // Returns the occupied count, as opposed to the licensed counts above.
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetOccupiedCountByModelClassType(userID, modelClassType);
        }

        #endregion



        /// <summary>
        /// 清除redis token
        /// </summary>
        /// <param name="logid">登录时logid</param>
        /// <param name="accNum">账套号</param>
        [Obsolete]
        public void ClearMutexRedisToken(string logid, int accNum)
        {
            //单租户暂时只支持云环境
            if (IsCloud())
            {
                // Loads the log entry by its id and account. Only the first row of the result is
                // used.
                UFTable lable = new UseFunctionLogBE().GetCloudFunctionLogByID(logid, accNum);
                log.Warn("解锁：清除cloud登录信息获取账套" + accNum.ToString() + "的任务：" + logid);
                if (lable != null && lable.DataTable != null && lable.DataTable.Rows.Count > 0)
                {

                    string clientType = lable.DataTable.Rows[0]["ClientType"].ToString();
                    string url = lable.DataTable.Rows[0]["Url"].ToString();
                    // Acts only when ClientType equals one fixed GUID string and Url is the login
                    // page in any letter case: "LOGIN.ASPX" matches.
                    if (clientType == "62a8bcfa-8278-4d1a-a49f-ea3ea287ccca" && url.ToLower() == "Login.aspx".ToLower())
                    {

                        string taskId = lable.DataTable.Rows[0]["TaskID"].ToString();
                        IRedisAccessor iRedis = ServiceFactory.getService<IRedisAccessor>();
                        // The Redis session key is derived from the stored task id.
                        string sessionId = GetSessionId(taskId);
                        // Two keys are deleted: the fixed client-type string itself and the
                        // derived session id, each with 0 as the second argument.
                        iRedis.KeyDelete(clientType, 0);
                        log.Warn("解锁：清除redis登录信息：key：" + clientType);
                        iRedis.KeyDelete(sessionId, 0);
                        log.Warn("解锁：清除redis登录信息：key：" + sessionId);

                    }

                }
            }
        }
        /// <summary>
        /// redis 的 sessionid
        /// </summary>
        /// <param name="token">FunctionLog表的wcTaskid字段</param>
        /// <returns></returns>
        private string GetSessionId(string token)
        {
            // Base64-decodes the token and keeps the text before the first colon: if the token
            // decodes to "abc:xyz", the key is "abc". Text without a colon is returned whole.
            return EncryptUtils.DecodeBase64(token).Split(':')[0];
        }


        [Obsolete]
        public void ClearFunctionCache(string ds)
        {
            // Drops the cached function data for one data source.
            FunctionCacheManager.ResetCache(ds);
        }

        [Obsolete]
        public void RefreshFunctionCache(string ds)
        {
            // Reloads the function cache for one data source through FunctionCacheManager.
            FunctionCacheManager.RefreshCache(ds);
        }

        [Obsolete]
        public void SetFunctionCache(string ds, string functionCode, string menuCode, string desc)
        {
            // Updates the cached description for one function and menu pair.
            FunctionCacheManager.SetDesc(ds, functionCode, menuCode, desc);
        }

        [Obsolete]
        public void ClearMutexContentCache(string ds)
        {
            // The mutex-content cache holds the per-function states that the IsMutex overloads
            // read, so resetting it changes what they see.
            MutexContentCacheManager.ResetCache(ds);
        }

        [Obsolete]
        public void RefreshMutexContentCache(string ds)
        {
            // Reloads the same cache that GetStateAsFunction reads during checks.
            MutexContentCacheManager.RefreshCache(ds);
        }

        [Obsolete]
        public void RefreshTaskTime(string accountNum, string userID, VersionTypeEnum version)
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            // Also called at the end of the non-cloud checks and by ClearLoginApplyAsRefresh.
            b.RefreshTaskTime(accountNum, userID, version);
        }

        [Obsolete]
        public UFTable GetMyTasks()
        {
            UseFunctionLogBE b = new UseFunctionLogBE();
            return b.GetMyTasks();
        }

        /// <summary>
        /// 登录任务时修改用户的状态
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="state"></param>
        [Obsolete]
        public void UpdateTaskState(string dsName, TaskState state)
        {
            MutexBE mb = new MutexBE();
            // A null or empty name logs a warning and returns without updating anything.
            if (string.IsNullOrEmpty(dsName))
            {
                log.Warn("UpdateTaskState dsName is null");
                return;
            }

            mb.UpdateTaskState(dsName, state);
        }

        #region 按鉴权条件查询用户任务
        /// <summary>
        /// 根据卡号查询某个用户的任务条数
        /// </summary>
        /// <param name="acc_num"></param>
        /// <param name="user"></param>
        /// <returns>返回该账套下所有使用中的机构与当前登录机构有交集的任务条数</returns>
        [Obsolete]
        public int GetTotalRecord(string acc_num, string user, string state)
        {
            // The acc_num, user and state arguments are not used; the total spans every account
            // tied to the caller's card.
            int rowID = 0;
            try
            {
                UserInfo ui = TPContext.Current.User as UserInfo;

                IAccount iaa = ServiceFactory.getService<IAccount>();
                // Accounts are found by the current user's CardNo and CDKey; a missing UserInfo
                // throws and is caught below, so the result is 0.
                List<Dictionary<string, object>> accs = iaa.GetAccountsByCardNo(ui.CardNo, ui.CDKey);
                foreach (Dictionary<string, object> account in accs)
                {
                    string accnum = account["cacc_num"].ToString();
                    // Empty user and state filters count all rows per account. The counts add up:
                    // 3 in one account and 5 in the next give 8.
                    rowID += GetCount(accnum, string.Empty, string.Empty);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the result is the partial sum so far. With 3
                // and 5 counted before a failure, 8 is returned.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
            return rowID;
        }

        /// <summary>
        /// 查询指定账套的指定用户、指定状态的任务条数
        /// </summary>
        /// <param name="acc_num"></param>
        /// <param name="userid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        private int GetCount(string acc_num, string userid, string state)
        {

            var currentUser = TPContext.Current.User;
            DBSession session = null;
            // Opens a session on the data source found for the account number.
            session = DBSessionFactory.getUserCtrlTranSession(ServiceFactory.getService<IAccount>().GetAccountByAccNum(acc_num).DsName);

            string strwhere = string.Empty;

            // Each filter passes through Convert.ToInt32, so only integers reach the SQL text:
            // "003" with userid "12" gives "where acaa_num=3 And  UserId=12".
            strwhere = @"select count(1) from eap_mutex where acaa_num=" + Convert.ToInt32(acc_num);
            // An empty filter is left out of the query instead of matching empty values.
            if (!string.IsNullOrEmpty(userid))
            {
                strwhere = strwhere + " And  UserId=" + Convert.ToInt32(userid);
            }
            if (!string.IsNullOrEmpty(state))
            {
                strwhere = strwhere + " And  State=" + Convert.ToInt32(state);
            }
            try
            {
                // The scalar count runs inside a transaction that is committed before the result
                // is read.
                session.beginTransaction();
                var count = session.findValue(strwhere);

                session.commit();
                session.close();

                // A null scalar falls through to the final return of 0.
                if (count != null)
                {
                    return Convert.ToInt32(count);
                }
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back and the exception rethrown to
                // GetTotalRecord, which logs it.
                session.rollback();
                session.close();
                throw ex;

            }
            finally { session.close(); }

            return 0;
        }
        #endregion

        /// <summary>
        /// 清除过期互斥和任务
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="expiredTime">过期时间(秒)</param>
        [Obsolete]
        public void ClearExpiredMutex(string dsName, int expiredTime)
        {
            // Both arguments reach MutexBE unchanged; the age threshold is applied inside the BE.
            MutexBE mb = new MutexBE();
            mb.ClearExpiredMutex(dsName, expiredTime);
        }

        #endregion
    }
}
