/*
 * Static wrapper around one IMutexCacheManager, resolved once in the static constructor and shared
 * by every member, for recording, counting, querying and removing function-use log entries that
 * track concurrent usage. AddLog works out the product-line strings for a function tag, reads
 * purchase data cached in the session, may reject the entry when a site count limit is reached,
 * and only then writes to the cache. Where a method takes an account number, 0 or an empty string
 * passes a null account to the cache. The count, remove, clear, reset and refresh wrappers log
 * failures as warnings and return 0 or "", while the data table, row and field queries let
 * exceptions reach the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ufida.T.EAP.Mutex.BE
{
    using System;

    using Aop;
    using Aop.Server;
    using CommonInterface.SystemManagement;
    using DataStruct.Context;
    using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

    using Ufida.T.SM.Interface;
    using Ufida.T.EAP.Cache.Interface;
    using Ufida.T.SM.SecurityStrategy;
    using Ufida.T.EAP.ErrorInfo;
    using DTO;
    using Logging;

    /// <summary>
    /// 功能使用日志CacheManager
    /// </summary>
    public sealed class UseFunctionLogCacheManager
    {
        #region 属性
        /// <summary>
        /// log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("UseFunctionLogCacheManager");

        /// <summary>
        /// 缓存处理接口 
        /// </summary>
        private static IMutexCacheManager _cache;
        #endregion

        /// <summary>
        /// Lock object, taken only by GetDataTable(string); no other call to the shared cache is
        /// serialized through it.
        /// </summary>
        private static object _obj = new object();

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        static UseFunctionLogCacheManager()
        {
            // Runs once for the type, so every static member uses this single cache instance.
            _cache = ServiceFactory.getService<IMutexCacheManager>();
        }
        #endregion

        #region Private method
        /// <summary>
        /// Asks the ISystemRunTime service for the deployment type on each call; nothing is cached.
        /// </summary>
        private static DeploymentType GetDeployment()
        {
            ISystemRunTime iSys = ServiceFactory.getService<ISystemRunTime>();

            return iSys.GetDeploymentType();
        }

        /// <summary>
        /// True only when the deployment type is Cloud; every other type gives false.
        /// </summary>
        private static bool IsCloudDeployment()
        {
            DeploymentType devType = GetDeployment();
            if (devType == DeploymentType.Cloud)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Public method

        /// <summary>
        /// 重置缓存
        /// </summary>
        public static void ResetCache()
        {
            try
            {
                // A failed reset is logged as a warning and swallowed, so the caller cannot tell
                // it failed.
                _cache.Reset();
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
            }
        }

        #region 添加日志信息（含业务逻辑）
        /// <summary>
        /// 添加日志信息
        /// </summary>
        /// <param name="ufld">DTO</param>
        public static void AddLog(EAP_UseFunctionLogDTO ufld)
        {
            // Appending string.Empty turns a null FunctionTag into "", so the lookups always get a
            // non-null code.
            IList<ModelTypeEnum> funcModelTypes = FunctionModelRelation.GetModelClassTypesByFuncCode(ufld.FunctionTag + string.Empty);
            IList<string> funcProductTypes = FunctionModelRelation.GetModelClassTypesByFuncCode2App(ufld.FunctionTag + string.Empty);

            string modelClassType = string.Empty;

            // Fallback order: model class types first, then app product types, otherwise empty.
            if (funcModelTypes != null && funcModelTypes.Count > 0)
            {
                // string.Join on an enum list writes each value's name, so two types come out as
                // their names joined like "X,Y".
                modelClassType = string.Join(",", funcModelTypes);
            }
            else if (funcProductTypes != null && funcProductTypes.Count > 0)
            {
                modelClassType = string.Join(",", funcProductTypes);
            }
            else
            {
                modelClassType = string.Empty;
            }                        

            string serverName;
            // The server name is stored with the cache entry at the end of AddLog.
            serverName = ServerInfo.GetServerName();
            #region 更新功能使用日志缓存
            // A separate lookup by function; its comma-joined result becomes the second type
            // string handed to the cache, or "" when there are none.
            IList<ModelTypeEnum> funcModelTypes2 = FunctionModelRelation.GetModelTypesByFunction(ufld.FunctionTag + string.Empty);
            string modelClassType2 = string.Empty;
            if (funcModelTypes2 != null && funcModelTypes2.Count > 0)
            {
                modelClassType2 = string.Join(",", funcModelTypes2);
            }
            // Both lists are fetched again here; these fresh results drive the purchase branch
            // below.
            funcModelTypes = FunctionModelRelation.GetModelClassTypesByFuncCode(ufld.FunctionTag + string.Empty);
            funcProductTypes = FunctionModelRelation.GetModelClassTypesByFuncCode2App(ufld.FunctionTag + string.Empty);
            #endregion
            #region 现时站点增加逻辑
            // The first computed value is discarded; the purchase check below decides the
            // product-line string that is stored.
            modelClassType = string.Empty;
            // 是否购买判断
            #region 购买判断
            string isBuyInSession = string.Format("{0}_isBuy_{1}", TPContext.Current.User.UserID, string.Join("@", funcModelTypes2));
            string buyCountInSession = string.Format("{0}_BuyCount_{1}", TPContext.Current.User.UserID, string.Join("@", funcModelTypes2));
            // An explicit false in the session clears the product-line string; a missing key
            // (null) falls through to the same class-type, product-type, empty fallback used
            // earlier.
            if (TPContext.Current.Session[isBuyInSession] != null && (bool)TPContext.Current.Session[isBuyInSession] == false)
            {
                modelClassType = string.Empty;
            }
            else if (funcModelTypes != null && funcModelTypes.Count > 0)
            {
                modelClassType = string.Join(",", funcModelTypes);
            }
            else if (funcProductTypes != null && funcProductTypes.Count > 0)
            {
                modelClassType = string.Join(",", funcProductTypes);
            }
            else
            {
                modelClassType = string.Empty;
            }
            #endregion

            #region 现时站点判断
            int countBuy = 0;
            string modelTypeName = string.Empty;
            // The buy count is read only when the session flag is true. The stored string is split
            // on ':'; "Name:5" gives modelTypeName "Name" and countBuy 5. Any other number of
            // parts leaves countBuy at 0, which skips the limit check. A non-numeric count makes
            // int.Parse throw outside any try block.
            if (TPContext.Current.Session[isBuyInSession] != null && (bool)TPContext.Current.Session[isBuyInSession] == true)
            {
                string[] buyCounts = ((string)TPContext.Current.Session[buyCountInSession]).Split(':');
                if (buyCounts.Length == 2)
                {
                    modelTypeName = buyCounts[0];
                    countBuy = int.Parse(buyCounts[1]);
                }
            }
            // The current user's client type is copied onto the DTO before the limit check and the
            // cache write.
            IUser userTmp = (TPContext.Current.User as IUser);
            if (userTmp != null)
            {
                ufld.ClientType = userTmp.ClientType;
            }
            // The count is queried only when countBuy is positive, because && short-circuits. With
            // countBuy 5 and five entries already counted for this user, model type and version,
            // the check fails and the request is rejected. Cloud deployments and the YTSaas and
            // BePlus product lines are exempt. A failing count query returns 0 and so never
            // blocks.
            if (countBuy > 0 && GetCountByModelClassType(ufld.UserID, modelTypeName, ufld.Version) >= countBuy && ServerConstants.GetDeploymentType()!=DeploymentType.Cloud && 
                ServerConstants.GetProductlineType()!=ProductLine.YTSaas &&
                ServerConstants.GetProductlineType()!=ProductLine.BePlus)
            {
                // Underscores are removed from the model type name to build the message key, e.g.
                // "A_B" becomes "SysManage_AB". The throw happens outside the try block, so it
                // reaches the caller and nothing is added to the cache.
                throw new BusinessException("SysManage_SiteCount", "SysManage_" + modelTypeName.Replace("_", ""));
            }
            #endregion

            #endregion
            try
            {
                //客商通客户端，功能刷新会清空clientType，这样传值是为了解决这个问题
                if (ufld.ClientType == "0")
                {
                    if (ufld.UserName.ToLower() == "lanmeriasimulateuser" || ufld.UserName.ToLower() == "lanmeriasimulateposuser")
                    {
                        ufld.ClientType = "4";
                    }
                }
                // An Add failure is logged and swallowed, so AddLog still returns normally.
                _cache.Add(ufld, modelClassType, modelClassType2, serverName);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
            }
        }

        #endregion

        #region 移除日志信息
        /// <summary>
        /// 移除日志信息
        /// </summary>
        /// <param name="strWhere">查询条件</param>
        /// <param name="dsName">数据集名称</param>
        public static void Remove(string strWhere, string dsName)
        {
            IUser userTmp = (TPContext.Current.User as IUser);
            if (userTmp != null && string.IsNullOrEmpty(strWhere))
            {
                // An empty condition defaults to the current user's client type, with single
                // quotes doubled, e.g. O'x becomes ClientType='O''x'. With no current IUser, an
                // empty condition is passed on unchanged.
                strWhere = string.Format("ClientType='{0}'", (userTmp.ClientType + string.Empty).Replace("'", "''"));
            }

            IAccount account = ServiceFactory.getService<IAccount>();
            // The account is looked up by data set name outside the try block, so a failure here
            // reaches the caller.
            AccountStruct accStruct = account.GetAccountByDSName(dsName);
                
            try
            {
                _cache.Remove(strWhere, accStruct);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
            }
        }

        /// <summary>
        /// 移除日志信息
        /// </summary>
        /// <param name="strWhere">查询条件</param>
        /// <param name="cacc_num">帐套ID</param>
        public static int Remove(string strWhere, int cacc_num = 0)
        {
            IUser userTmp = (TPContext.Current.User as IUser);
            if (userTmp != null && string.IsNullOrEmpty(strWhere))
            {
                strWhere = string.Format("ClientType='{0}'", (userTmp.ClientType + string.Empty).Replace("'", "''"));
            }

            IAccount account = ServiceFactory.getService<IAccount>();
            AccountStruct accStruct = null;
            // The default cacc_num of 0 leaves the account null. The cache's removed count is
            // returned, or 0 when Remove throws.
            if (cacc_num != 0)
            {
                accStruct = account.GetAccountByAccNum(cacc_num.ToString());
            }

            try
            {
                return _cache.Remove(strWhere, accStruct);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }
        #endregion

        #region GetCount
        /// <summary>
        /// 获取并发数量
        /// </summary>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <returns>并发数量</returns>
        public static int GetCount(string strWhere)
        {
            try
            {
                // Returning 0 on failure means callers cannot tell an error from zero concurrent
                // use; the other count wrappers below behave the same way.
                return _cache.GetCount(strWhere);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }

        /// <summary>
        /// 获取某功能类型的并发数量
        /// </summary>
        /// <param name="functionCode">功能编码</param>
        /// <param name="version">版本</param>
        /// <returns>并发数量</returns>
        public static int GetCountByFunction(string functionCode,VersionTypeEnum version)
        {
            try
            {
                // The function code and version are passed straight to the cache's count by
                // function.
                return _cache.GetCountByFunction(functionCode, version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }

        /// <summary>
        /// 获取某产品线类型的并发数量
        /// </summary>
        /// <param name="modelClassType">产品线类型</param>
        /// <param name="version">版本</param>
        /// <returns>并发数量</returns>
        public static int GetCountByModelClassType(ModelTypeEnum modelClassType,VersionTypeEnum version)
        {
            try
            {
                // The enum is passed to the cache as its name via ToString.
                return _cache.GetCountByModelClassType(modelClassType.ToString(), version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }
        /// <summary>
        /// 获取某产品线某用户类型的并发数量
        /// </summary>
        /// <param name="modelClassType">产品线类型</param>
        /// <param name="userID">用户ID</param>
        /// <param name="version">版本</param>
        /// <returns>并发数量</returns>
        public static int GetCountByModelClassType(string userID,ModelTypeEnum modelClassType, VersionTypeEnum version)
        {
            try
            {
                // The account number comes from the current user cast to UserInfo. If the user is
                // not a UserInfo, the null access throws inside the try and the method returns 0.
                UserInfo user = (TPContext.Current.User as UserInfo);
                return _cache.GetCountByModelClassTypeN(userID, user.AccountNum, modelClassType.ToString(), version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }
        public static int GetCountByModelClassType(string userID, ModelTypeEnum modelClassType, List<ModelTypeEnum> modelTypes, VersionTypeEnum version)
        {
            try
            {
                UserInfo user = (TPContext.Current.User as UserInfo);
                // A null or empty model type list is sent as "", otherwise as the names joined
                // with commas.
                return _cache.GetCountByModelClassTypeN(userID, user.AccountNum, modelClassType.ToString(), (modelTypes==null ||modelTypes.Count==0)?string.Empty:string.Join(",",modelTypes), version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }


        /// <summary>
        /// 获取某产品线某用户类型的并发数量
        /// </summary>
        /// <param name="modelClassType">产品线类型</param>
        /// <param name="userID">用户ID</param>
        /// <param name="version">版本</param>
        /// <returns>并发数量</returns>
        public static int GetCountByModelClassType(string userID, string modelClassType, VersionTypeEnum version)
        {
            try
            {
                UserInfo user = (TPContext.Current.User as UserInfo);
                // Takes the model class type as a raw string; AddLog uses this overload with the
                // name split from the session buy count.
                return _cache.GetCountByModelClassTypeN(userID, user.AccountNum, modelClassType, version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }


        /// <summary>
        /// 获取使用了并发数的产品线的个数
        /// </summary>
        /// <returns></returns>
        public static int GetOccupiedCountByModelClassType(string userID, ModelTypeEnum modelClassType, VersionTypeEnum version)
        {
            try
            {
                UserInfo user = (TPContext.Current.User as UserInfo);
                // Scoped to the current user's account number, like the count overloads above;
                // returns 0 on any failure.
                return _cache.GetOccupiedCountByModelClassType(userID, user.AccountNum, modelClassType.ToString(), version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }
        #endregion

        #region GetID
        /// <summary>
        /// 获取任务ID
        /// </summary>
        /// <param name="strWhere">查询条件（必须通过全局唯一标识来进行查询）</param>
        /// <returns>任务ID</returns>
        public static string GetID(string strWhere)
        {
            try
            {
                // Returns "" on failure, the same value as when no task ID is found.
                return _cache.GetID(strWhere);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return "";
            }
        }
        #endregion

        #region GetDataRows

        public static DataRow[] GetDataRows(string strWhere, string sort)
        {
            // There is no try block here, so cache errors propagate. The rows are copied into an
            // array sized to the table, so an empty table gives an empty array.
            DataTable dt = _cache.GetDataTable(strWhere, sort);

            DataRow[] arr  = new DataRow[dt.Rows.Count];
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                arr[i] = dr;
                i++;
            }            

            return arr;
        }
        #endregion

        #region GetDataTable
        /// <summary>
        /// 获取并发数量列表
        /// </summary>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <returns>并发数量列表</returns>
        public static DataTable GetDataTable(string strWhere)
        {
            lock (_obj)
            {
                // This is the only call made while holding _obj.
                return _cache.GetDataTable(strWhere);
            }
        }
        /// <summary>
        /// 获取使用中的功能并发数量列表
        /// </summary>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <param name="cacc_num">帐套ID</param>
        /// <returns>并发数量列表</returns>
        public static DataTable GetDataTableExt(string strWhere, int  cacc_num)
        {
            IAccount account = ServiceFactory.getService<IAccount>();
            AccountStruct accStruct = null;
            // A zero account number sends a null account, leaving the account choice to the cache.
            if (cacc_num != 0)
            {
                accStruct = account.GetAccountByAccNum(cacc_num.ToString());
            }
            return _cache.GetDataTable(strWhere,accStruct);
        }
        /// <summary>
        /// 获取并发数量列表
        /// </summary>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <param name="sort">排序字段</param>
        /// <returns>并发数量列表</returns>
        public static DataTable GetDataTable(string strWhere, string sort)
        {
            // Delegates with account number 0, which passes a null account.
            return GetDataTableExt(strWhere, sort, 0);
        }

        public static DataTable GetDataTableExt(string strWhere, string sort, int caccNum)
        {
            IAccount account = ServiceFactory.getService<IAccount>();
            AccountStruct accStruct = null;
            if (caccNum != 0)
            {
                accStruct = account.GetAccountByAccNum(caccNum.ToString());
            }
            // Unlike the count methods, failures here are not caught.
            return _cache.GetDataTable(strWhere, sort,accStruct);
        }

        /// <summary>
        /// 获取并发数量列表
        /// </summary>
        /// <param name="isDistinct">查询列是否Distinct</param>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <returns>并发数量列表</returns>
        public static DataTable GetDataTable(IList<string> Columns, bool isDistinct, string strWhere, int cacc_num = 0)
        {
            IAccount account = ServiceFactory.getService<IAccount>();
            AccountStruct accStruct = null;
            if (cacc_num != 0)
            {
                // Same account rule as above: 0 means a null account is passed to the cache.
                accStruct = account.GetAccountByAccNum(cacc_num.ToString());
            }
            return _cache.GetDataTable(Columns, isDistinct, strWhere, accStruct);
        }
        #endregion

        #region GetFieldValue
        /// <summary>
        /// 获取列值
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="strWhere">查询条件(可以为空)</param>
        /// <returns>列值集合</returns>
        public static IList<string> GetFieldValue(string columnName, string strWhere)
        {
            // Passed straight through with no exception handling.
            return _cache.GetFieldValue(columnName, strWhere);
        }


        /// <summary>
        /// 清空所有异常登录数据
        /// </summary>
        /// <param name="lockTime">时间（分钟）</param>
        /// <param name="version">版本类型 1基础版 2高级版 4连销版 5标准版等标准版+ 2经典版和高级版属于一类 4连锁版属于一类 5标准版等标准版+ 和高级版属于一类 </param>
        public static int ClearAllException(int lockTime, string version)
        {
            // The empty account string passes the IsNullOrEmpty test below, so the cache receives
            // a null account.
            return ClearAllException(lockTime, version, "");
        }
        public static int ClearAllException(int lockTime, string version, string cacc_num)
        {
            try
            {
                IAccount account = ServiceFactory.getService<IAccount>();
                AccountStruct accStruct = null;
                if (!string.IsNullOrEmpty(cacc_num))
                {
                    accStruct = account.GetAccountByAccNum(cacc_num);
                }
                // Returns the number of entries the cache reports as cleared, or 0 when the
                // account lookup or the clear throws.
                return _cache.ClearAllException(lockTime, version, accStruct);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }

        /// <summary>
        /// 清空异常登录数据（不包括U8+的M、V,商贸版才需要根据版本清理数据）
        /// </summary>
        /// <param name="lockTime">时间（分钟）</param>
        /// <param name="version">版本类型 1基础版 2高级版 4连销版 5标准版等标准版+ 2经典版和高级版属于一类 4连锁版属于一类 5标准版等标准版+ 和高级版属于一类 </param>
        public static int ClearExceptionExceptMB(int lockTime, string version)
        {
            try
            {
                // Goes straight to the cache with no account argument; failures return 0.
                return _cache.ClearExceptionExceptMB(lockTime, version);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
                return 0;
            }
        }
        #endregion

        public static void RefreshTaskTime(string strWhere)
        {
            try
            {
                // Refresh failures are only logged, so a missed refresh is not reported to the
                // caller.
                _cache.RefreshTaskTime(strWhere);
            }
            catch (Exception exp)
            {
                log.Warn(exp.Message);
            }
        }
        #endregion        
    }
}
