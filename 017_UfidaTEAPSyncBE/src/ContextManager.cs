/*
 * Sets up a per-call user session in the current logical call context, so that data-access code
 * can run as a given account user, and tears it down on Dispose. The constructors resolve a
 * UserInfo and data source, either from their arguments or, by account number, from a static cache
 * filled from the account table. A new session id is then written to the c_u_i_d slot, and the
 * session gets the user, the data source and a MockContext flag. The service variant also opens a
 * SqlConnection with a transaction and stores it in the c_o_n_n_trans slot, which commitTrans,
 * rollBackTrans and FreeNamedDataSlot later read. Dispose puts back any session id that was active
 * before, so instances can nest inside using blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Security.Principal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Imp;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Aop.Transcation;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.CommonInterface.Utils;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Utils.Config;

namespace Ufida.T.EAP.Sync.BE
{
    /// <summary>
    /// 上下文管理器
    /// </summary>
    public sealed class ContextManager : IDisposable
    {

        /// <summary>
        /// Errors that RemoveMockContext, InitDSUserInfo and GetAccountAdministrator catch are
        /// written here instead of being rethrown.
        /// </summary>
        static ILog log = LogManager.GetLogger("ContextManager");

        /// <summary>
        /// 记录账套信息的字典
        /// </summary>
        private static Dictionary<int, UserInfo> dicUserInfo = new Dictionary<int, UserInfo>();
        /// <summary>
        /// 记录账套数据源的字典
        /// </summary>
        private static Dictionary<int, string> dicDsInfo = new Dictionary<int, string>();

        /// <summary>
        /// 账套信息的字典
        /// </summary>
        public static Dictionary<int, UserInfo> DicUserInfo
        {
            // Returns the shared static dictionary itself, not a copy; the account-number
            // constructor reads and fills this same instance under a lock on it.
            get { return dicUserInfo; }
        }

        /// <summary>
        /// 数据源的字典
        /// </summary>
        public static Dictionary<int, string> DicDsInfo
        {
            get { return dicDsInfo; }
        }

        private String dataSource;

        public string DataSource
        {
            get { return dataSource; }
            private set { dataSource = value; }
        }

        private UserInfo userContext;

        public UserInfo UserContext
        {
            get { return userContext; }
            private set { userContext = value; }
        }


        /// <summary>
        /// Id is the session id this instance wrote to c_u_i_d. It stays empty when isUseCurrent
        /// reused an existing session, so RemoveMockContext never matches it and leaves that
        /// session alone. oldId is the id that was active before, kept so it can be restored.
        /// </summary>
        private string Id = string.Empty;
        private string oldId = string.Empty;

        /// <summary>
        /// Both arguments are required. With isUseCurrent false a new session is always started;
        /// with true an existing session on the thread is reused.
        /// </summary>
        public ContextManager(UserInfo userInfo, string dsName, bool isUseCurrent)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            if (string.IsNullOrEmpty(dsName))
            {
                throw new ArgumentNullException("dsName");
            }

            this.userContext = userInfo;
            this.dataSource = dsName;

            CreateMockContext(isUseCurrent);
        }


        public ContextManager(UserInfo userInfo, string dsName)
            : this(userInfo, dsName, false)
        {
        }

        public ContextManager(string dsName, bool isUseCurrent)
        {
            if (string.IsNullOrEmpty(dsName))
            {
                throw new ArgumentNullException("dsName");
            }
            this.dataSource = dsName;
            // With no user given, a UserInfo is built from fixed literal values and dsName.
            this.userContext = new UserInfo("1", string.Empty, dsName, System.DateTime.Now, "1", 2012, 5);

            CreateMockContext(isUseCurrent);
        }

        public ContextManager(string dsName)
            : this(dsName, false)
        {
        }

        /// <summary>
        /// isService selects CreateMockContext2, which also opens a connection and a transaction on
        /// the user's data source.
        /// </summary>
        public ContextManager(UserInfo userInfo, string dsName, bool isUseCurrent, bool isService)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            if (string.IsNullOrEmpty(dsName))
            {
                throw new ArgumentNullException("dsName");
            }
            this.dataSource = dsName;
            this.userContext = userInfo;
            if (isService)
            {
                CreateMockContext2(isUseCurrent);
            }
            else
            {
                CreateMockContext(isUseCurrent);
            }
        }


        /// <summary>
        /// 适合接口调用进入的方式
        /// </summary>
        public ContextManager(int cAcc_num, bool isUseCurrent, bool isService)
        {
            // The shared dictionaries are read, checked and filled under one lock, so service
            // threads entering the same account at once look it up and add it only once.
            lock (dicUserInfo)
            {
                // A cached null means an earlier lookup produced no user, so both entries are
                // dropped and InitDSUserInfo runs again. For example, account 3 cached as null is
                // removed and queried again, and dataSource and userContext are set only if a
                // non-null user comes back.
                if (dicUserInfo.ContainsKey(cAcc_num) && dicUserInfo[cAcc_num] == null)
                {
                    dicUserInfo.Remove(cAcc_num);
                    dicDsInfo.Remove(cAcc_num);
                }

                if (!dicUserInfo.ContainsKey(cAcc_num))
                {
                    //初始化数据状态
                    InitDSUserInfo(cAcc_num);
                }

                if (dicUserInfo.ContainsKey(cAcc_num) && dicUserInfo[cAcc_num] != null)
                {
                    this.dataSource = dicDsInfo[cAcc_num];
                    this.userContext = dicUserInfo[cAcc_num];
                }
            }

            // When the account was not found, userContext stays null and no context is created;
            // Dispose then changes nothing, since Id and oldId stay empty.
            if (this.userContext != null)
            {
                if (isService)
                {
                    CreateMockContext2(isUseCurrent);
                }
                else
                {
                    CreateMockContext(isUseCurrent);
                }
            }
        }


        private void CreateMockContext2(bool isUseCurrent)
        {
            //如果是使用现有的上下文，那么如果当前线程没有上下文才新建
            if (isUseCurrent)
            {
                // CanUseSession returning true is taken to mean a context already exists on this
                // thread, so nothing new is created.
                if (!SessionManager.CanUseSession())
                {
                    CreateMockContext2();
                }
            }
            else
            {
                CreateMockContext2();
            }
        }

        private void CreateMockContext2()
        {
            //1. new Session

            if (SessionManager.CanUseSession())
            {
                // Saves the outer session id so RemoveMockContext can restore it after this
                // instance's session is cleared.
                oldId = CallContext.GetData("c_u_i_d").ToString();
            }
            Id = Guid.NewGuid().ToString();

            // The new id replaces the outer one in the slot before getSession is called below.
            // RemoveMockContext relies on this order when it compares ids.
            CallContext.SetData("c_u_i_d", Id);

            //2. new const
            try
            {
                // The connection string comes from the user's DataSource, not from the dsName
                // argument. The connection is left open here; commitTrans or rollBackTrans close
                // it later.
                SqlConnection cn = new SqlConnection(DBConnectionFactory.getConnectionString(this.UserContext.DataSource));
                cn.Open();
                //new service method
                ServiceMethod sm = new ServiceMethod();
                CallContext.SetData("s_m_Attribute", new ServiceMethod());
                SqlTransaction tran = null;
                if (sm != null)
                {
                    // The isolation level comes from the ServiceMethod and is converted from the
                    // System.Transactions enum by getIsoLationLevel.
                    tran = cn.BeginTransaction(getIsoLationLevel(sm.IsolationLevel));
                }
                else
                {
                    tran = cn.BeginTransaction();
                }
                ConnTranPair ctp = new ConnTranPair();
                ctp.DsName = this.UserContext.DataSource;
                ctp.Conn = cn;
                ctp.Tran = tran;
                // Exactly one pair is stored, which is the only shape commitTrans and
                // rollBackTrans accept.
                ConnTransCollection ctc = new ConnTransCollection();
                ctc.items.Add(ctp);

                CallContext.SetData("c_o_n_n_trans", ctc);
            }
            catch (Exception ex)
            {
                // Any failure while opening, beginning or storing is rethrown with only its
                // message. The session attributes below are then not set, although c_u_i_d already
                // holds the new id.
                throw new DatabaseException(ex.Message);
            }

            //add const in session
            UserSession user = SessionManager.getSession();
            // MockContext true marks the sessions that RemoveMockContext may clear.
            user.setAttribute("UserInfo", this.userContext);
            user.setAttribute("dsName", this.UserContext.DataSource);
            user.setAttribute("MockContext", true);
        }

        private void CreateMockContext(bool isUseCurrent)
        {
            //如果是使用现有的上下文，那么如果当前线程没有上下文才新建
            if (isUseCurrent)
            {
                if (!SessionManager.CanUseSession())
                {
                    CreateMockContext();
                }
            }
            else
            {
                CreateMockContext();
            }
        }

        private void CreateMockContext()
        {
            //1. new Session

            if (SessionManager.CanUseSession())
            {
                // Same saving of the outer id as in CreateMockContext2.
                oldId = CallContext.GetData("c_u_i_d").ToString();
            }
            Id = Guid.NewGuid().ToString();

            CallContext.SetData("c_u_i_d", Id);

            //add const in session
            UserSession user = SessionManager.getSession();

            user.setAttribute("UserInfo", this.userContext);
            // As in CreateMockContext2, dsName is taken from the user's DataSource.
            user.setAttribute("dsName", this.UserContext.DataSource);
            user.setAttribute("MockContext", true);
        }

        /// <summary>
        /// Maps by member name. Any level not listed, including Unspecified, becomes Unspecified.
        /// </summary>
        private IsolationLevel getIsoLationLevel(System.Transactions.IsolationLevel level)
        {
            if (level == System.Transactions.IsolationLevel.Chaos)
            {
                return IsolationLevel.Chaos;
            }
            if (level == System.Transactions.IsolationLevel.ReadCommitted)
            {
                return IsolationLevel.ReadCommitted;
            }
            if (level == System.Transactions.IsolationLevel.ReadUncommitted)
            {
                return IsolationLevel.ReadUncommitted;
            }
            if (level == System.Transactions.IsolationLevel.RepeatableRead)
            {
                return IsolationLevel.RepeatableRead;
            }
            if (level == System.Transactions.IsolationLevel.Serializable)
            {
                return IsolationLevel.Serializable;
            }
            if (level == System.Transactions.IsolationLevel.Snapshot)
            {
                return IsolationLevel.Snapshot;
            }
            return IsolationLevel.Unspecified;
        }


        private void RemoveMockContext()
        {
            try
            {


                if (SessionManager.CanUseSession())
                {
                    string currentId = CallContext.GetData("c_u_i_d").ToString();

                    UserSession user = SessionManager.getSession();
                    object mock = user["MockContext"];
                    if (mock != null && (bool)mock)
                    {

                        // The comparison ignores case, and only the instance that created the
                        // current session clears it. Example: outer A sets id X; inner B saves X
                        // and sets Y. B's Dispose sees Y, clears the session and restores X, and
                        // A's Dispose later matches X.
                        if (Id.ToLower() == currentId.ToLower())
                        {
                            user.clear();
                            CallContext.FreeNamedDataSlot("c_u_i_d");
                        }
                        // The outer id is restored even when the ids did not match.
                        if (oldId != string.Empty)
                        {
                            CallContext.SetData("c_u_i_d", oldId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so Dispose does not throw from here.
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Kept as an alias that calls the same removal as Dispose.
        /// </summary>
        [Obsolete("replace by RemoveMockContext")]
        public void RemoveSimulateContext()
        {
            this.RemoveMockContext();
        }

        #region IDisposable 成员

        public void Dispose()
        {
            this.RemoveMockContext();
        }

        #endregion

        #region 初始化账套WcfManager

        private void InitDSUserInfo(int cAcc_num)
        {
            DBSession session;

            try
            {
                // The account list is read from the named control database. If opening that
                // session fails, the error is logged and the cache is left unchanged, so the
                // constructor finds no entry.
                session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }
            // The account number is concatenated into the SQL as an integer, and only rows whose
            // cState is 1 or 2 are read.
            UFTable table = session.findTable("SELECT * FROM Eap_account where  cAcc_num="+cAcc_num.ToString()+" and cState in (1,2) ");
            session.close();
            // Only the first matching row is used. If no rows match, nothing is cached.
            foreach (DataRow dr in table.DataTable.Rows)
            {
                // Add throws on a key that already exists. The constructor calls this method only
                // after ContainsKey returned false, under the lock.
                dicUserInfo.Add(cAcc_num, GetAccountAdministrator(dr));
                string dsName = dr["DsName"].ToString();
                dicDsInfo.Add(cAcc_num, dsName);
                break;
            }
        }

        private static UserInfo GetAccountAdministrator(DataRow accountDataRow)
        {

            // Both branches return inside the try: the current TPContext user, or a new empty
            // UserInfo. The account-row lookup after the catch runs only when reading
            // TPContext.Current.User throws.
            try
            {
                //如果已经有账套范围的上下文了，那么就直接返回。超长连接里表单初始化就是用的这个
                if (TPContext.Current.User != null)
                {
                    // The as cast yields null if the user is not a UserInfo. That null is cached,
                    // and the next account-number constructor retries the lookup.
                    return TPContext.Current.User as UserInfo;
                }
                else
                {
                    return new UserInfo();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            IAccount service = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            UserInfo returnUserInfo = null;
            DataRow dataRow = accountDataRow;
            string dsName = dataRow["DsName"].ToString();
            //账套Num
            string account_num = dataRow["cAcc_Num"].ToString();
            string year = dataRow["iYear"].ToString();
            string iDuration = dataRow["iDuration"].ToString();
            string userId = dataRow["cAcc_MasterName"].ToString();
            string version = dataRow["version"].ToString();
            DBSession session = DBSessionFactory.getUserCtrlTranSession(dsName);
            UFTable table = null;
            session.beginTransaction();
            try
            {
                // Single quotes in the master name are doubled so the name stays inside the N''
                // literal.
                table = session.findTable("SELECT * FROM eap_user WHERE Name=N'" + userId.Replace("'", "''") + "'");
            }
            finally
            {
                // The transaction is committed and the session closed even if the query throws.
                session.commit();
                session.close();
            }
            if ((table != null) && (table.DataTable.Rows.Count > 0))
            {
                DataTable tablex = table.DataTable;
                string name = tablex.Rows[0]["name"].ToString();
                var operatorId = tablex.Rows[0]["Id"].ToString();
                string password = tablex.Rows[0]["password"].ToString();
                // int.Parse throws if iYear or iDuration is not numeric.
                returnUserInfo = new UserInfo(name, password, dsName, System.DateTime.Now, account_num, int.Parse(year), int.Parse(iDuration));
                returnUserInfo.UserID = operatorId;
                returnUserInfo.DataSource = dsName;
                returnUserInfo.IsAdmin = Convert.ToBoolean(tablex.Rows[0]["isAdmin"]);
                // An empty Idperson becomes Guid.Empty; any other value must be a valid Guid
                // string, or the constructor throws.
                returnUserInfo.PersonId = String.IsNullOrEmpty(tablex.Rows[0]["Idperson"].ToString()) ? new Guid() : new Guid(tablex.Rows[0]["Idperson"].ToString());
                returnUserInfo.PersonName = tablex.Rows[0]["PersonName"].ToString();
                returnUserInfo.AccountType = Convert.ToInt32(dataRow["cacc_type"]);
                returnUserInfo.Account = dataRow["cAcc_Name"].ToString();
                returnUserInfo.VersionType = GetVersionType(version);

                int result = service.GetAccountCurrentState(dsName);

                if (result == 0)//过期
                {
                    returnUserInfo.IsPeriodOver = true;
                }
                if (result == 2)//试用到期
                {
                    returnUserInfo.IsPeriodOverAccount = true;
                }
            }
            // Null when no eap_user row matches the master name.
            return returnUserInfo;
        }


        private static VersionTypeEnum GetVersionType(string vtStr)
        {
            // This default is also what any unrecognised string gets, the same value the YWTPro
            // case sets.
            VersionTypeEnum result = VersionTypeEnum.JDE_05或9标准版; ;

            // Matching is exact and case-sensitive.
            switch (vtStr)
            {
                case "YWTStd":
                    result = VersionTypeEnum.GMT预热版;
                    break;
                case "YWTPro":
                    result = VersionTypeEnum.JDE_05或9标准版;
                    break;
                case "GMTStd":
                    result = VersionTypeEnum.T3专业版;
                    break;
                case "GMTPro":
                    result = VersionTypeEnum.T3_6版;
                    break;
                case "CGTStd":
                    result = VersionTypeEnum.GMT专业版;
                    break;
                case "FxtT1":
                    result = VersionTypeEnum.T1分析版;
                    break;
                case "FxtT3":
                    result = VersionTypeEnum.T3分析版;
                    break;
                case "FxtT6":
                    result = VersionTypeEnum.T6分析版;
                    break;
                case "CWTPro":
                    result = VersionTypeEnum.CWT专业版;
                    break;
                case "CWTPop":
                    result = VersionTypeEnum.CWT大众版;
                    break;
                case "CSTPro":
                    result = VersionTypeEnum.CST中小型测试专业版;
                    break;
                case "CSTPop":
                    result = VersionTypeEnum.CST中小型测试大众版;
                    break;
                case "FENRERENPro":
                    result = VersionTypeEnum.T10专业版;
                    break;
                default:
                    break;
            }

            return result;
        }

        #endregion

        #region commit & rollback

        public void commitTrans()
        {
            // Acts on the pair stored by CreateMockContext2. After the non-service path, or after
            // FreeNamedDataSlot, the slot is empty and the call does nothing.
            commitTrans((ConnTransCollection)CallContext.GetData("c_o_n_n_trans"));
        }

        public void rollBackTrans()
        {
            rollBackTrans((ConnTransCollection)CallContext.GetData("c_o_n_n_trans"));
        }

        public void FreeNamedDataSlot()
        {
            // Sets expired on the collection for any other holder of this reference, then empties
            // the slot.
            ConnTransCollection ctc = (ConnTransCollection)CallContext.GetData("c_o_n_n_trans");
            if (ctc != null)
            {
                ctc.expired = true;
            }
            CallContext.FreeNamedDataSlot("c_o_n_n_trans");
        }

        private static void commitTrans(ConnTransCollection ctc)
        {
            // Nothing is done for a missing or empty collection.
            if (ctc == null || ctc.items.Count == 0)
                return;
            //如果只有一个连接则直接提交，如果多个则不提交

            if (ctc.items.Count == 1)
            {
                ConnTranPair ctp = ctc.items[0];
                // An already closed connection is skipped without committing.
                if (ctp.Conn != null && ctp.Conn.State == ConnectionState.Open)
                {
                    if (ctp.Tran != null)
                    {
                        try
                        {
                            // If Commit throws, the connection is closed and the error goes on to
                            // the caller with the database named.
                            ctp.Tran.Commit();
                            ctp.Tran.Dispose();
                        }
                        catch (Exception ex)
                        {
                            string ex2Msg = "错误补充：" + ctp.Conn.Database + "; At ServiceMethodResvol.commitTrans";
                            ctp.Conn.Close();
                            throw new DatabaseException(ex.Message + ex2Msg);
                        }
                    }
                    // Also reached when there is no transaction, so the connection is closed
                    // either way.
                    ctp.Conn.Close();
                }
            }
            else
            {
                // More than one pair is refused instead of being committed in part.
                throw new AopTransactionException("在设置为简单事务的服务方法中不能使用多个数据库连接。");
            }
        }

        private static void rollBackTrans(ConnTransCollection ctc)
        {
            if (ctc == null || ctc.items.Count == 0)
                return;


            //如果只有一个连接则直接rollback，如果多个则不rollback

            if (ctc.items.Count == 1)
            {
                ConnTranPair ctp = ctc.items[0];
                if (ctp.Conn != null && ctp.Conn.State == ConnectionState.Open)
                {
                    if (ctp.Tran != null)
                    {
                        try
                        {
                            // Unlike commit, a failure here is swallowed, and the connection is
                            // still closed below.
                            ctp.Tran.Rollback();
                            ctp.Tran.Dispose();
                        }
                        catch (Exception)
                        {
                            string ex2Msg = "错误补充：" + ctp.Conn.Database + "; At ServiceMethodResvol.rollBackTrans";
                        }
                    }
                    ctp.Conn.Close();
                }
            }
            else
            {
                // More than one pair is refused, as in commitTrans.
                throw new AopTransactionException("在设置为简单事务的服务方法中不能使用多个数据库连接。");
            }
        }

        /// <summary>
        /// Closes every connection that is not already closed, ignoring errors, without committing
        /// or rolling back.
        /// </summary>
        private static void autoCloseConns(ConnTransCollection ctc)
        {
            if (ctc == null || ctc.items.Count == 0)
                return;
            foreach (ConnTranPair ctp in ctc.items)
            {
                try
                {
                    if (ctp.Conn != null && ctp.Conn.State != ConnectionState.Closed)
                    {
                        ctp.Conn.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }
}
