/*
 * Records which functions each user has in use (the task rows in eap_mutex), lists them and clears
 * them again, by building SQL filter strings and passing them to UseFunctionLogCacheManager for
 * reads, inserts, counts and removals. Task listings start at GetTasks. That call goes to
 * GetSpecifyTask for a single account, or, for a centralized administrator with no account, to
 * GetPagingTasks. GetPagingTasks collects the accounts tied to the user's card number and lets
 * ExecuteAction page through them account by account with id bounds, before CombineTable cuts the
 * rows to one page. Most public methods read TPContext.Current.User on each call and scope their
 * filter by user ID, account number and VersionType. Lock minutes come from MutexBE through
 * GetLockTimeSetting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.SM.SecurityStrategy;

namespace Ufida.T.EAP.Mutex.BE
{
    public class UseFunctionLogBE
    {
        /// <summary>
        /// General logger; it receives the paging diagnostics, the filters written before removals
        /// and the warnings for rejected task IDs.
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(UseFunctionLogBE));
        /// <summary>
        /// Separate named logger, written to only by CheckRepeat, so duplicate-check filters and
        /// their results go to their own log.
        /// </summary>
        ILog loginRest = LogManager.GetLogger("loginRest.log", "loginRest");

        private const int LockTimeDefault = 30;

        /// <summary>
        /// An empty or omitted data-source name falls back to "uftcenter". The lock time from
        /// MutexBE is returned as text, and every caller here turns it back into an int with
        /// Convert.ToInt32.
        /// </summary>
        public string GetLockTimeSetting(string dsName = "")
        {
            if (string.IsNullOrEmpty(dsName))
            {
                dsName = "uftcenter";
            }
            return new MutexBE().GetTaskLockTime(dsName).ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value gives an empty string, so the filter compares
        /// against ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            string text = Convert.ToString(value);
            return text == null ? string.Empty : text.Replace("'", "''");
        }

        #region
        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="blnLoadAll">如果明确指定加载所有的数据 为true，其他无论什么情况都明确扩展为指定账套进行查询，故修改为私有属性</param>
        /// <param name="strAccountID"></param>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public UFTable GetTasks(bool blnLoadAll, string strAccountID, string strUserID, TaskState state, string strSortExpression,bool IsAdmin)
        {
            try
            {
                // When the caller gives no account and a user is in context, the user's own
                // account number is used.
                UserInfo user = TPContext.Current.User as UserInfo;
                if (user != null && string.IsNullOrEmpty(strAccountID))
                    strAccountID = user.AccountNum;
                // The IsAdmin argument only matters when there is no UserInfo in context;
                // otherwise the user's own flag replaces it.
                if (user != null)
                    IsAdmin = user.IsAdmin; //防止对用户实例没有进行全局赋值，这里再赋值一次
                //增加对账套为0的过滤
                //若为工业版重复登陆，不过滤掉账套为0
                if (IsAdmin && !string.IsNullOrEmpty(strAccountID))
                {
                    // For an administrator, a numeric account of zero or below is cleared so the
                    // query is not narrowed to one account; for example, "0" and "-1" become
                    // empty, while "003" is kept.
                    int iAcc = 0;
                    if (int.TryParse(strAccountID, out iAcc) && iAcc <= 0)
                        strAccountID = string.Empty;
                }

                //专属版和单机版可以重复登陆
                if (ServerConstants.GetDeploymentType() != TPDeployment.DeploymentType.DeploymentCentrealized && !string.IsNullOrEmpty(strAccountID)&& Convert.ToInt32(strAccountID)==0)
                    strAccountID = string.Empty;

                // Outside centralized deployment, the check just before this also clears an
                // account of "0" for any user. Cross-account paging is used only when all of these
                // hold: a full load was asked for, the caller is an administrator, no account is
                // left, and deployment is centralized. Every other case goes to GetSpecifyTask.
                if (blnLoadAll)
                {
                    if (IsAdmin && string.IsNullOrEmpty(strAccountID) && ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.DeploymentCentrealized)
                    {
                        // Loads the first page of up to 100 rows across the user's accounts: no
                        // current account, pointId 0 and the "load" action.
                        return GetPagingTasks(strUserID, state, string.Empty, 0, "load", 100);
                    }
                }

                return GetSpecifyTask(blnLoadAll, strAccountID, strUserID, state, strSortExpression, IsAdmin);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string GenerateWhere(string strAccountID, string strUserID, TaskState state, string action = "", int pointId = -1)
        {
            // Starting with " 1=1 " lets every later condition be appended with a leading AND,
            // whichever of them apply.
            string strWhere = " 1=1 ";

            // The account clause is added only when the text parses as a non-zero integer, and the
            // text is inserted as given. "003" gives acaa_num = '003', while "0", "" and "abc" add
            // nothing.
            if (!string.IsNullOrEmpty(strAccountID))
            {
                int iAccID = 0;
                if (int.TryParse(strAccountID, out iAccID))
                {
                    if (iAccID != 0)
                    {
                        strWhere += " And acaa_num = '" + strAccountID + "'";
                    }
                }
            }

            // User and state clauses are independent, so "bob" with TaskState.All adds only the
            // user name and no state condition.
            if (!string.IsNullOrEmpty(strUserID))
                strWhere += " AND UserName = '" + EscapeSql(strUserID) + "'";

            if (state != TaskState.All)
                strWhere += " AND state =" + ((int)state).ToString();

            // The id bound needs both a non-empty action and a pointId other than -1. "prepage"
            // with pointId 40 adds " AND id>40" and "nextpage" adds " AND id<40". The action
            // "load" with pointId 0 adds no bound at all, which is how first pages are read.
            if (!string.IsNullOrEmpty(action) && pointId != -1)
            {
                if (action.ToLower() == "prepage")
                    strWhere += " AND id>" + pointId.ToString();
                if (action.ToLower() == "nextpage")
                    strWhere += " AND id<" + pointId.ToString();
            }
            return strWhere;
        }

        /// <summary>
        /// 获取正确的任务状态
        /// </summary>
        /// <param name="curState"></param>
        /// <param name="beginTime"></param>
        /// <param name="lockMinutes"></param>
        /// <param name="clientType"></param>
        /// <returns></returns>
        private int GetTaskName(int curState, DateTime beginTime, int lockMinutes, string clientType)
        {
            //传过来的值有可能为空,或字母等,以防出现异常,所以先判断
            int clientTypeInt = 0;
            // The shown state depends only on clientType and curState. Text that is not an
            // integer, such as "" or "abc", gives Executing, and so does any non-zero value, such
            // as "2". Only "0" returns curState unchanged.
            if (!int.TryParse(clientType, out clientTypeInt))
            {
                return (int)TaskState.Executing;
            }
            //移动
            if (clientTypeInt != 0)
            {
                return (int)TaskState.Executing;
            }
            //PC
            else
            {
                return curState;
            }
        }

        /// <summary>
        /// 获取区域任务
        /// </summary>
        /// <param name="blnLoadAll">是否加载所有账套的数据</param>
        /// <returns></returns>
        private UFTable GetSpecifyTask(bool blnLoadAll, string strAccountID, string strUserID, TaskState state, string strSortExpression,bool IsAdmin)
        {
            // Unlike the paging variant, no id bound is passed to GenerateWhere, so every matching
            // row of the account is read in one call.
            string strWhere = string.Empty;
            int iAccountID = -1;
            // An account that is empty or not numeric becomes 0. That 0 is passed both to the
            // cache manager and to the account lookup below.
            if (!int.TryParse(strAccountID, out iAccountID))
                iAccountID = 0;

            strWhere = GenerateWhere(strAccountID, strUserID, state);

            UFTable returnTable = new UFTable();
            // The cache manager overload that takes a sort expression is used only when one is
            // given; otherwise its unsorted overload is called.
            if (!string.IsNullOrEmpty(strSortExpression))
            {
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTableExt(strWhere, strSortExpression, iAccountID);
            }
            else
            {
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTableExt(strWhere, iAccountID);
            }
            // The lookup uses the parsed number as text, so "003" is looked up as "3". When no
            // account is found, the lock time is read from the "uftcenter" data source.
            var accountService = ServiceFactory.getService<IAccount>();
            var accountBD = accountService.GetAccountByAccNum(iAccountID.ToString());
            var ds = accountBD == null ? "uftcenter" : accountBD.DsName;
            int lockMinutes = Convert.ToInt32(GetLockTimeSetting(ds));
            // The account-name column does not come from the cache; it is added here and filled
            // row by row below.
            returnTable.DataTable.Columns.Add("cacc_Name", typeof(string));

            for (int i = returnTable.DataTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = returnTable.DataTable.Rows[i];
                string strState = dr["state"].ToString();
                int intState = 0;
                if (!int.TryParse(strState, out intState))
                    intState = 0;
                // Stored state text that is not numeric is treated as 0 before GetTaskName
                // rewrites it. BeginTime is cast directly to DateTime, so each row needs a value
                // there.
                dr["state"] = GetTaskName(intState, (DateTime)dr["BeginTime"], lockMinutes, dr["ClientType"].ToString());
                //                对于全部加载,AC账套不存在所以得不到账套信息,对于指定账套加载,经此处理,全部找得到账套名称
                if (accountBD != null)
                {
                    // When the requested account was found, every row gets its name. Otherwise
                    // each row's own Acaa_Num is looked up, skipping blank values, "000000" and
                    // "0", and rows whose account is not found keep an empty name.
                    dr["cacc_Name"] = accountBD.AccountName;
                }
                else if (dr["Acaa_Num"] != null &&
                    !string.IsNullOrWhiteSpace(dr["Acaa_Num"].ToString()) &&
                    dr["Acaa_Num"].ToString() != "000000" &&
                    dr["Acaa_Num"].ToString() != "0")
                {
                    var accbd = accountService.GetAccountByAccNum(dr["Acaa_Num"].ToString());
                    if (accbd != null)
                        dr["cacc_Name"] = accbd.AccountName;
                }
            }
            return returnTable;
        }


        /// <summary>
        /// Reads one account's rows for cross-account paging. Unlike GetSpecifyTask, it passes the
        /// action and pointId into the filter, logs the row count, and reads the data source from
        /// the account lookup with no "uftcenter" fallback.
        /// </summary>
        private UFTable GetPagingSpecifyTask(string curAccount, string strUserID, TaskState state, string strSortExpression, int pointId, string action)
        {
            string strWhere = string.Empty;
            int iAccountID = -1;
            if (!int.TryParse(curAccount, out iAccountID))
                iAccountID = 0;

            // With "prepage" or "nextpage" this adds the id bound around pointId. The load path
            // passes pointId 0 with an action that matches neither, so it gets no bound.
            strWhere = GenerateWhere(curAccount, strUserID, state, action, pointId);

            UFTable returnTable = new UFTable();
            if (!string.IsNullOrEmpty(strSortExpression))
            {
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTableExt(strWhere, strSortExpression, iAccountID);
            }
            else
            {
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTableExt(strWhere, iAccountID);
            }
            if (returnTable.DataTable != null)
            {
                log.Warn("GetPagingTasks:" + iAccountID.ToString() + "账套任务数为：" + returnTable.DataTable.Rows.Count.ToString());
            }
            var accountService = ServiceFactory.getService<IAccount>();
            var accountBD = accountService.GetAccountByAccNum(iAccountID.ToString());
            // Lock minutes come from the data source of the account that is being paged.
            int lockMinutes = Convert.ToInt32(GetLockTimeSetting(accountBD.DsName));
            returnTable.DataTable.Columns.Add("cacc_Name", typeof(string));

            for (int i = returnTable.DataTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = returnTable.DataTable.Rows[i];

                //                对于全部加载,AC账套不存在所以得不到账套信息,对于指定账套加载,经此处理,全部找得到账套名称
                dr["cacc_Name"] = accountBD.AccountName;
                string strState = dr["state"].ToString();
                int intState = 0;
                if (!int.TryParse(strState, out intState))
                    intState = 0;
                //移动端显示
                if (dr["ClientType"].ToString() != "0" && string.IsNullOrEmpty(dr["Description"].ToString()))
                {
                    // A row whose ClientType is anything other than "0" and whose Description is
                    // empty gets the fixed label shown here. For example, ClientType "1" with a
                    // blank description is relabelled.
                    dr["Description"] = "移动应用";
                }
                // The label is set before the state rewrite, so both checks read the row's
                // original ClientType.
                dr["state"] = GetTaskName(intState, (DateTime)dr["BeginTime"], lockMinutes, dr["ClientType"].ToString());
            }
            return returnTable;
        }

        public UFTable GetPagingTasks(string strUserID, TaskState state,string curAccount,int pointId, string action, int pageSize)
        { 
            // Newest rows come first on the load path; GetPrePage and GetNextPage replace this
            // sort expression with their own.
            string strSortExpression = " id desc ";
            UserInfo user = TPContext.Current.User as UserInfo;
            
            // The accounts the user may see come from the card number and CDKey, and their order
            // decides the order in which accounts are paged. Each key and value is logged for
            // diagnosis.
            IAccount accountService = ServiceFactory.getService<IAccount>();

            //有权账套;
            List<Dictionary<string, object>> accountList = accountService.GetAccountsByCardNo(user.CardNo, user.CDKey);
            foreach (Dictionary<string, object> ccount in accountList)
            {
                foreach (var item in ccount)
                {
                    log.Warn("GetPagingTasks:当前卡号获取的账套为：" + item.Key + "数据库：" + item.Value?.ToString());
                }    
            }

            UFTable returnTable = ExecuteAction(accountList, strUserID, state, strSortExpression, curAccount, pointId, action, pageSize);
            return returnTable;
        }

        /// <summary>
        /// 连接虚拟表表
        /// </summary>
        /// <returns></returns>
        private UFTable ExecuteAction(List<Dictionary<string, object>> list, string strUserID, TaskState state, string strSortExpression, string curAccount, int pointId, string action, int pageSize)
        {
            // The empty table set here is replaced by CombineTable's result below.
            UFTable returnTable = new UFTable();
            returnTable.DataTable = new DataTable();

            List<DataTable> dataList = new List<DataTable>();
            // The action is trimmed and lower-cased, so " PrePage " still matches. Any text that
            // is not recognised falls back to a first-page load.
            switch (action.Trim().ToLower())
            {
                case "load":
                    dataList = LoadDefaultTask(list, strUserID, state, strSortExpression, curAccount, pointId, action, pageSize);
                    break;
                case "prepage":
                    dataList = GetPrePage(list, strUserID, state, strSortExpression, curAccount, pointId, action, pageSize);
                    break;
                case "nextpage":
                    dataList = GetNextPage(list, strUserID, state, strSortExpression, curAccount, pointId, action, pageSize);
                    break;
                default:
                    dataList = LoadDefaultTask(list, strUserID, state, strSortExpression, curAccount, pointId, action, pageSize);
                    break;
            }
            // Each helper may return more rows than pageSize in total; CombineTable keeps only the
            // first pageSize of them, in list order.
            returnTable.DataTable = CombineTable(dataList, pageSize);
            dataList.Clear();
            return returnTable;
        }

        /// <summary>
        /// 加载默认的会话
        /// </summary>
        /// <param name="list"></param>
        /// <param name="strUserID"></param>
        /// <param name="state"></param>
        /// <param name="strSortExpression"></param>
        /// <param name="curAccount"></param>
        /// <param name="pointId"></param>
        /// <param name="action"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private List<DataTable> LoadDefaultTask(List<Dictionary<string, object>> list, string strUserID, TaskState state, string strSortExpression, string curAccount, int pointId, string action, int pageSize)
        {
            // Walks the accounts in list order and reads each from the top, with pointId 0 and so
            // no id bound. Accounts with no rows are skipped. It stops once the collected rows
            // reach pageSize; for example, with pageSize 100, accounts with 60 and 70 rows give
            // 130 rows, and CombineTable keeps 100.
            List<DataTable> dataList = new List<DataTable>();
            int rowCount = 0;
            foreach (Dictionary<string, object> dict in list)
            {
                log.Warn("GetPagingTasks:加载账套数据：" + dict["cacc_num"].ToString());
                UFTable preTable = GetPagingSpecifyTask(dict["cacc_num"].ToString(), strUserID, state, strSortExpression, 0, action);
                if (preTable != null && preTable.DataTable != null && preTable.DataTable.Rows.Count > 0)
                {
                    log.Warn("GetPagingTasks:加载账套数据：" + dict["cacc_num"].ToString() + "账套任务数不为0");
                    dataList.Add(preTable.DataTable);
                    rowCount += preTable.DataTable.Rows.Count;
                    if (rowCount >= pageSize)
                    {
                        break;
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Compares two values as integers, so "003" equals "3". If either side fails to parse, the
        /// result is false, even for identical text such as "abc".
        /// </summary>
        private bool IntStringEquals(string v1, string v2)
        {
            int i1 = 0;
            int i2 = 0;
            if (!int.TryParse(v1, out i1))
                return false;
            if (!int.TryParse(v2, out i2))
                return false;
            return i1 == i2;
        }

        /// <summary>
        /// 获取前一分页数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="strUserID"></param>
        /// <param name="state"></param>
        /// <param name="strSortExpression"></param>
        /// <param name="curAccount"></param>
        /// <param name="pointId"></param>
        /// <param name="action"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private List<DataTable> GetPrePage(List<Dictionary<string, object>> list, string strUserID, TaskState state, string strSortExpression, string curAccount, int pointId, string action, int pageSize)
        {
            UFTable preTable = new UFTable();
            List<DataTable> dataList = new List<DataTable>();
            int rowCount = 0;

            //过滤掉之前的
            List<string> temp = new List<string>();
            // Collects the accounts from the start of the list up to and including curAccount. If
            // curAccount is not in the list, every account is collected.
            foreach (Dictionary<string, object> dict in list)
            {
                temp.Add(dict["cacc_num"].ToString());
                if (IntStringEquals(dict["cacc_num"].ToString().Trim(), curAccount))
                {
                    break;
                }
            }


            // Ascending order puts the rows just above pointId first, so taking the first pageSize
            // rows gives the ones nearest to the current page's boundary.
            strSortExpression = " id asc ";
            // Walks backwards from the current account to the accounts before it. Only the current
            // account keeps pointId; for any other account pointId is set to 0, which means id >
            // 0, and it stays 0 for the rest of the loop.
            for (int i = temp.Count - 1; i >= 0; i--)
            {
                preTable = new UFTable();
                if (!AccNumEqual(temp[i].Trim(), curAccount.Trim()))
                    pointId = 0;
                preTable = GetPagingSpecifyTask(temp[i].ToString(), strUserID, state, strSortExpression, pointId, action);
                DataTable subTable = new DataTable();
                if (preTable != null && preTable.DataTable != null && preTable.DataTable.Rows.Count > 0)
                {
                    // When more than pageSize rows come back, GetSpecialData keeps the first
                    // pageSize of the ascending rows. For example, ids 41 to 75 with pageSize 10
                    // give 41 to 50.
                    if (preTable.DataTable.Rows.Count <= pageSize)
                    {
                        subTable = preTable.DataTable;
                    }
                    else //取最后pageSize行
                    {
                        subTable = GetSpecialData(pageSize, preTable);
                    }
                    DataTable newTable = new DataTable();
                    newTable = subTable.Clone();

                    // Each account's rows are rebuilt newest-first into a copy with the same
                    // columns, so the page shows descending ids like the load path.
                    foreach (DataRow drow in subTable.Select(" 1=1", " id desc "))
                    {
                        newTable.Rows.Add(drow.ItemArray);
                    }

                    // The current account's table is added first and earlier accounts follow, and
                    // the loop stops once pageSize rows have been gathered.
                    dataList.Add(newTable);
                    rowCount += newTable.Rows.Count;
                }

                if (rowCount >= pageSize)
                {
                    break;
                }
            }
            return dataList;
        }



        /// <summary>
        /// Copies the first pagesize rows, in their existing order, into a new table with the same
        /// schema.
        /// </summary>
        private DataTable GetSpecialData(int pagesize, UFTable table)
        {
            DataTable preTable = new DataTable();
            preTable = table.DataTable.Clone();

            int rowCount = 0;
            foreach (DataRow dr in table.DataTable.Rows)
            {
                preTable.ImportRow(dr);
                rowCount++;
                if (rowCount >= pagesize)
                    break;
            }
            return preTable;
        }

        /// <summary>
        /// 获取下一分页数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="strUserID"></param>
        /// <param name="state"></param>
        /// <param name="strSortExpression"></param>
        /// <param name="curAccount"></param>
        /// <param name="pointId"></param>
        /// <param name="action"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private List<DataTable> GetNextPage(List<Dictionary<string, object>> list, string strUserID, TaskState state, string strSortExpression, string curAccount, int pointId, string action, int pageSize)
        {
            UFTable preTable = new UFTable();
            List<DataTable> dataList = new List<DataTable>();
            int rowCount = 0;

            //过滤掉之前的
            List<string> temp = new List<string>();
            bool finded = false;
            // Collects curAccount and every account after it in list order. When curAccount is not
            // found, nothing is collected and the page comes back empty.
            foreach (Dictionary<string, object> dict in list)
            {
                if (IntStringEquals(dict["cacc_num"].ToString().Trim(), curAccount))
                {
                    finded = true;
                    temp.Add(dict["cacc_num"].ToString());
                }
                else if (finded)
                {
                    temp.Add(dict["cacc_num"].ToString());
                }
            }

            // Descending order with the "id <" bound gives the rows just below the current page's
            // lowest id first.
            strSortExpression = " id desc ";
            for (int i = 0, len = temp.Count; i < len; i++)
            {

                preTable = new UFTable();
                // For each account other than the current one, the bound becomes that account's
                // highest id plus one, so "id < bound" takes all its rows. For example, a maximum
                // id of 120 gives pointId 121.
                if (!AccNumEqual(temp[i].Trim(), curAccount.Trim()))
                {
                    pointId = GetMaxId(temp[i].Trim());
                    pointId++;
                }
                preTable = GetPagingSpecifyTask(temp[i].ToString(), strUserID, state, strSortExpression, pointId, action);
                if (preTable != null && preTable.DataTable != null && preTable.DataTable.Rows.Count > 0)
                {
                    dataList.Add(preTable.DataTable);
                    rowCount += preTable.DataTable.Rows.Count;

                    if (rowCount >= pageSize)
                        break;

                }
            }
            return dataList;
        }

        /// <summary>
        /// Reads max(id) from eap_mutex in the account's own data source. When the table has no
        /// rows, the value is null or empty and 0 is returned.
        /// </summary>
        private int GetMaxId(string cacc_num)
        {
            IAccount accountService = ServiceFactory.getService<IAccount>();
            var accountBD = accountService.GetAccountByAccNum(cacc_num);
            DBSession session = DBSessionFactory.getUserCtrlTranSession(accountBD.DsName);
            object id = session.findValue("select max(id) from eap_mutex");
            if (id != null && id.ToString() != "")
            {
                return Convert.ToInt32(id);
            }
            return 0;
        }

        /// <summary>
        /// Empty values count as "0", so "" equals "0", and the comparison is numeric, so "003"
        /// equals "3". Text that is not numeric makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        private bool AccNumEqual(string accnum1, string accnum2)
        {
            if (string.IsNullOrEmpty(accnum2))
                accnum2 = "0";
            if (string.IsNullOrEmpty(accnum1))
                accnum1 = "0";
            if (Convert.ToInt32(accnum1) == Convert.ToInt32(accnum2))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The schema is cloned from the first table while the result still has no rows, so an
        /// empty leading table does not fix the columns. Rows are copied in list order until size
        /// rows are reached. For example, tables of 60 and 70 rows with size 100 give 60 plus the
        /// first 40 of the second table. An empty list gives a table with no columns.
        /// </summary>
        private DataTable CombineTable(List<DataTable> dataList, int size)
        {
            int rowIndex = 0;
            DataTable dataTable = new DataTable();

            foreach (DataTable subtable in dataList)
            {
                if (dataTable == null || dataTable.Rows.Count == 0)
                    dataTable = subtable.Clone();
                if (subtable != null && subtable.Rows.Count > 0)
                {
                    object[] objarr = new object[subtable.Columns.Count];
                    for (int i = 0; i < subtable.Rows.Count; i++)
                    {
                        // One buffer is reused for every row; Rows.Add(object[]) copies the values
                        // into a new row, so reusing it does not change rows already added.
                        subtable.Rows[i].ItemArray.CopyTo(objarr, 0);
                        dataTable.Rows.Add(objarr);
                        rowIndex++;
                        if (rowIndex >= size)
                            return dataTable;
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 获取账套名称
        /// </summary>
        /// <param name="accountNum"></param>
        /// <returns></returns>
        private string GetAccountName(string accountNum)
        {
            // Looks up the account name in the "CALVERIXSystem" data source, matching the account
            // number and the user's VersionType inside a short transaction. An empty string is
            // returned when there is no user or no matching row.
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
                session.beginTransaction();
                string strSql = "select cAcc_Name from eap_account where cacc_num = '" + EscapeSql(accountNum) + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                object objvalue = session.findValue(strSql);
                session.commit();
                session.close();

                if (objvalue != null)
                    return objvalue.ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取账套所有操作员
        /// </summary>
        /// <param name="IsAdmin">是否是超级管理员</param>
        /// <returns></returns>
        public UFTable GetAccountAllCategory(bool IsAdmin)
        {
            try
            {
                string strWhere = string.Empty;
                UserInfo user = TPContext.Current.User as UserInfo;

                if (user == null)
                {
                    // With no user, the filter "1=0" matches nothing, so no account numbers are
                    // collected.
                    strWhere = "1=0";
                }
                else
                {
                    if (!IsAdmin)
                    {
                        strWhere = "acaa_Num = '" + user.AccountNum + "' AND Version = '" + user.VersionType.ToString() + "'";
                    }
                    else
                    {
                        strWhere = "Version = '" + user.VersionType.ToString() + "'";
                    }
                }

                string accinfo = string.Empty;
                //查看账套实体，账套中包含所有的账套id
                if (!IsAdmin || ServerConstants.GetDeploymentType() != TPDeployment.DeploymentType.DeploymentCentrealized)
                {
                    // Outside the centralized-administrator case, account numbers are read from
                    // the usage records themselves and joined as a quoted list, leaving out "0".
                    // For example, "1", "0" and "5" give '1','5'.
                    IList<String> list = UseFunctionLogCacheManager.GetFieldValue("acaa_Num", strWhere);
                    foreach (string accNum in list)
                    {
                        if (accNum != "0")
                        {
                            accinfo = accinfo + "'" + accNum + "',";
                        }
                    }
                    if (accinfo.Length > 0)
                    {
                        // Removes the trailing comma left by the loop above.
                        accinfo = (accinfo).Substring(0, accinfo.Length - 1);
                    }
                }
                else
                {
                    // For a centralized administrator, the list is built from the card number's
                    // accounts instead, with an empty string when there are none.
                    accinfo = GetAccFilterSqlByAdmin(user, "", 0);
                }
                UFTable returnTable = new UFTable();
                // With no account numbers, eap_account is not queried and an empty UFTable is
                // returned.
                if (accinfo.Length > 0)
                {
                    DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
                    try
                    {
                        session.beginTransaction();
                        // Each account is returned as number, name and data source, restricted to
                        // the user's VersionType.
                        returnTable = session.findTable("select cAcc_Num as acaa_Num,cAcc_Name,dsName from eap_account where cacc_num in (" + accinfo + ") and Version = '" + user.VersionType.ToString() + "'");
                        session.commit();
                    }
                    finally
                    {
                        session.close();
                    }
                }
                return returnTable;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 获取账套所有任务中的操作员
        /// </summary>
        /// <param name="IsAdmin">是否是超级管理员</param>
        /// <returns></returns>
        public UFTable GetUserAllCategory(bool IsAdmin)
        {
            try
            {
                string strWhere = string.Empty;
                UserInfo user = TPContext.Current.User as UserInfo;
                if (user == null)
                {
                    // With no user, the filter "1=0" keeps the cache manager from returning any
                    // operator.
                    strWhere = "1=0";
                }
                else
                {
                    if (!IsAdmin)
                    {
                        strWhere = "acaa_Num = '" + user.AccountNum + "' AND Version = '" + user.VersionType.ToString() + "'";
                    }
                    else
                    {
                        if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.DeploymentCentrealized)
                        {
                            // A centralized administrator sees operators from all accounts tied to
                            // the card number. Passing "1=0" as the fallback means that when there
                            // are no such accounts, nothing is returned rather than every record.
                            strWhere = GetAccFilterSqlByAdmin(user, "1=0", 1);
                        }
                        else
                        {
                            strWhere = "Version = '" + user.VersionType.ToString() + "'";
                        }
                    }
                }

                UFTable table = new UFTable();
                List<string> fieldNames = new List<string>();
                fieldNames.Add("UserName");
                fieldNames.Add("PersonName");
                // Only the user name and person name columns are requested from the usage records.
                table.DataTable = UseFunctionLogCacheManager.GetDataTable(fieldNames, true, strWhere, 0);
                return table;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        #endregion

        #region 在线用户
        /// <summary>
        /// 获得在线用户(不能获得门户用户)
        /// </summary>
        /// <param name="cacc_num"></param>
        /// <returns></returns>
        public UFTable GetOnlineUser(int cacc_num)
        {
            try
            {
                // The account number is formatted without padding and is also passed to the cache
                // manager as the account to read from.
                string strWhere = "acaa_Num = '" + cacc_num.ToString() + "'";

                UFTable table = new UFTable();
                List<string> fieldNames = new List<string>();
                fieldNames.Add("userName");
                fieldNames.Add("PersonName");
                table.DataTable = UseFunctionLogCacheManager.GetDataTable(fieldNames, true, strWhere, cacc_num);
                return table;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 在线用户列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetOnlineUser()
        {
            // Queries the database directly rather than through the cache manager. Only rows
            // tagged SYS11001, the tag that ClearApplyAsUserButLogin keeps, are listed, each
            // joined to its account name and ordered newest first.
            DBSession dbSession = null;
            try
            {

                dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
                string strSql = "SELECT Acaa_Num as AccountNum,TaskID as SessionID,UserID,b.cAcc_Name as AccountName,PersonName as UserName,HostAddress as MachineName,"
                    + "BeginTime as LoginedTime,BeginTime as 'LoginSysTime'  FROM EAP_Mutex a left join EAP_Account b on a.Acaa_Num = b.cAcc_Num "
                    + "WHERE FunctionTag = 'SYS11001'"
                    + " order by a.id desc";


                DataTable dt = dbSession.findDataTable(strSql);
                return dt;
            }
            catch (Exception Err)
            {
                // Any failure is logged and the method falls through to return an empty table; the
                // session is closed in the finally block either way.
                log.Error(Err.Message);
            }
            finally
            {
                if (dbSession != null)
                    dbSession.close();
            }
            return new DataTable();
        }
        #endregion

        #region   Function
        /// <summary>
        /// 获取正在使用的指定应用程序，在当前支持重入的情况下，某用户可被申请多次
        /// </summary>
        /// <returns></returns>
        public UFTable GetMyTasks()
        {
            try
            {
                string strWhere = string.Empty;
                UserInfo user = TPContext.Current.User as UserInfo;
                if (user == null)
                {
                    strWhere = "1=0";
                }
                else
                {
                    // The current user's records are matched on user ID, account number and
                    // VersionType; with no user, "1=0" returns nothing.
                    strWhere = String.Format("UserID='{0}' AND acaa_Num='{1}' AND Version='{2}'",
                        user.UserID, user.AccountNum, user.VersionType);
                }
                UFTable returnTable = new UFTable();
                List<string> fieldNames = new List<string>();
                fieldNames.Add("UserName");
                fieldNames.Add("FunctionTag");
                fieldNames.Add("BeginTime");
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTable(fieldNames, true, strWhere, 0);
                return returnTable;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        private UFTable FunctionMutexTrim(UserInfo user, UFTable dtTask)
        {
            // Builds a quoted list of the tasks' function tags and asks EAP_MutexContent, in the
            // user's data source, which of them exclude themselves (FunctionTag equals
            // MutexFunction). It then returns a copy of the tasks without the current user's rows
            // for those tags. For example, a self-exclusive tag A used by the current user is
            // removed, but A used by another user stays. Empty input gives an empty UFTable.
            UFTable dtLog = new UFTable();
            /*
             * 排他进行检测的注意事项:
             * 1.首先，检测的数据源是UserSession，而非ServerSession;
             * 2.其次，添加在UserSession内的数据，如果提示了具有排他关系的功能点已经被使用，那么就不能添加
             * 3*.在这个用例中，登陆功能与排他功能是两清两的，在UserSession中有两条：一条关于登陆，一条关于系统管理．
             * 需要将这两条联系起来．由于添加UserSession的时候，已经插入排他记录，所以在此检测的时候，绝对
             * 不会有系统管理，所以排除，要注意的是，登陆功能点登录记录该不该插入进去，目前来看，是不需要的，可针对
             * 该功能进行调整
             */
            if (dtTask != null && dtTask.DataTable != null && dtTask.DataTable.Rows.Count > 0)
            {
                string accFunctionTag = string.Empty;

                foreach (System.Data.DataRow dr in dtTask.DataTable.Rows)
                {
                    accFunctionTag += "'" + dr["FunctionTag"]?.ToString() + "',";
                }

                accFunctionTag = accFunctionTag.TrimEnd(',');

                DBSession s = DBSessionFactory.getUserCtrlTranSession(user.DataSource);
                try
                {
                    s.beginTransaction();
                    dtLog = s.findTable("select distinct FunctionTag from EAP_MutexContent where FunctionTag in (" + accFunctionTag + ") and FunctionTag = MutexFunction ");
                    s.commit();
                }
                finally
                {
                    s.close();
                }
                List<String> lstFun = new List<string>();

                foreach (System.Data.DataRow dr in dtLog.DataTable.Rows)
                {
                    // Tags are lower-cased on both sides, so the match ignores case.
                    lstFun.Add(Convert.ToString(dr["FunctionTag"]).ToLower());
                }

                System.Data.DataTable originTable = dtTask.DataTable.Copy();
                // Rows are removed by index from a copy that has the same row order. Going
                // backwards keeps the remaining indexes valid after each removal.
                for (int i = dtTask.DataTable.Rows.Count - 1; i >= 0; i--)
                {
                    System.Data.DataRow dr = dtTask.DataTable.Rows[i];
                    if (lstFun.Contains(Convert.ToString(dr["FunctionTag"]).ToLower()) && user.UserID == Convert.ToString(dr["UserID"]))
                    {
                        originTable.Rows.RemoveAt(i);
                    }
                }
                dtLog.DataTable = originTable;
            }
            return dtLog;
        }

        /// <summary>
        /// 根据指定的功能编码预计该功能的使用情况
        /// </summary>
        /// <param name="functionTag"></param>
        /// <returns></returns>
        public UFTable GetUseFunctionAsFunction(string functionTag)
        {
            try
            {
                UserInfo userInfo = TPContext.Current.User as UserInfo;
                string strWhere = string.Empty;
                if (userInfo != null)
                {
                    // Matches the current user's account and VersionType together with the given
                    // function tag. With no user, the filter stays empty when it is passed on.
                    strWhere = "acaa_Num = '" + userInfo.AccountNum + "' and functionTag = '" + EscapeSql(functionTag) + "' AND Version = '" + userInfo.VersionType.ToString() + "'";
                }

                UFTable returnTable = new UFTable();
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTable(strWhere);
                return returnTable;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public UFTable GetCloudFunctionLogByID(string logid, int accNum)
        {
            try
            {
                UserInfo userInfo = TPContext.Current.User as UserInfo;
                string strWhere = string.Empty;
                if (userInfo != null)
                {
                    // The record is found by UseLogID; only the listed task, client, host,
                    // function and URL columns are returned, from the account given by accNum.
                    strWhere = " UseLogID = '" + EscapeSql(logid) + "' ";
                }

                IList<string> columnNames = new List<string>();
                columnNames.Add("TaskID");
                columnNames.Add("ClientType");
                columnNames.Add("HostName");
                columnNames.Add("FunctionName");
                columnNames.Add("Url");

                UFTable returnTable = new UFTable();
                returnTable.DataTable = UseFunctionLogCacheManager.GetDataTable(columnNames, false, strWhere, accNum);
                return returnTable;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 清除当前账套的所有运行异常的功能使用记录
        /// </summary>
        /// <returns></returns>
        public bool ClearAllException()
        {
            // An empty account makes the overload use the current user's own account.
            return ClearAllException("");
        }

        public bool ClearAllException(string strAccountID)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                if (string.IsNullOrEmpty(strAccountID))
                    strAccountID = userInfo.AccountNum;

                // Stale records are cleared by the lock time of the user's data source, so the
                // lock minutes read there decide which records count as failed. The method returns
                // true once the call is made, and false when there is no user.
                UseFunctionLogCacheManager.ClearAllException(Convert.ToInt32(GetLockTimeSetting(userInfo.DataSource)), userInfo.VersionType.ToString(), strAccountID);
                return true;
            }

            return false;
        }

        public bool ClearExceptionExceptMB()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                // Same lock-time source as ClearAllException, but no account is passed, only the
                // lock minutes and the version.
                UseFunctionLogCacheManager.ClearExceptionExceptMB(Convert.ToInt32(GetLockTimeSetting(userInfo.DataSource)), userInfo.VersionType.ToString());
                return true;
            }

            return false;
        }
        #endregion

        #region    UseLogFunction
        /// <summary>
        /// 实时添加某用户使用的功能点信息
        /// </summary>
        /// <param name="uflDto"></param>
        public string AddLog(EAP_UseFunctionLogDTO uflDto)
        {
           // CheckRepeat returns the id of an existing matching record. A new record is added only
           // when that result is null. The return value is the new record's UseLogID when the
           // result is null or empty, and the existing id otherwise, so an empty result neither
           // inserts nor returns an existing id.
           string checkRepeat =  CheckRepeat(uflDto);
            if (checkRepeat == null)
            {
                UseFunctionLogCacheManager.AddLog(uflDto);
            }
            if (string.IsNullOrEmpty(checkRepeat))
            {
                return uflDto.UseLogID;
            }
            else
            {
                return checkRepeat;
            }
        }

        private string CheckRepeat(EAP_UseFunctionLogDTO uflDto)
        {
            // A record counts as a repeat only when account, user, task, function tag and version
            // all match.
            string where = string.Format("Acaa_Num='{0}' and userID = '{1}' and taskID = '{2}' and functionTag = '{3}' and Version = '{4}'", EscapeSql(uflDto.Acaa_Num), EscapeSql(uflDto.UserID), EscapeSql(uflDto.TaskID), EscapeSql(uflDto.FunctionTag), uflDto.Version);
            loginRest.Warn("CheckRepeat:" + where);
            string ids = UseFunctionLogCacheManager.GetID(where);
            loginRest.Warn("CheckRepeat ID: " + ids);
            return ids;
        }
        #endregion

        #region 取消在线用户功能

        /// <summary>
        /// 清除指定ID的相应功能使用情况．如果数据插在UserSession中，则清除两行
        /// </summary>
        /// <param name="uflID"></param>
        public bool ClearFunctionAsID(string uflID)
        {
            // Remove returns the number of records removed, and success means at least one was.
            // Account 0 is passed as the target.
            return UseFunctionLogCacheManager.Remove("UseLogID = '" + EscapeSql(uflID) + "'", 0) > 0 ? true : false;
        }
        /// <summary>
        /// 清除指定ID的相应功能使用情况．如果数据插在UserSession中，则清除两行
        /// </summary>
        /// <param name="uflID"></param>
        public bool ClearFunctionExceptSelf(string uflID,int cacc_num)
        {
            IUser user = TPContext.Current.User;
            string strwhere = " UseLogID = '" + EscapeSql(uflID) + "'";

            if (user != null)
            {
                // When a user is in context, that user's own SYS11001 record is kept even if it
                // carries the given UseLogID.
                strwhere += " and id not in (select id from eap_mutex where UserName='" + user.UserName + "' and FunctionTag='SYS11001')";
            }

            return UseFunctionLogCacheManager.Remove(strwhere, cacc_num) > 0 ? true : false;
        }
        /// <summary>
        /// 清除指定ID的相应功能使用情况．如果数据插在UserSession中，则清除两行
        /// </summary>
        /// <param name="uflID"></param>
        public bool ClearFunctionAsID(string uflID, int cacc_num)
        {
            // Same as the single-argument overload, but the removal is directed at the given
            // account number.
            return UseFunctionLogCacheManager.Remove("UseLogID = '" + EscapeSql(uflID) + "'", cacc_num) > 0 ? true : false;
        }

        /// <summary>
        /// 清除当前PC用户正在使用的指定程序访问信息
        /// </summary>
        /// <param name="functionTag"></param>
        public bool ClearApplyAsFunction(string functionTag)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Removes every record of this function tag in the current user's account and version,
            // whoever owns it.
            if (userInfo != null)
                return UseFunctionLogCacheManager.Remove("FunctionTag = '" + EscapeSql(functionTag) + "' and Acaa_Num = '" + userInfo.AccountNum + "' AND Version = '" + userInfo.VersionType.ToString() + "'", 0) > 0 ? true : false;

            return false;
        }

        /// <summary>
        /// 清除指定账套的程序访问信息
        /// </summary>
        /// <param name="acaaNum"></param>
        /// <param name="functionTag"></param>
        public bool ClearApplyAsFunction(string acaaNum, string functionTag)
        {
            //增加账套类型控制
            try
            {
                // Normalizes the account number, so "003" becomes "3". Text that is not numeric is
                // logged and used unchanged.
                acaaNum = Convert.ToInt32(acaaNum).ToString();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            // Without a user, no version clause is added, so records of every version for that tag
            // and account match.
            string strWhere = "FunctionTag = '" + EscapeSql(functionTag) + "' and Acaa_Num = '" + EscapeSql(acaaNum) + "'";
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
                strWhere += " AND Version = '" + userInfo.VersionType.ToString() + "'";

            return UseFunctionLogCacheManager.Remove(strWhere, 0) > 0 ? true : false;
        }

        public bool ClearApplyAsFunctions(string url, List<string> functions,string taskID)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                try
                {
                    // One removal is made per function tag, each limited to the current user,
                    // account, task ID and version. An empty list removes nothing and still
                    // returns true. Any failure is rethrown as a new Exception with the same
                    // message.
                    foreach (string function in functions)
                    {
                        UseFunctionLogCacheManager.Remove("FunctionTag = '" + EscapeSql(function) + "' and Acaa_Num = '" + userInfo.AccountNum + "' and userid = '" + userInfo.UserID + "' and [taskID] = '" + EscapeSql(taskID) + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
                    }
                }
                catch (System.Exception exp)
                {
                    throw new Exception(exp.Message);
                }

                return true;
            }
            return false;
        }

        public bool ClearApplyAsFunctions(string url, List<string> functions)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                try
                {
                    // The task ID is taken from the URL by URLHelp.GetTaskIDByUrl and then used in
                    // each removal.
                    string taskid = URLHelp.GetTaskIDByUrl(url);
                    foreach (string function in functions)
                    {
                        UseFunctionLogCacheManager.Remove("FunctionTag = '" + EscapeSql(function) + "' and Acaa_Num = '" + userInfo.AccountNum + "' and userid = '" + userInfo.UserID + "' and [taskid] = '" + EscapeSql(taskid) + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
                    }
                }
                catch (System.Exception exp)
                {
                    throw new Exception(exp.Message);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 清除指定账套的程序访问信息
        /// </summary>
        /// <param name="url"></param>
        /// <param name="acaaNum"></param>
        /// <param name="functions"></param>
        public bool ClearApplyAsFunctions(string url, string acaaNum, List<string> functions)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                try
                {
                    // This conversion is inside the try, so an account that is not numeric is
                    // rethrown as an Exception, unlike the overloads that log and carry on. Each
                    // removal here matches on URL rather than task ID.
                    acaaNum = Convert.ToInt32(acaaNum).ToString();
                    foreach (string function in functions)
                    {
                        UseFunctionLogCacheManager.Remove("FunctionTag = '" + EscapeSql(function) + "' and Acaa_Num = '" + acaaNum + "' and userid = '" + userInfo.UserID + "' and [url] = '" + EscapeSql(url) + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
                    }
                }
                catch (System.Exception exp)
                {
                    throw new Exception(exp.Message);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 清除正在当前系统使用中的PC程序信息
        /// </summary>
        public void ClearApplyAsAccount()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                // Removes every record of the current user's account and version, for all users of
                // that account.
                UseFunctionLogCacheManager.Remove("Acaa_Num = '" + userInfo.AccountNum + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
            }
        }

        public void ClearApplyAsAccount(string acaaNum)
        {
            //增加账套类型控制
            DBSession testdbSession = DBSessionFactory.getUserCtrlTranSession("uftcenter");
            testdbSession.close();
            try
            {
                // Normalizes the account number, so "003" becomes "3". If the conversion fails,
                // the error is logged and the original text is used.
                acaaNum = Convert.ToInt32(acaaNum).ToString();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }


            string strWhere = "Acaa_Num = '" + EscapeSql(acaaNum) + "'";

            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                 // The version clause is added only when a user is in context.
                 strWhere += " AND Version = '" + userInfo.VersionType.ToString() + "'";
            }
            UseFunctionLogCacheManager.Remove(strWhere , 0);


        }

        public void ClearApplyAsOrganUser(string idMarketingOrgan)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                string strWhere = string.Empty;
                // An administrator's records are removed across every account of the version.
                // Other users are limited to their own account and current ClientType.
                if (userInfo.IsAdmin)
                {
                    strWhere += "UserID = '" + userInfo.UserID + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                else
                {
                    strWhere += "UserID = '" + userInfo.UserID + "' and Acaa_Num = '" + userInfo.AccountNum + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                    strWhere += " and ClientType='" + userInfo.ClientType + "'";
                }
                // A blank organ id adds no condition, which is how ClearApplyAsUser removes every
                // record the rules above match.
                if (!string.IsNullOrWhiteSpace(idMarketingOrgan))
                {
                    strWhere += " and idMarketingOrgan='" + EscapeSql(idMarketingOrgan) + "'";
                }
                log.Warn(string.Format("clear userinfo2.strWhere:{0}", strWhere));
                UseFunctionLogCacheManager.Remove(strWhere, 0);
            }
        }
        /// <summary>
        /// 清除当前用户的所有程序运行会话
        /// </summary>
        public void ClearApplyAsUser()
        {
            // Passing an empty organ id leaves the organ condition out.
            ClearApplyAsOrganUser(string.Empty);
        }




        /// <summary>
        /// 清除 登陆功能的当前用户的所有程序运行会话,notice:目前只用于在启用在线锁屏保护时使用该方法
        /// </summary>
        public void ClearApplyAsUserButLogin()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                string strWhere = string.Empty;
                if (userInfo.IsAdmin)
                {
                    // Same scope as ClearApplyAsOrganUser, except that records tagged SYS11001 are
                    // kept, so a locked screen does not drop the login record.
                    strWhere += "UserID = '" + userInfo.UserID + "' and Version = '" + userInfo.VersionType.ToString() + "' and FunctionTag<>'SYS11001'";
                }
                else
                {
                    strWhere += "UserID = '" + userInfo.UserID + "' and Acaa_Num = '" + userInfo.AccountNum + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                    strWhere += " and ClientType='" + userInfo.ClientType + "' and FunctionTag<>'SYS11001'";
                }
                log.Warn(string.Format("clear userinfo2.strWhere:{0}", strWhere));
                UseFunctionLogCacheManager.Remove(strWhere, 0);
            }
        }

        /// <summary>
        /// 清除当前用户指定ticket的程序运行信息
        /// 注意：官网加载示例数据选择保留当前用户的会话时使用该方法，请勿轻易修改该方法．
        /// ClearApplyAsUser()方法同时会将登录功能点清除，此方法保留会话信息，
        /// 仅清除该账套中该用户的任务信息．
        /// </summary>
        /// <param name="taskID"></param>
        public void ClearApplyAsUserBySession(string taskID)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Both a user and a data source are needed; otherwise only the reason is logged.
            if (userInfo != null && !string.IsNullOrEmpty(userInfo.DataSource))
            {
                string strWhere = string.Empty;
                if (userInfo.IsAdmin)
                {
                    strWhere += "UserID = '" + userInfo.UserID + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                else
                {
                    strWhere += "UserID = '" + userInfo.UserID + "' and Acaa_Num = '" + userInfo.AccountNum + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }

                // The count check matches without ClientType, but the removal below also requires
                // the user's ClientType. A task found under another client type is therefore
                // counted but not removed.
                if (UseFunctionLogCacheManager.GetCount(strWhere + " and TaskID = '" + EscapeSql(taskID) + "'") > 0)
                {
                    strWhere += " and ClientType='" + userInfo.ClientType + "'";
                    log.Warn(string.Format("clear userinfo.sessionid:{0},strWhere:{1}", taskID, strWhere));
                    UseFunctionLogCacheManager.Remove(strWhere + " and TaskID = '" + EscapeSql(taskID) + "'", 0);
                }
            }
            else
            {
                if (userInfo == null)
                    log.Warn("ClearApplyAsUserBySession 失败， userInfo is null");
                else
                    log.Warn("ClearApplyAsUserBySession 失败， userInfo.DataSource null?:" + string.IsNullOrEmpty(userInfo.DataSource));
            }
        }


        public void ClearApplyAsUser(string accountNum, string userID)
        { 
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                string strWhere = string.Empty;
                // An administrator caller removes the given user's records in every account of the
                // version. Any other caller is limited to the given account.
                if (userInfo.IsAdmin)
                {
                    strWhere += "UserID = '" + EscapeSql(userID) + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                else
                {
                    strWhere += "UserID = '" + EscapeSql(userID) + "' and Acaa_Num = '" + EscapeSql(accountNum) + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                UseFunctionLogCacheManager.Remove(strWhere, 0);
            }

        }
        /// <summary>
        /// 按账套和用户名清理functionTag为工作流的用户,向工作流提供的清除方法
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="userName"></param>
        public void ClearMutexByUserName(string accountNum, string userName)
        {

            // Matches only user name and account, with no version clause and no check of the
            // current user.
            UseFunctionLogCacheManager.Remove("userName = '" + EscapeSql(userName) + "' and Acaa_Num = '" + EscapeSql(accountNum) + "' ", 0);
        }

        /*
         * parametertype="System.String" 清除当前用户taskID的程序运行信息
         */
        public void ClearMutex(string taskID)
        {
            // Task IDs that ServerConstants.BadWords rejects are logged and ignored without
            // removing anything.
            if (BadWords(taskID))
            {
                log.Warn("存在危险字符：taskId=" + taskID);
                return;
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // A missing or logged-out user raises SessionException instead of returning quietly.
            if (userInfo != null && userInfo.IsLogin)
            {
                string strWhere = string.Empty;
                if (userInfo.IsAdmin)
                {
                    // An administrator's task is matched in any account of the version; other
                    // users also need their own account number.
                    strWhere += String.Format("UserID = '{0}' and Version = '{1}'  and taskid='{2}'", userInfo.UserID, userInfo.VersionType, EscapeSql(taskID));
                }
                else
                {
                    strWhere += String.Format("UserID = '{0}' and Acaa_Num = '{1}' and Version = '{2}' and taskid='{3}'", userInfo.UserID, userInfo.AccountNum, userInfo.VersionType, EscapeSql(taskID));
                }
                log.Warn(string.Format("clear userinfo3.sessionid:{0},strWhere:{1}", taskID, strWhere));
                UseFunctionLogCacheManager.Remove(strWhere, 0);
            }
            else
            {
                throw new SessionException();
            }
        }
        /// <summary>
        /// 清除当前用户taskID的程序运行信息,清除指定功能的用户
        /// </summary>
        /// <param name="taskID"></param>
        public void ClearMutex(string taskID,string functionCode)
        {
            if (BadWords(taskID) || BadWords(functionCode))
            {
                log.Warn("存在危险字符：taskId=" + taskID + ";functionCode=" + functionCode);
                return;
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Unlike the single-argument overload, a null user is not checked before IsLogin is
            // read.
            if (userInfo.IsLogin)
            {
                string strWhere = string.Empty;
                if (userInfo.IsAdmin)
                {
                    strWhere += String.Format("UserID = '{0}' and Version = '{1}'  and taskid='{2}' and functiontag='{3}'", userInfo.UserID, userInfo.VersionType, EscapeSql(taskID), EscapeSql(functionCode));
                }
                else
                {
                    strWhere += String.Format("UserID = '{0}' and Acaa_Num = '{1}' and Version = '{2}' and taskid='{3}' and functiontag='{4}'", userInfo.UserID, userInfo.AccountNum, userInfo.VersionType, EscapeSql(taskID), EscapeSql(functionCode));
                }
                log.Warn(string.Format("clear userinfo4.sessionid:{0},strWhere:{1}", taskID, strWhere));
                UseFunctionLogCacheManager.Remove(strWhere, 0);
            }
            else
            {
                throw new SessionException();
            }
        }

        /// <summary>
        /// All the checks for rejected input words go through ServerConstants.BadWords.
        /// </summary>
        private bool BadWords(string parameters)
        {
            return ServerConstants.BadWords(parameters);
        }

        /// <summary>
        /// 清除当前用户taskID的程序运行信息,清除指定功能的用户
        /// </summary>
        /// <param name="taskID"></param>
        public void ClearMutex(string taskID, IList<string> functionCodes)
        {
            if (BadWords(taskID))
            {
                log.Warn("存在危险字符：taskId=" + taskID);
                return;
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo.IsLogin)
            {
                //判断功能点数组是否存在，如果不存在，清除当前服务器端会话所有的任务
                if (functionCodes.Count > 0)
                {
                    // Each function code gets its own removal. A rejected code stops the loop with
                    // return, so removals already made for earlier codes stay done. An empty list
                    // removes every record of the task instead.
                    foreach (string functionCode in functionCodes)
                    {
                        if (BadWords(functionCode))
                        {
                            log.Warn("存在危险字符：taskId=" + taskID);
                            return;
                        }
                        string strWhere = string.Empty;
                        if (userInfo.IsAdmin)
                        {
                            strWhere += String.Format("UserID = '{0}' and Version = '{1}'  and taskid='{2}' and functiontag = '{3}'", userInfo.UserID, userInfo.VersionType, EscapeSql(taskID), EscapeSql(functionCode));
                        }
                        else
                        {
                            strWhere += String.Format("UserID = '{0}' and Acaa_Num = '{1}' and Version = '{2}' and taskid='{3}' and functiontag = '{4}'", userInfo.UserID, userInfo.AccountNum, userInfo.VersionType, EscapeSql(taskID), EscapeSql(functionCode));
                        }
                        UseFunctionLogCacheManager.Remove(strWhere, 0);
                    }
                }
                else
                {
                    string strWhere = string.Empty;
                    if (userInfo.IsAdmin)
                    {
                        strWhere += String.Format("UserID = '{0}' and Version = '{1}'  and taskid='{2}'", userInfo.UserID, userInfo.VersionType, EscapeSql(taskID));
                    }
                    else
                    {
                        strWhere += String.Format("UserID = '{0}' and Acaa_Num = '{1}' and Version = '{2}' and taskid='{3}'", userInfo.UserID, userInfo.AccountNum, userInfo.VersionType, EscapeSql(taskID));
                    }
                    UseFunctionLogCacheManager.Remove(strWhere, 0);
                }

            }
            else
            {
                throw new SessionException();
            }
        }

        /// <summary>
        /// 清除指定URL的程序访问信息
        /// </summary>
        /// <param name="url"></param>
        public void ClearApplyAsUrl(string url)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                // Matches the current user, account, URL and version.
                UseFunctionLogCacheManager.Remove("UserID = '" + userInfo.UserID + "' and Acaa_Num = '" + userInfo.AccountNum + "' and [Url] = '" + EscapeSql(url) + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
            }
        }

        /// <summary>
        /// 清除指定URL的程序访问信息
        /// </summary>
        /// <param name="url"></param>
        public void ClearApplyAsUrl(string url, string acaaNum)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                try
                {
                    // Normalizes the account number, so "003" becomes "3". Text that is not
                    // numeric is logged and used unchanged.
                    acaaNum = Convert.ToInt32(acaaNum).ToString();
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
                UseFunctionLogCacheManager.Remove("UserID = '" + userInfo.UserID + "' and Acaa_Num = '" + EscapeSql(acaaNum) + "' and [Url] = '" + EscapeSql(url) + "' and Version = '" + userInfo.VersionType.ToString() + "'", 0);
            }
        }

        /// <summary>
        /// 清除当前用户的面向PC的应用程序，一般退出时使用
        /// </summary>
        public void ClearApply()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                // With a user, every record of that user's version is removed, for all users and
                // accounts. Without a user, the cache manager's cache is reset.
                UseFunctionLogCacheManager.Remove("Version = '" + userInfo.VersionType.ToString() + "'", 0);
            }
            else
            {
                UseFunctionLogCacheManager.ResetCache();
            }

        }
        #endregion

        public bool LogoutFunction(string url, string functionTag)
        {
            // A URL or tag that ServerConstants.BadWords rejects returns false without removing
            // anything.
            if (BadWords(url) || BadWords(functionTag))
            {
                log.Warn("存在危险字符：url=" + url + "functionTag=" + functionTag);
                return false;
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // A user with a non-blank UserID is required. The account number is converted with no
            // try around it, so an account that is not numeric throws here.
            if (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.UserID))
            {
                //增加账套类型控制
                String acaaNum = Convert.ToInt32(userInfo.AccountNum).ToString();
                string taskID = URLHelp.GetTaskIDByUrl(url);
                //移动站点时的注销

                string strWhere = string.Empty;

                // When the URL carries a task ID, all of the user's records for that task are
                // removed whatever their function tag. Otherwise the function tag and the exact
                // URL must both match.
                if (!string.IsNullOrEmpty(taskID))
                {
                    strWhere += "Acaa_Num = '" + acaaNum + "' and userid= '" + userInfo.UserID + "' and [taskID] = '" + EscapeSql(taskID) + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                else
                {
                    strWhere += "FunctionTag = '" + EscapeSql(functionTag) + "' and Acaa_Num = '" + acaaNum + "' and userid= '" + userInfo.UserID + "' and [url] = '" + EscapeSql(url) + "' and Version = '" + userInfo.VersionType.ToString() + "'";

                }
                // True only when at least one record was removed.
                return UseFunctionLogCacheManager.Remove(strWhere, 0) > 0;
            }
            return false;
        }

        public bool LogoutFunction(string url, string acaaNum, string functionTag)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                //增加账套类型控制
                try
                {
                    // Normalizes the account number, so "003" becomes "3". Text that is not
                    // numeric is logged and used unchanged.
                    acaaNum = Convert.ToInt32(acaaNum).ToString();
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
                string taskID = URLHelp.GetTaskIDByUrl(url);
                //移动站点时的注销
                string strWhere = string.Empty;

                // Same choice as the two-argument overload: the task ID from the URL takes
                // precedence, and function tag with URL is the fallback.
                if (!string.IsNullOrEmpty(taskID))
                {
                    strWhere += "Acaa_Num = '" + EscapeSql(acaaNum) + "' and userid= '" + userInfo.UserID + "' and [taskID] = '" + EscapeSql(taskID) + "' and Version = '" + userInfo.VersionType.ToString() + "'";
                }
                else
                {
                    strWhere += "FunctionTag = '" + EscapeSql(functionTag) + "' and Acaa_Num = '" + EscapeSql(acaaNum) + "' and userid= '" + userInfo.UserID + "' and [url] = '" + EscapeSql(url) + "' and Version = '" + userInfo.VersionType.ToString() + "'";

                }

                return UseFunctionLogCacheManager.Remove(strWhere, 0) > 0;
            }
            return false;
        }

        /// <summary>
        /// 退出登陆
        /// </summary>
        /// <param name="functionTag"></param>
        /// <param name="version"></param>
        public bool LogoutFunctionSystem(string functionTag, VersionTypeEnum version)
        {
            // Removes every record with this tag in the given version, across all users and
            // accounts.
            return UseFunctionLogCacheManager.Remove("FunctionTag = '" + EscapeSql(functionTag) + "' and Version = '" + version.ToString() + "'", 0) > 0;
        }

        #region 刷新会话
        public void RefreshTaskTime(string accountNum, string userID, VersionTypeEnum version)
        {
            try
            {
                // Normalizes the account number; if the conversion fails, the error is logged and
                // the original text is kept.
                accountNum = Convert.ToInt32(accountNum).ToString();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            // The refresh matches every record of the account and user pair.
            UseFunctionLogCacheManager.RefreshTaskTime("Acaa_Num = '" + EscapeSql(accountNum) + "' and userid= '" + EscapeSql(userID) + "'" + "  ");
        }
        #endregion

        #region 正在使用某个功能的站点列表

        /// <summary>
        /// 获取正在使用某个功能的站点个数
        /// </summary>
        /// <param name="functionCode"></param>
        /// <returns></returns>
        public int GetSiteCountByFunction(string functionCode)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Each count below reads the VersionType from the current user, so a UserInfo must be
            // in context.
            return UseFunctionLogCacheManager.GetCountByFunction(functionCode, userInfo.VersionType);
        }

        public int GetSiteCountByModelClassType(ModelTypeEnum modelClassType)
        {
            //增加过滤条件账套类型 模块添加账套类型
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // The model type and the current version are passed through.
            return UseFunctionLogCacheManager.GetCountByModelClassType(modelClassType, userInfo.VersionType);
        }

        public int GetSiteCountByModelClassType(string userId, ModelTypeEnum modelClassType)
        {
            //增加过滤条件账套类型
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Also narrowed to one user ID.
            return UseFunctionLogCacheManager.GetCountByModelClassType(userId, modelClassType, userInfo.VersionType);
        }


        public int GetSiteCountByModelClassType(string userId, ModelTypeEnum modelClassType, List<ModelTypeEnum> modelTypes)
        {
            //增加过滤条件账套类型
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Also passes the extra list of model types through.
            return UseFunctionLogCacheManager.GetCountByModelClassType(userId, modelClassType, modelTypes, userInfo.VersionType);
        }

        public int GetSiteCountByModelClassType(string userId, string modelClassType)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Takes the model type as text instead of an enum value.
            return UseFunctionLogCacheManager.GetCountByModelClassType(userId, modelClassType, userInfo.VersionType);
        }

        public int GetOccupiedCountByModelClassType(string userID, ModelTypeEnum modelClassType)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Counts occupied entries for the user and model type in the current version.
            return UseFunctionLogCacheManager.GetOccupiedCountByModelClassType(userID, modelClassType, userInfo.VersionType);
        }
        #endregion

        private string ConvertAccountsFromList(List<Dictionary<string, object>> accountList)
        {
            string accountString = string.Empty;

            foreach (Dictionary<string, object> account in accountList)
            {
                // Each number is added as ",'n'" and the leading comma is cut off afterwards. For
                // example, "1" and "5" give ",'1','5'" and then "'1','5'". An empty list gives "".
                accountString = string.Format("{0},'{1}'", accountString, account["cacc_num"].ToString());
            }
            if (!string.IsNullOrEmpty(accountString))
            {
                accountString = accountString.Remove(0, 1);
            }

            return accountString;
        }

        private string GetAccFilterSqlByAdmin(UserInfo userInfo, string defaultWhenIsnull, int type)
        {
            string strWhere = string.Empty;
            var accountService = ServiceFactory.getService<IAccount>();
            // The accounts come from the card number and CDKey, joined into a quoted list.
            string accinfo = ConvertAccountsFromList(accountService.GetAccountsByCardNo(userInfo.CardNo, userInfo.CDKey));

            // With no accounts, the caller's fallback is returned; GetUserAllCategory passes "1=0"
            // and GetAccountAllCategory passes "".
            if (string.IsNullOrEmpty(accinfo))
            {
                strWhere = defaultWhenIsnull;
            }
            else
            {
                // Type 1 returns a full condition such as " Acaa_Num in('1','5') and Version='…'".
                // Any other type returns only the quoted list, for use inside an IN clause.
                if (type == 1)
                {
                    strWhere = string.Format(" Acaa_Num in({0}) and Version='{1}'", accinfo, userInfo.VersionType);
                }
                else
                {
                    strWhere = accinfo;
                }
            }

            return strWhere;
        }
    }
}
