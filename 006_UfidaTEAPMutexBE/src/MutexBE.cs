/*
 * Decides whether the current user may enter a function by comparing the shared usage rows from
 * UseFunctionLogCacheManager with mutex relation lists from MutexContentCacheManager. The IsMutex
 * overloads run four checks in a fixed order: function, account, account inner (with an organ
 * sub-check), then system. They stop at the first conflict and return its MutexMsgInfo, whose
 * MutexType tells which level matched. Each check builds a filter string from escaped arguments,
 * reads rows ordered by begintime and copies the first row's holder details, with names resolved
 * through FunctionCacheManager. The two URL-based IsMutex overloads and RegisterSystemMutex write
 * a usage record through UseFunctionLogBE once every check passes. Other members count or test
 * usage rows, and update or purge stored rows by age.
 */
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.DTO;
using System;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.SM.Interface;
using System.Text;

namespace Ufida.T.EAP.Mutex.BE
{
    /// <summary>
    /// Holds no state beyond its two loggers, so every call builds its filters from its arguments
    /// and the request context. Within the mutex checks MutexType 1 means function level, 2
    /// account, 3 account inner, 4 system and 5 organ.
    /// </summary>
    public class MutexBE
    {
        /// <summary>
        /// Per-instance logger; only IsLogined writes to it, logging the filter it built at Warn
        /// level so the exact query can be traced.
        /// </summary>
        ILog loginRest = LogManager.GetLogger("loginRest.log", "loginRest");
        /// <summary>
        /// Static logger shared by UpdateTaskState, RecordDetail and GetTaskLockTime for SQL traces
        /// and lock-time read failures.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("EAP_Mutex.log", "互斥服务");

        /// <summary>
        /// 获取登录人数
        /// </summary>
        /// <param name="functionTag"></param>
        /// <exclude />
        /// <returns></returns>
        public int GetLoginCount(string functionTag, VersionTypeEnum version)
        {
            // Counts usage rows for the function and version but leaves out rows whose userName is
            // admin. version.ToString() yields the enum member name, which is what the Version
            // column is compared to. The tag is escaped so a quote in it cannot end the literal
            // early.
            return UseFunctionLogCacheManager.GetCount("functiontag = '" + EscapeLiteral(functionTag) + "' and  userName <> 'admin' and Version = '" + version.ToString() + "'");
        }

        /// <summary>
        /// 获取登录人数
        /// </summary>
        /// <param name="where"></param>
        /// <exclude />
        /// <returns></returns>
        public int GetLoginCount(string where)
        {
            // The filter is passed through unchanged, so the caller must write it in the same
            // syntax as the other filters here and escape any quoted values itself.
            return UseFunctionLogCacheManager.GetCount(where);
        }

        /// <summary>
        /// 获取登录人数
        /// </summary>
        /// <param name="functionTag">功能标识</param>
        /// <param name="userID">用户ID</param>
        /// <exclude />
        /// <returns>登录人数</returns>
        public int GetLoginCount(string functionTag, string userID, VersionTypeEnum version)
        {
            // Same count as the tag-only overload, but it also leaves out the given user's own
            // rows, so the result is the number of rows held by other non-admin users on the
            // function.
            return UseFunctionLogCacheManager.GetCount("Userid <> '" + EscapeLiteral(userID) + "' and userName <> 'admin' and  functiontag = '" + EscapeLiteral(functionTag) + "' and  Version = '" + version.ToString() + "'");
        }

        /// <summary>
        /// 功能是否已被登录
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="functionTag"></param>
        /// <exclude />
        /// <returns></returns>
        public bool IsLogined(string accountNum, string functionTag, VersionTypeEnum version, string taskId)
        {
            // Normalizes the account number through an integer, so "003" and "3" both become "3"
            // and match the same Acaa_Num. A non-numeric string throws FormatException and a null
            // string becomes "0".
            accountNum = Convert.ToInt32(accountNum).ToString();
            // The account number needs no escaping here, because after the conversion it holds
            // only digits and perhaps a minus sign.
            string where = "functiontag = '" + EscapeLiteral(functionTag) + "' and  Acaa_Num = '" + accountNum + "' and Version = '" + version.ToString() + "' and TaskID='" + EscapeLiteral(taskId) + "'";
            loginRest.Warn("isLoginWhere:" + where);
            // True when at least one usage row matches the function, account, version and task.
            // The user is not part of the filter, so a row held by anyone counts.
            return (UseFunctionLogCacheManager.GetCount(where) > 0);
        }

        /// <summary>
        /// 检查当前用户是否是功能的使用用户（不包括账套ID）
        /// </summary>
        /// <param name="accountNum">账套编号</param>
        /// <param name="userName">用户名</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="version">版本类型</param>
        /// <returns></returns>
        public bool CheckUserUseFunction(string accountNum, string userName, string functionTag, VersionTypeEnum version)
        {
            // Unlike IsLogined, the account number is used as given rather than converted to an
            // integer, so it must already match the stored Acaa_Num text.
            return (UseFunctionLogCacheManager.GetCount("userName = '" + EscapeLiteral(userName) + "' and Acaa_Num = '" + EscapeLiteral(accountNum) + "' and functiontag = '" + EscapeLiteral(functionTag) + "' and Version = '" + version.ToString() + "'") > 0);
        }

        /// <summary>
        /// 检查当前用户和组织是否是功能的使用用户（不包括账套ID）
        /// </summary>
        /// <param name="accountNum">账套编号</param>
        /// <param name="userName">用户名</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="version">版本类型</param>
        /// <returns></returns>
        public bool CheckOrganUserUseFunction(string accountNum, string userName, string functionTag, VersionTypeEnum version, string idMarketingOrgan)
        {
            // Adds the marketing organ to the filter as a quoted literal, so the same user on the
            // same function in a different organ does not count.
            return (UseFunctionLogCacheManager.GetCount("userName = '" + EscapeLiteral(userName) + "' and Acaa_Num = '" + EscapeLiteral(accountNum) + "' and functiontag = '" + EscapeLiteral(functionTag) + "' and Version = '" + version.ToString() + "' and idMarketingOrgan ='" + EscapeLiteral(idMarketingOrgan) + "'") > 0);
        }

        /// <summary>
        /// 检查当前客户端是否是指定用户登录的
        /// </summary>
        /// <param name="accountNum">账套编号</param>
        /// <param name="userName">用户名</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="taskID">任务ID</param>
        /// <param name="version">版本信息</param>
        /// <returns></returns>
        public bool CheckUserUseFunction(string accountNum, string userName, string functionTag, string taskID, VersionTypeEnum version)
        {
            // Narrows the user check to one task, so the same user on the same function under
            // another TaskID returns false.
            return (UseFunctionLogCacheManager.GetCount("userName = '" + EscapeLiteral(userName) + "' and  Acaa_Num = '" + EscapeLiteral(accountNum) + "' and functiontag = '" + EscapeLiteral(functionTag) + "' and TaskID = '" + EscapeLiteral(taskID) + "' and Version = '" + version.ToString() + "'") > 0);
        }

        /// <summary>
        /// 检查当前功能是否登录，支持按客户端分类（给审批报表使用）
        /// </summary>
        /// <param name="accountNum">账套编号</param>
        /// <param name="userName">用户名</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="taskID">任务ID</param>
        /// <param name="version">版本信息</param>
        /// <param name="clientType">客户端类型 0：Web 1：移动端 2:Pad</param>
        /// <returns></returns>
        public bool CheckUserUseFunctionFromClientType(string accountNum, string userName, string functionTag, string taskID, VersionTypeEnum version, string clientType)
        {
            // Adds the client type to the task-level filter, so one user's use of a function is
            // counted separately for each client kind.
            return (UseFunctionLogCacheManager.GetCount("userName = '" + EscapeLiteral(userName) + "' and  Acaa_Num = '" + EscapeLiteral(accountNum) + "' and functiontag = '" + EscapeLiteral(functionTag) + "' and TaskID = '" + EscapeLiteral(taskID) + "' and Version = '" + version.ToString() + "' and ClientType='" + EscapeLiteral(clientType) + "' ") > 0);
        }

        /// <summary>
        /// 检查移动端用户是否登录(系统登录使用)
        /// </summary>
        /// <param name="accountNum">账套编号</param>
        /// <param name="userId">用户ID</param>
        /// <returns></returns>
        public bool CheckUserIsLogined(string accountNum, string userId)
        {
            // Matches any of the four listed tags or any tag beginning with AppKey. There is no
            // version condition, so a row in any version for this account and user counts.
            return (UseFunctionLogCacheManager.GetCount("Acaa_Num = '" + EscapeLiteral(accountNum) + "' and userid = '" + EscapeLiteral(userId) + "' and (FunctionTag  in('SYS11001','MBL11001','PAD11001','PDA11001') or FunctionTag like 'AppKey%') ") > 0);
        }

        /// <summary>
        /// 判断功能是否被其他人使用
        /// </summary>
        /// <param name="accountNum">账套ID</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="userid">当前用户ID</param>
        /// <exclude />
        /// <returns></returns>
        public MutexMsgInfo CheckFunction(string accountNum, string userid, string functionTag, VersionTypeEnum version)
        {
            // Looks only at rows of other users on the same function, account and version, ordered
            // by begintime, so the current user's own rows never block.
            DataRow[] dr = UseFunctionLogCacheManager.GetDataRows("userid <> '" + EscapeLiteral(userid) + "' and Acaa_Num = '" + EscapeLiteral(accountNum) + "' and functiontag = '" + EscapeLiteral(functionTag) + "' and Version = '" + version.ToString() + "'", "begintime");
            // An empty result means no other user holds the function, and null is returned;
            // callers must test for null rather than for an empty object.
            if (dr.Length > 0)
            {
                MutexMsgInfo mmInfo = new MutexMsgInfo();
                // Only the first row is reported, even when several users hold the function.
                DataRow workingDr = dr[0];
                mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                mmInfo.FunctionName = Convert.ToString(workingDr["functionname"]);
                // MutexType 2 is set here although the match is on a single function; ClientType
                // and Description are not filled on this path.
                mmInfo.MutexType = 2;
                mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                return mmInfo;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 判断用户是否被其他人使用
        /// </summary>
        /// <param name="accountNum">账套</param>
        /// <param name="userid">用户ID</param>
        /// <param name="version">版本类型</param>
        /// <returns></returns>
        public MutexMsgInfo CheckUserFunction(string accountNum, string userid, VersionTypeEnum version)
        {
            // Same as CheckFunction but without the function condition: any row from another user
            // in this account and version is reported, whatever function it belongs to.
            DataRow[] dr = UseFunctionLogCacheManager.GetDataRows("userid <> '" + EscapeLiteral(userid) + "' and Acaa_Num = '" + EscapeLiteral(accountNum) + "' and  Version = '" + version.ToString() + "'", "begintime");
            if (dr.Length > 0)
            {
                MutexMsgInfo mmInfo = new MutexMsgInfo();
                DataRow workingDr = dr[0];
                mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                mmInfo.FunctionName = Convert.ToString(workingDr["functionname"]);
                mmInfo.MutexType = 2;
                mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                return mmInfo;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 判断是否互斥
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="functionTag"></param>
        /// <exclude />
        /// <returns></returns>
        public MutexMsgInfo IsMutex(string url, string dataSource, string acaaNum, string functionTag, TaskState state, string description, out bool isMutex)
        {
            // Normalizes the account number as in IsLogined, so the stored Acaa_Num and every
            // later filter use the digits form; bad input throws before any check runs.
            acaaNum = Convert.ToInt32(acaaNum).ToString();

            // The user comes from the request context. When it is absent or not a UserInfo, no
            // check runs and the method reports no conflict with an empty MutexMsgInfo.
            UserInfo currUser = TPContext.Current.User as UserInfo;

            if (currUser != null)
            {
                //建立互斥关系
                MutexMsgInfo mmInfo = FunctionMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);

                // The remaining checks run in the order account, account inner, system, and each
                // returns at once on conflict. A later check is reached only when every earlier
                // one passed, so reordering them would change which MutexType a caller sees.
                if (!isMutex)
                {
                    UseFunctionLogBE ufLogBE = new UseFunctionLogBE();

                    //帐套的互斥关系（有些帐套下是不能操作的，有些是可以操作的）
                    mmInfo = this.AccountMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    // An account-level conflict is returned before any usage record is written.
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立帐套内部的互斥
                    mmInfo = this.AccountInnerMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立系统互斥关系
                    mmInfo = this.SystemMutex(dataSource, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    // All four checks passed, so a usage record is written, and later checks by
                    // other sessions find this user as the holder.
                    EAP_UseFunctionLogDTO ufLog = new EAP_UseFunctionLogDTO();
                    // Each record gets a fresh GUID string as its key, so repeated entries by the
                    // same user are kept as separate records.
                    ufLog.UseLogID = Guid.NewGuid().ToString();
                    ufLog.UserID = currUser.UserID;
                    ufLog.UserName = currUser.UserName;
                    ufLog.PersonName = currUser.PersonName;
                    // The stored URL is cut to at most 800 characters; the url argument must not
                    // be null here.
                    ufLog.Url = LimitUrlLength(url);
                    ufLog.HostAddress = currUser.WebClientIP;
                    ufLog.HostName = currUser.MachineName;
                    ufLog.FunctionName = this.GetFunctionName(dataSource, functionTag);
                    ufLog.State = state;
                    ufLog.Description = description;
                    ufLog.Acaa_Num = acaaNum;
                    ufLog.FunctionTag = functionTag;
                    ufLog.Version = currUser.VersionType;
                    // This overload takes the task ID from the URL; the overload with a taskID
                    // parameter stores the given value instead.
                    ufLog.TaskID = URLHelp.GetTaskIDByUrl(url);

                    // The record is written only after every check, so a rejected request leaves
                    // no usage row behind.
                    ufLogBE.AddLog(ufLog);

                    // isMutex is already false from SystemMutex; the returned object is that
                    // check's non-conflict result, which carries no holder fields.
                    isMutex = false;
                    return mmInfo;
                }
                else
                {
                    return mmInfo;
                }
            }

            isMutex = false;
            return new MutexMsgInfo();
        }

        /// <summary>
        /// 判断是否互斥
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="functionTag"></param>
        /// <exclude />
        /// <returns></returns>
        public MutexMsgInfo IsMutex(string url, string dataSource, string acaaNum, string functionTag, TaskState state,string description,string taskID, out bool isMutex)
        {
            acaaNum = Convert.ToInt32(acaaNum).ToString();

            UserInfo currUser = TPContext.Current.User as UserInfo;

            if (currUser != null)
            {
                //建立互斥关系
                MutexMsgInfo mmInfo = FunctionMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                // For the two simulate users, this call sets isMutex when its own query finds a
                // conflict, and a function-level conflict found just above is kept, while
                // mmInfo still holds the function-level info. For any other user it leaves isMutex
                // as it was. It throws SessionException when the user is not logged in.
                SpecialUserIsMutex(dataSource, currUser, ref isMutex);
                // In the special-user case the object returned below is the function-level result,
                // which may be null or a holder-less type-1 object when FunctionMutex itself found
                // nothing.
                if (!isMutex)
                {
                    UseFunctionLogBE ufLogBE = new UseFunctionLogBE();

                    //帐套的互斥关系（有些帐套下是不能操作的，有些是可以操作的）
                    mmInfo = this.AccountMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立帐套内部的互斥
                    mmInfo = this.AccountInnerMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立系统互斥关系
                    mmInfo = this.SystemMutex(dataSource, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    EAP_UseFunctionLogDTO ufLog = new EAP_UseFunctionLogDTO();

                    ufLog.UseLogID = Guid.NewGuid().ToString();
                    ufLog.UserID = currUser.UserID;
                    ufLog.UserName = currUser.UserName;
                    ufLog.PersonName = currUser.PersonName;
                    ufLog.Url = LimitUrlLength(url);
                    ufLog.HostAddress = currUser.WebClientIP;
                    ufLog.HostName = currUser.MachineName;
                    ufLog.FunctionName = this.GetFunctionName(dataSource, functionTag);
                    // When the function cache gives no name, the text before the first slash of
                    // description is used: "Sales/Order entry" gives "Sales", and a description
                    // with no slash is used whole.
                    if (string.IsNullOrWhiteSpace(ufLog.FunctionName) && !string.IsNullOrWhiteSpace(description))
                        ufLog.FunctionName = description.Split('/')[0];
                    ufLog.State = state;
                    ufLog.Description = description;
                    ufLog.Acaa_Num = acaaNum;
                    ufLog.FunctionTag = functionTag;
                    ufLog.Version = currUser.VersionType;
                    // The caller's task ID is stored as given, not parsed from the URL.
                    ufLog.TaskID = taskID;
                    ufLogBE.AddLog(ufLog);
                    isMutex = false;
                    return mmInfo;
                }
                else
                {
                    return mmInfo;
                }
            }

            isMutex = false;
            return new MutexMsgInfo();
        }

        /// <summary>
        /// Only the two simulate user names get an extra check. Its filter spans every account in
        /// the version and does not leave out the caller's own rows, so any existing row for either
        /// name on the fixed tag counts, including one from the same user.
        /// </summary>
        private void SpecialUserIsMutex(string dataSource, UserInfo userInfo, ref bool isMutex)
        {
            if (userInfo == null || !userInfo.IsLogin)
            {
                throw new SessionException();
            }

            if (userInfo.UserName != "lanmeriasimulateuser" && userInfo.UserName != "lanmeriasimulateposuser")
            {
                return;
            }

            MutexMsgInfo mmInfo = new MutexMsgInfo();

            mmInfo.MutexType = 1;
            string functionTag = "SYS11001";
            // The fixed tag is inserted without escaping, and the version formats as the enum
            // member name; no account or task condition is applied.
            string where = string.Format("functiontag in ('{0}') and userName in('lanmeriasimulateuser','lanmeriasimulateposuser') and Version = '{1}'", functionTag, userInfo.VersionType);
            bool specialMutex;
            // A non-null result means at least one matching row exists, and that alone is what
            // raises the caller's flag.
            mmInfo = GetMutexMessageAsFunction(where, functionTag, out specialMutex);

            if (mmInfo != null)
            {
                isMutex = true;
            }
        }

        /// <summary>
        /// 功能运行时的互斥判断 .
        /// </summary>
        /// <param name="dataSource">数据连接字符串</param>
        /// <param name="userInfo">用户DTO</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns></returns>
        /// <exclude/>
        public MutexMsgInfo IsMutex(string dataSource, UserInfo userInfo, string taskID, string functionTag, out bool isMutex)
        {
            // Unlike the context-based overloads, this one takes the user explicitly and throws
            // SessionException when it is missing or logged out, instead of reporting no conflict.
            if (userInfo != null && userInfo.IsLogin)
            {
                // The account number is taken from the user as stored, without the integer
                // normalization the URL overloads apply.
                string acaaNum = userInfo.AccountNum;
                //建立互斥关系
                MutexMsgInfo mmInfo = GetFunctionMutex(dataSource, userInfo, taskID, functionTag, out isMutex);
                // No usage record is written on this path; the SystemMutex result is returned
                // whether or not it found a conflict, and isMutex tells which.
                if (!isMutex)
                {
                    //帐套的互斥关系（有些帐套下是不能操作的，有些是可以操作的）
                    mmInfo = this.AccountMutex(dataSource, acaaNum, userInfo.UserID, functionTag, userInfo.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立帐套内部的互斥
                    mmInfo = this.AccountInnerMutex(dataSource, acaaNum, userInfo.UserID, functionTag, userInfo.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立系统互斥关系
                    mmInfo = this.SystemMutex(dataSource, functionTag, userInfo.VersionType, out isMutex);
                }
                // On a function-level conflict mmInfo is the GetFunctionMutex result; otherwise it
                // is the result of the last check that ran.
                return mmInfo;
            }

            throw new SessionException();
        }

        /// <summary>
        /// 判断是否互斥 .
        /// </summary>
        /// <param name="dataSource">数据连接字符串</param>
        /// <param name="acaaNum">帐套编码</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns></returns>
        /// <exclude/>
        public MutexMsgInfo IsMutex(string dataSource, string acaaNum, string taskID, string functionTag, out bool isMutex)
        {
            // Check-only variant: the same order of checks as the URL overloads, but it never
            // writes a usage record and uses acaaNum exactly as passed.
            UserInfo currUser = TPContext.Current.User as UserInfo;

            if (currUser != null)
            {
                //建立互斥关系
                MutexMsgInfo mmInfo = FunctionMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                if (!isMutex)
                {
                    UseFunctionLogBE usefuncbe = new UseFunctionLogBE();

                    //帐套的互斥关系（有些帐套下是不能操作的，有些是可以操作的）
                    mmInfo = this.AccountMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立帐套内部的互斥
                    mmInfo = this.AccountInnerMutex(dataSource, acaaNum, currUser.UserID, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    //建立系统互斥关系
                    mmInfo = this.SystemMutex(dataSource, functionTag, currUser.VersionType, out isMutex);
                    if (isMutex)
                    {
                        return mmInfo;
                    }

                    isMutex = false;
                    return mmInfo;
                }
                else
                {
                    return mmInfo;
                }
            }

            isMutex = false;
            return new MutexMsgInfo();
        }

        /// <summary>
        /// 注册系统功能互斥
        /// </summary>
        /// <param name="dataSource">数据链接ID</param>
        /// <param name="accountNum">帐套编码</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns>返回互斥信息</returns>
        public MutexMsgInfo RegisterSystemMutex(string dataSource, string accountNum, string functionTag, VersionTypeEnum version, out bool isMutex)
        {
            // Only the system-level check runs here; function, account and organ relations are not
            // consulted for this registration.
            MutexMsgInfo mmInfo = this.SystemMutex(dataSource, functionTag, version, out isMutex);

            // When the check passes, the function is recorded under a fixed administrator
            // identity, the loopback address and host name Server, so it blocks later checks like
            // a user's entry would. The person name and description come from resource entries.
            if (!isMutex)
            {
                UseFunctionLogBE ufLogBE = new UseFunctionLogBE();

                EAP_UseFunctionLogDTO ufLog = new EAP_UseFunctionLogDTO();
                ufLog.UseLogID = Guid.NewGuid().ToString();
                ufLog.UserID = "CAAEEC9F-F556-4AC8-A6B8-752703C7BB64";
                ufLog.UserName = "Admin";
                ufLog.PersonName = ResourceHelper.GetResourceValue("Account","Account1098");
                ufLog.Url = string.Empty;
                ufLog.HostAddress = "127.0.0.1";
                ufLog.HostName = "Server";
                ufLog.FunctionName = GetFunctionName(dataSource, functionTag);
                // These records get TaskState.Exception, and neither a URL nor a task ID is
                // stored.
                ufLog.State = TaskState.Exception;
                ufLog.Description = ResourceHelper.GetResourceValue("Account","Account1099");
                ufLog.Acaa_Num = accountNum;
                ufLog.FunctionTag = functionTag;
                ufLog.Version = version;

                ufLogBE.AddLog(ufLog);

                isMutex = false;
            }

            // mmInfo is the SystemMutex result in both cases; on conflict it names the holder and
            // no record was written.
            return mmInfo;
        }

        /// <summary>
        /// 获取指定功能的名称
        /// </summary>
        /// <param name="dataSource">数据库ID</param>
        /// <param name="FunctionTag">功能标识</param>
        /// <returns>功能名称</returns>
        private string GetFunctionName(string dataSource, string FunctionTag)
        {
            // Appending string.Empty turns null into an empty string, so both null and empty tags
            // return an empty name without calling the cache.
            if (FunctionTag + string.Empty != string.Empty)
            {
                return FunctionCacheManager.GetDesc(dataSource, FunctionTag);
            }
            return "";
        }

        /// <summary>
        /// 根据查询条件获取MutexMsgInfo
        /// </summary>
        /// <param name="strWhere">查询条件</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns>MutexMsgInfo</returns>
        private MutexMsgInfo GetMutexMessageAsFunction(string strWhere, string functionTag, out bool isMutex)
        {
            // Defaults to no conflict; only a found row sets it to true.
            isMutex = false;
            try
            {
                // Rows come ordered by begintime, and only the first is reported.
                DataRow[] drs = UseFunctionLogCacheManager.GetDataRows(strWhere, "begintime");
                if (drs.Length > 0)
                {
                    DataRow workingDr = drs[0];
                    // Records the holder's tag, host, user, client type and description, while
                    // RegFunctionTag keeps the requested tag so a message can show both.
                    // FunctionName is filled later by GetFunctionName.
                    MutexMsgInfo mmInfo = new MutexMsgInfo();
                    mmInfo.MutexType = 1;
                    mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                    mmInfo.MutexType = 1;
                    mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                    mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                    mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                    mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                    mmInfo.Description = Convert.ToString(workingDr["Description"]);
                    isMutex = true;
                    mmInfo.RegFunctionTag = functionTag;
                    return mmInfo;
                }
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying only the message, so callers see neither
                // the original exception type nor its stack.
                throw new Exception(ex.Message);
            }

            // Null, not an empty object, signals that no row matched; FunctionMutex and
            // GetFunctionMutex pass that null straight to their callers.
            return null;
        }

        /// <summary>
        /// 建立功能的互斥关系
        /// </summary>
        private MutexMsgInfo FunctionMutex(string dataSource, string acaaNum, string userID, string functionTag, VersionTypeEnum version, out bool isMutex)
        {
            // isMutex starts false and mmInfo starts as an empty type-1 object, which is what is
            // returned when no relation is configured for the tag.
            isMutex = false;
            MutexMsgInfo mmInfo = new MutexMsgInfo();
            mmInfo.MutexType = 1;
            // The relation text goes inside in ('...') without escaping, so a value such as
            // "F1','F2" yields in ('F1','F2') and matches either tag.
            string functionMutex = MutexContentCacheManager.GetFunctionMutexRelation(dataSource, functionTag);

            if (string.IsNullOrEmpty(functionMutex))
            {
                return mmInfo;
            }
            // The filter has no user condition, so a row from the current user on a related tag
            // also counts as a conflict.
            string strWhere = string.Format("functiontag in ('{0}') and acaa_num = '{1}' and Version = '{2}'", functionMutex, EscapeLiteral(acaaNum), version);
            mmInfo = GetMutexMessageAsFunction(strWhere, functionTag, out isMutex);

            if (mmInfo == null)
            {
                // A null here means a relation exists but no row holds a related tag; isMutex is
                // false.
                return mmInfo;
            }

            // Fills FunctionName for the holder's tag and RegFunctionName for the requested tag
            // from the function cache.
            this.GetFunctionName(dataSource, ref mmInfo);

            return mmInfo;
        }

        /// <summary>
        /// 建立功能的互斥关系(考虑任务ID)
        /// </summary>
        private MutexMsgInfo FunctionMutex(string dataSource, string acaaNum, string userID, string functionTag, VersionTypeEnum version, string taskID, out bool isMutex)
        {
            // Same as the FunctionMutex above with an extra TaskID condition, so only holders
            // under the same task conflict.
            isMutex = false;
            MutexMsgInfo mmInfo = new MutexMsgInfo();
            mmInfo.MutexType = 1;
            string functionMutex = MutexContentCacheManager.GetFunctionMutexRelation(dataSource, functionTag);

            if (string.IsNullOrEmpty(functionMutex))
            {
                return mmInfo;
            }
            string strWhere = string.Format("functiontag in ('{0}') and acaa_num = '{1}' and Version = '{2}' and taskID='{3}'", functionMutex, EscapeLiteral(acaaNum), version, EscapeLiteral(taskID));
            mmInfo = GetMutexMessageAsFunction(strWhere, functionTag, out isMutex);

            if (mmInfo == null)
            {
                return mmInfo;
            }

            this.GetFunctionName(dataSource, ref mmInfo);

            return mmInfo;
        }

        /// <summary>
        /// 建立功能的互斥关系
        /// </summary>
        /// <param name="dataSource">链接字符串</param>
        /// <param name="userInfo">当前用户</param>
        /// <param name="taskID">任务ID</param>
        /// <param name="functionTag">功能标识</param>
        /// <param name="isMutex">是否互斥</param>
        /// <returns>功能的互斥信息</returns>
        private MutexMsgInfo GetFunctionMutex(string dataSource, UserInfo userInfo, string taskID, string functionTag, out bool isMutex)
        {
            // Validates the session first, so callers get SessionException before any cache is
            // read.
            if (userInfo == null || !userInfo.IsLogin)
            {
                throw new SessionException();
            }
            isMutex = false;
            MutexMsgInfo mmInfo = new MutexMsgInfo();
            // Type 1 is preset, so the result when no relation exists still reads as a
            // function-level object.
            mmInfo.MutexType = 1;
            string functionMutex = MutexContentCacheManager.GetFunctionMutexRelation(dataSource, functionTag);

            if (string.IsNullOrEmpty(functionMutex))
            {
                return mmInfo;
            }
            //互斥时是根据账套ID和版本进行判断的所以不用传递其他参数
            string strWhere = string.Format("functiontag in ('{0}') and acaa_num = '{1}' and Version = '{2}'", functionMutex, EscapeLiteral(userInfo.AccountNum), userInfo.VersionType);
            mmInfo = GetMutexMessageAsFunction(strWhere, functionTag, out isMutex);

            if (mmInfo == null)
            {
                return mmInfo;
            }

            this.GetFunctionName(dataSource, ref mmInfo);

            return mmInfo;
        }

        /// <summary>
        /// 重新设置互斥信息中的状态名称
        /// </summary>
        private void GetFunctionName(string dataSource, ref MutexMsgInfo mmInfo)
        {
            // Each name is looked up only when its tag is non-empty; a null tag becomes empty
            // through the concatenation and is skipped too.
            if (mmInfo.FunctionTag + string.Empty != string.Empty)
            {
                mmInfo.FunctionName = FunctionCacheManager.GetDesc(dataSource, mmInfo.FunctionTag);
            }
            if (mmInfo.RegFunctionTag + string.Empty != string.Empty)
            {
                mmInfo.RegFunctionName = FunctionCacheManager.GetDesc(dataSource, mmInfo.RegFunctionTag);
            }
        }

        /// <summary>
        /// 建立账套的互斥关系
        /// </summary>
        private MutexMsgInfo AccountMutex(string dataSource, string acaaNum, string userID, string functionTag, VersionTypeEnum version, out bool isMutex)
        {
            // Account-level check. isMutex starts false, and an absent relation list returns a
            // type-2 object without RegFunctionTag or names.
            isMutex = false;
            MutexMsgInfo mmInfo = new MutexMsgInfo();
            mmInfo.MutexType = 2;
            string strFunc = MutexContentCacheManager.GetAccountMutexRelation(dataSource);
            if (strFunc == null)
            {
                return mmInfo;
            }
            // Splits the quoted list into tags: "F1','F2" becomes "F1,F2" and then ["F1","F2"].
            // The in ('...') filters below use the unsplit text.
            string[] functions = strFunc.Replace("','", ",").Split(',');
            try
            {
                // isListed records whether the requested tag itself belongs to the account-mutex
                // list, which decides which of the two queries runs.
                bool isListed = false;
                if (functions.Length > 0)
                {
                    foreach (string func in functions)
                    {
                        if (functionTag == func)
                        {
                            isListed = true;
                            break;
                        }
                    }
                }
                // A tag outside the list conflicts only with a listed function held in this
                // account and version, by any user including the caller.
                if (!isListed)
                {
                    try
                    {
                        DataRow[] drs = UseFunctionLogCacheManager.GetDataRows("functiontag in ('" + strFunc + "') and acaa_num = '" + EscapeLiteral(acaaNum) + "' and   Version = '" + version.ToString() + "'", "begintime");
                        if (drs.Length > 0)
                        {
                            DataRow workingDr = drs[0];
                            mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                            mmInfo.MutexType = 2;
                            mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                            mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                            mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                            mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                            mmInfo.Description = Convert.ToString(workingDr["Description"]);
                            isMutex = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }

                }
                else
                {
                    // A listed tag needs the account to be otherwise idle: any usage row in this
                    // account and version, whatever its function, blocks it. ClientType and
                    // Description are not filled on this branch.
                    try
                    {
                        DataRow[] drs = UseFunctionLogCacheManager.GetDataRows("acaa_num = '" + EscapeLiteral(acaaNum) + "' and Version = '" + version.ToString() + "'", "begintime");
                        if (drs.Length > 0)
                        {
                            DataRow workingDr = drs[0];
                            mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                            mmInfo.MutexType = 2;
                            mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                            mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                            mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                            isMutex = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }

                }
            }
            catch (Exception ex)
            {
                // The outer catch also rethrows as a plain Exception, so an exception from an
                // inner catch is wrapped twice and keeps only its message.
                throw new Exception(ex.Message);
            }
            /*记录建立互斥关系时的信息*/
            mmInfo.RegFunctionTag = functionTag;
            // Names are resolved after RegFunctionTag is set, so the caller can show the requested
            // function's name even when no conflict was found.
            this.GetFunctionName(dataSource, ref mmInfo);

            return mmInfo;
        }

        /// <summary>
        /// 建立账套内部的互斥关系
        /// </summary>
        private MutexMsgInfo AccountInnerMutex(string dataSource, string acaaNum, string userID, string functionTag, VersionTypeEnum version, out bool isMutex)
        {
            isMutex = false;
            // The current user is read from the request context and is used only in the organ
            // branch, for the ID of the current marketing organ.
            UserInfo currUser = TPContext.Current.User as UserInfo;
            MutexMsgInfo mmInfo = new MutexMsgInfo();
            // Multi-organ mode is read from the account service on every call, before it is known
            // whether the organ branch will be reached.
            bool isOraginOrMutex = ServiceFactory.getService<IAccountService>().IsMultiOrgan();
            // Rows whose tag is in this list do not block the function at account level; a null or
            // empty list skips both the account-inner and the organ checks.
            string accountInnerMutexFunctionKey = MutexContentCacheManager.GetAccountInnerMutexRelation(dataSource, functionTag);

            if (!string.IsNullOrEmpty(accountInnerMutexFunctionKey))
            {


                try
                {
                    // Any row in this account and version whose tag lies outside the list is a
                    // type-3 conflict, and the current user's own rows are included.
                    DataRow[] drs = UseFunctionLogCacheManager.GetDataRows("functiontag not in ('" + accountInnerMutexFunctionKey + "') and  acaa_num = '" + EscapeLiteral(acaaNum) + "' and  Version = '" + version.ToString() + "'", "begintime");
                    if (drs.Length > 0)
                    {
                        DataRow workingDr = drs[0];
                        mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                        mmInfo.MutexType = 3;
                        mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                        mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                        mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                        mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                        mmInfo.Description = Convert.ToString(workingDr["Description"]);
                        isMutex = true;
                    }
                    else if (isOraginOrMutex && //启用多组织的情况下再判断组织内部的互斥关系
                        !string.IsNullOrEmpty(MutexContentCacheManager.GetOrganMutexRelation(dataSource, functionTag))) //功能被设置组织内部互斥
                    {
                        // Runs only when no type-3 conflict was found: among rows with a listed
                        // tag, one from the current user's marketing organ is a type-5 conflict.
                        // The organ ID is inserted unquoted, so it is compared as a value, not a
                        // text literal.
                        DataRow[] drsOrgan = UseFunctionLogCacheManager.GetDataRows("functiontag in ('" + accountInnerMutexFunctionKey + "') and  acaa_num = '" + EscapeLiteral(acaaNum) + "' and  Version = '" + version.ToString() + "' and idMarketingOrgan= " + currUser.CurrentMarketOrg.ID?.ToString() + " ", "begintime");
                        if (drsOrgan.Length > 0)
                        {
                            DataRow workingDr = drsOrgan[0];
                            mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                            mmInfo.MutexType = 5;
                            mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                            mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                            mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                            mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                            mmInfo.Description = Convert.ToString(workingDr["Description"]);
                            isMutex = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions, including one from the organ lookup, are rethrown as a plain
                    // Exception carrying only the message.
                    throw new Exception(ex.Message);
                }
            }

            /*记录建立互斥关系时的信息*/
            mmInfo.RegFunctionTag = functionTag;
            this.GetFunctionName(dataSource, ref mmInfo);

            return mmInfo;
        }

        /// <summary>
        /// 建立系统的互斥关系
        /// </summary>
        private MutexMsgInfo SystemMutex(string dataSource, string functionTag, VersionTypeEnum version, out bool isMutex)
        {
            // The system check spans all accounts; unlike the account checks there is no acaa_num
            // condition, only the version.
            isMutex = false;
            MutexMsgInfo mmInfo = new MutexMsgInfo();

            // A null relation returns an empty object with no MutexType and no RegFunctionTag set.
            string systemMutexKey = MutexContentCacheManager.GetSystemMutexRelation(dataSource);
            if (systemMutexKey == null)
            {
                return mmInfo;
            }

            // Same split as in AccountMutex: "S1','S2" becomes ["S1","S2"], used only to test
            // whether the requested tag is itself a system function.
            string[] functions = systemMutexKey.Replace("','", ",").Split(',');
            try
            {
                bool isListed = false;
                if (functions.Length > 0)
                {
                    foreach (string func in functions)
                    {
                        if (functionTag == func)
                        {
                            isListed = true;
                            break;
                        }
                    }
                }
                try
                {
                    // 不是系统运维了，则需要判断对应的系统作业和功能标识是否能使用
                    if (!isListed)
                    {
                        // 系统运维注册以后，在系统运维退出或者过期之前不能执行功能或者注册第二个系统作业 
                        DataRow[] drs = UseFunctionLogCacheManager.GetDataRows("functiontag in ('" + systemMutexKey + "') and Version = '" + version.ToString() + "'", "begintime");
                        // A hit means a listed system function is held somewhere in this version,
                        // in any account; it is reported as type 4.
                        if (drs.Length > 0)
                        {
                            DataRow workingDr = drs[0];
                            mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                            mmInfo.MutexType = 4;
                            mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                            mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                            mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                            mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                            mmInfo.Description = Convert.ToString(workingDr["Description"]);
                            isMutex = true;
                        }
                    }
                    // 如果是系统运维则需要判断当前目标系统作业运行的功能是否能使用
                    else
                    {
                        // 系统运维注册以后，在系统运维退出或者过期之前不能执行功能或者注册第二个系统作业 
                        DataRow[] drs = UseFunctionLogCacheManager.GetDataRows("Version = '" + version.ToString() + "'", "begintime");
                        // For a listed system function any usage row in the version blocks it,
                        // including rows for ordinary functions in any account.
                        if (drs.Length > 0)
                        {
                            DataRow workingDr = drs[0];
                            mmInfo.FunctionTag = Convert.ToString(workingDr["functionTag"]);
                            mmInfo.MutexType = 4;
                            mmInfo.Site = Convert.ToString(workingDr["HostName"]);
                            mmInfo.UserID = Convert.ToString(workingDr["userid"]);
                            mmInfo.UserName = Convert.ToString(workingDr["PersonName"]);
                            mmInfo.ClientType = Convert.ToString(workingDr["ClientType"]);
                            mmInfo.Description = Convert.ToString(workingDr["Description"]);
                            isMutex = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            /*记录建立互斥关系时的信息*/
            mmInfo.RegFunctionTag = functionTag;
            // As in the other checks, names are filled after RegFunctionTag, so the returned
            // object describes the requested function on both outcomes.
            this.GetFunctionName(dataSource, ref mmInfo);
            return mmInfo;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted filter literal; for example
        /// a'b becomes a''b. Null is returned as null, and string concatenation then adds nothing
        /// for it.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps at most 800 characters: a 1000-character URL is stored as its first 800, and
        /// shorter ones are unchanged. oldUrl must not be null, because Length is read directly.
        /// </summary>
        private string LimitUrlLength(string oldUrl)
        {
            if (oldUrl.Length > 800)
                return oldUrl.Substring(0, 800);
            return oldUrl;
        }

        /// <summary>
        /// 刷新进程任务实时状态
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="state"></param>
        public void UpdateTaskState(string dsName, DTO.TaskState state)
        {
            Dal.DBSession dalSession = null;
            // The enum's numeric value is written into the SQL, not its name.
            int stateValue = Convert.ToInt32(state);
            // The lock time is in minutes and is negated for dateadd; with the 120 default, rows
            // that began more than 120 minutes ago are updated.
            int negateTime = -(GetTaskLockTime(dsName));
            // Only rows with client type '0' or the simulate POS user name are touched, so rows of
            // other client types keep their state.
            string sql = "update eap_mutex set [state]=" + stateValue.ToString() + " where" +
                        " (clientType='0' or userName='lanmeriasimulateposuser') and " +
                        " BeginTime< dateadd(MINUTE," + negateTime.ToString() + ",getdate())";
            try
            {
                // RecordDetail is given the same statement first and does nothing unless tracing
                // is at level 2 or above.
                RecordDetail(dsName, sql);
                // The session is closed in finally whether or not the update succeeds.
                dalSession = Dal.DBSessionFactory.getUserCtrlTranSession(dsName);
                dalSession.executeNonQuery(sql);
                log.Warn("UpdateTaskState:" + sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dalSession != null)
                {
                    dalSession.close();
                }
            }
        }
        /// <summary>
        /// Diagnostic helper: at tracing level 2 or above it logs the statement, runs it through
        /// findDataTable, and logs the row count and then each row's column values separated by
        /// spaces.
        /// </summary>
        void RecordDetail(string dsName, string sql)
        {
            if (ServerConstants.Tracing < 2)
            {
                return;
            }
            StringBuilder temp = new StringBuilder();
            Dal.DBSession detailSession = null;
            try
            {
                MutexBE.log.Warn("RecordDetail:" + sql);
                detailSession = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession(dsName);
                var me = detailSession.findDataTable(sql);
                if (me != null)
                {
                    MutexBE.log.Warn("RecordDetail_Count:" + me.Rows.Count.ToString());
                    foreach (DataRow data in me.Rows)
                    {
                        // The builder is cleared for every row, so each log line holds exactly one
                        // row.
                        temp.Clear();
                        for (int i = 0; i < me.Columns.Count; i++)
                        {
                            temp.Append(data[i].ToString() + " ");
                        }
                        MutexBE.log.Warn(temp.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so an error here does not reach the caller.
                MutexBE.log.Warn(ex.Message);
            }
            finally
            {
                if (detailSession != null)
                {
                    detailSession.close();
                }
            }
        }

        /// <summary>
        /// 获取任务的锁定时间
        /// </summary>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public int GetTaskLockTime(string dsName)
        {
            Dal.DBSession dalSession = null;
            // A null or empty data source name falls back to the center database.
            if (string.IsNullOrEmpty(dsName))
            {
                dsName = "uftcenter";
            }
            // 120 minutes is the fallback whenever no usable value is read.
            int lockTime = 120;
            try
            {
                string lockTimeSql = string.Empty;
                // ToLower makes the comparison case-insensitive, so "UFTCenter" also reads the
                // center table; any other name reads ScheduleLockTime from that database's
                // settings.
                if (dsName.ToLower() == "uftcenter")
                {
                    lockTimeSql = "select Locktime from Eap_TaskSetting ";
                }
                else
                {
                    lockTimeSql = "select value from eap_accInformation with(nolock) where name='ScheduleLockTime' ";
                }
                dalSession = Dal.DBSessionFactory.getUserCtrlTranSession(dsName);
                var reslut = dalSession.findValue(lockTimeSql);
                // If a value is returned but is not an integer, the 120 default is returned below.
                int parsedLockTime;
                if (reslut != null && int.TryParse(reslut.ToString(), out parsedLockTime))
                {
                    return parsedLockTime;
                }
            }
            catch (Exception)
            {
                // Any failure is logged and the 120-minute default returned; the session is still
                // closed in finally.
                MutexBE.log.Error("获取过期出现异常！");
                lockTime = 120;//默认过期时间120分钟
            }
            finally
            {
                if (dalSession != null)
                {
                    dalSession.close();
                }
            }
            return lockTime;
        }

        /// <summary>
        /// 清除过期的记录
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="expiredTime">过期时间，单位：小时</param>
        public void ClearExpiredMutex(string dsName, int expiredTime)
        {
            // Removes usage rows started at least expiredTime hours ago; with 24 the condition is
            // beginTime <= dateadd(hh, -24, getdate()). The unit here is hours, unlike the
            // minute-based lock time used in UpdateTaskState.
            UseFunctionLogCacheManager.Remove(" beginTime <= dateadd(hh, -" + expiredTime.ToString() + ", getdate())", dsName);
        }
    }

}
