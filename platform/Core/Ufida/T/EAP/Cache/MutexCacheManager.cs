/*
 * Keeps the in-use log in the eap_mutex table of the system data source and copies each account's
 * rows into that account's own data source. Every query opens a session through Run and closes it
 * afterwards. Where turns the caller's SQL condition (empty means all rows) into a where clause,
 * optionally narrowed to one account. Write applies a delete or update first to each affected
 * account's data source and then to the system one. Counts by function or module count distinct
 * UserID values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Mutex.DTO;

namespace Ufida.T.EAP.Cache
{
    /// <summary>
    /// 功能使用日志缓存：一个节点运行，行存于系统数据源的 eap_mutex（调用方的条件是其上的 SQL 条件）。
    /// 站点数按用户计：一个模块的站点数是正在使用其功能的不同用户数。
    /// 账套的行也写入该账套数据源的 eap_mutex，与系统的行同 id（007 在那里数账套的任务）。
    /// </summary>
    public class MutexCacheManager : IMutexCacheManager
    {
        /// <summary>
        /// The columns GetDataTable returns by default; ModelClassType, ModelClassType2 and
        /// ServerName, which Add writes, are not among them.
        /// </summary>
        private const string Columns = "id,UseLogID,UserID,UserName,PersonName,Url,HostAddress,HostName,FunctionName,State,Description,Acaa_Num,FunctionTag,Version,TaskID,ClientType,BeginTime";

        /// <summary>
        /// Each call opens its own session on the named data source (the system one when dsName is
        /// null) and closes it in finally, even when the action throws.
        /// </summary>
        private static T Run<T>(Func<DBSession, T> action, string dsName = null)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(dsName ?? DBSessionFactory.SystemDataSource);
            try
            {
                return action(session);
            }
            finally
            {
                session.close();
            }
        }

        private static string Where(string strWhere, AccountStruct acc, List<SqlParameter> paras)
        {
            // strWhere is spliced in as raw SQL inside parentheses, so an OR in it cannot escape
            // the account filter: "State=1 or State=2" with account 3 gives " where (State=1 or
            // State=2) and Acaa_Num=@acc".
            string where = " where (" + (string.IsNullOrWhiteSpace(strWhere) ? "1=1" : strWhere) + ")";
            // paras is only touched here, so callers may pass null when acc is null, as GetCount,
            // GetID and RefreshTaskTime do.
            if (acc != null && acc.AccountNum > 0)
            {
                where += " and Acaa_Num=@acc";
                paras.Add(new SqlParameter("@acc", acc.AccountNum));
            }
            return where;
        }

        /// <summary>写系统数据源的行，也写所涉账套（行的 Acaa_Num）数据源的行</summary>
        private static int Write(string sql, string where, params SqlParameter[] paras)
        {
            // The distinct account numbers are read from the system rows before those rows are
            // changed; after a system delete that list would be empty, so the account sources must
            // be written first.
            foreach (DataRow dr in Run(s => s.findDataTable("select distinct Acaa_Num from eap_mutex" + where, paras)).Rows)
                Account(dr[0], s => s.executeNonQuery(sql + where, paras));
            // The returned count covers the system data source's rows only.
            return Run(s => s.executeNonQuery(sql + where, paras));
        }

        private static void Account(object acaaNum, Func<DBSession, int> action)
        {
            // The account is looked up by its number as text; a null or DBNull Acaa_Num becomes an
            // empty string. When no account is found, nothing is run.
            AccountStruct acc = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetAccountByAccNum(Convert.ToString(acaaNum));
            if (acc != null) Run(action, acc.DsName);
        }

        private static int Count(string sql, params SqlParameter[] paras)
        {
            return Run(s => Convert.ToInt32(s.findValue(sql, paras)));
        }

        private static SqlParameter Model(string modelClassType)
        {
            // A contains-match pattern: modelClassType "A" gives "%,A,%". The queries compare it
            // with ','||ModelClassType||',' so that "A" matches in "B,A,C" but not in "AB,C".
            return new SqlParameter("@m", "%," + modelClassType + ",%");
        }

        public void Reset()
        {
            // An empty where clears every row of the system source and, through Write, of each
            // account source that a row names.
            Write("delete from eap_mutex", string.Empty);
        }

        public void Add(EAP_UseFunctionLogDTO ufld, string modelClassType, string modelClassType2, string serverName)
        {
            // The order of these 18 values must match the column list in sql, because the
            // parameters are named @p0 to @p17 by position.
            object[] values = { ufld.UseLogID, ufld.UserID, ufld.UserName, ufld.PersonName, ufld.Url, ufld.HostAddress, ufld.HostName, ufld.FunctionName, (int)ufld.State,
                ufld.Description, ufld.Acaa_Num, ufld.FunctionTag, ufld.Version.ToString(), ufld.TaskID, ufld.ClientType, modelClassType, modelClassType2, serverName };
            // Null values become DBNull.Value so that the column is written as NULL.
            SqlParameter[] paras = values.Select((v, i) => new SqlParameter("@p" + i, v ?? DBNull.Value)).ToArray();
            // {0} and {1} are empty for the system insert and "id," and "@id," for the account
            // copy, so both rows share one id.
            string sql = "insert into eap_mutex({0}UseLogID,UserID,UserName,PersonName,Url,HostAddress,HostName,FunctionName,State,Description,Acaa_Num,FunctionTag,Version,TaskID,ClientType,ModelClassType,ModelClassType2,ServerName,BeginTime) values({1}"
                + string.Join(",", paras.Select(p => p.ParameterName)) + ",getdate())";
            // select @@identity returns the id just generated for the system row.
            object id = Run(s => s.executeScalar(string.Format(sql, "", "") + "; select @@identity", paras));
            // The account copy is inserted only when ufld.Acaa_Num resolves to an account.
            Account(ufld.Acaa_Num, s => s.executeNonQuery(string.Format(sql, "id,", "@id,"), paras.Concat(new[] { new SqlParameter("@id", id) }).ToArray()));
        }

        public int Remove(string strWhere, AccountStruct accStruct)
        {
            List<SqlParameter> paras = new List<SqlParameter>();
            return Write("delete from eap_mutex", Where(strWhere, accStruct, paras), paras.ToArray());
        }

        public int GetCount(string strWhere)
        {
            // Counts rows, not distinct users as the other counts do.
            return Count("select count(*) from eap_mutex" + Where(strWhere, null, null));
        }

        public int GetCountByFunction(string functionCode, VersionTypeEnum version)
        {
            // Version is compared as the enum's name text, which is how Add stores it.
            return Count("select count(distinct UserID) from eap_mutex where FunctionTag=@f and Version=@v", new SqlParameter("@f", functionCode), new SqlParameter("@v", version.ToString()));
        }

        public int GetCountByModelClassType(string modelClassType, VersionTypeEnum version)
        {
            return Count("select count(distinct UserID) from eap_mutex where ','||ModelClassType||',' like @m and Version=@v", Model(modelClassType), new SqlParameter("@v", version.ToString()));
        }

        /// <summary>
        /// 其他用户占用的站点数（当前用户已占的站点不再计）
        /// </summary>
        public int GetCountByModelClassTypeN(string userID, string accountNum, string modelClassType, VersionTypeEnum version)
        {
            return GetCountByModelClassTypeN(userID, accountNum, modelClassType, string.Empty, version);
        }

        public int GetCountByModelClassTypeN(string userID, string accountNum, string modelClassType, string modelTypes, VersionTypeEnum version)
        {
            // userID + string.Empty turns a null user into an empty string, so the UserID<>@u test
            // still has a value.
            List<SqlParameter> paras = new List<SqlParameter> { Model(modelClassType), new SqlParameter("@v", version.ToString()), new SqlParameter("@u", userID + string.Empty) };
            string sql = "select count(distinct UserID) from eap_mutex where ','||ModelClassType||',' like @m and Version=@v and UserID<>@u";
            string[] types = modelTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (types.Length > 0)
            {
                sql += " and (" + string.Join(" or ", types.Select((t, i) => "','||ModelClassType2||',' like @t" + i)) + ")";
                paras.AddRange(types.Select((t, i) => new SqlParameter("@t" + i, "%," + t + ",%")));
            }
            return Count(sql, paras.ToArray());
        }

        public int GetOccupiedCountByModelClassType(string userID, string accountNum, string modelClassType, VersionTypeEnum version)
        {
            // Counts every user, the given user included.
            return GetCountByModelClassType(modelClassType, version);
        }

        public string GetID(string strWhere)
        {
            object id = Run(s => s.findValue("select UseLogID from eap_mutex" + Where(strWhere, null, null) + " order by id"));
            // Returns the UseLogID of the first matching row in id order, or null when none match.
            return id == null || id == DBNull.Value ? null : id.ToString();
        }

        public DataTable GetDataTable(string strWhere)
        {
            return GetDataTable(strWhere, null, null);
        }

        public DataTable GetDataTable(string strWhere, string sort)
        {
            return GetDataTable(strWhere, sort, null);
        }

        public DataTable GetDataTable(string strWhere, AccountStruct accStruct)
        {
            return GetDataTable(strWhere, null, accStruct);
        }

        public DataTable GetDataTable(string strWhere, string sort, AccountStruct accStruct)
        {
            List<SqlParameter> paras = new List<SqlParameter>();
            // sort is spliced in as the ORDER BY list; when it is empty the rows are ordered by
            // id.
            string sql = "select " + Columns + " from eap_mutex" + Where(strWhere, accStruct, paras) + " order by " + (string.IsNullOrWhiteSpace(sort) ? "id" : sort);
            return Run(s => s.findDataTable(sql, paras.ToArray()));
        }

        public DataTable GetDataTable(IList<string> columns, bool isDistinct, string strWhere, AccountStruct accStruct)
        {
            List<SqlParameter> paras = new List<SqlParameter>();
            // Column names are joined as given; isDistinct drops duplicate rows.
            string sql = "select " + (isDistinct ? "distinct " : "") + string.Join(",", columns) + " from eap_mutex" + Where(strWhere, accStruct, paras);
            return Run(s => s.findDataTable(sql, paras.ToArray()));
        }

        public IList<string> GetFieldValue(string columnName, string strWhere)
        {
            DataTable dt = GetDataTable(new List<string> { columnName }, true, strWhere, null);
            // Null column values come back as empty strings.
            return dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToList();
        }

        /// <summary>
        /// 清除异常任务：状态为异常的，或开始（刷新）时间早于锁定时间（分钟）的
        /// </summary>
        public int ClearAllException(int lockTime, string version, AccountStruct accStruct)
        {
            // The cutoff is now minus lockTime minutes, as text: lockTime 30 at 10:00 clears rows
            // begun before 09:30. Where may append @acc after these three parameters.
            List<SqlParameter> paras = new List<SqlParameter> { new SqlParameter("@v", version), new SqlParameter("@s", (int)TaskState.Exception),
                new SqlParameter("@t", DateTime.Now.AddMinutes(-lockTime).ToString("yyyy-MM-dd HH:mm:ss")) };
            return Write("delete from eap_mutex", Where("Version=@v and (State=@s or BeginTime<@t)", accStruct, paras), paras.ToArray());
        }

        public int ClearExceptionExceptMB(int lockTime, string version)
        {
            // Passes no account, so matching rows of every account are cleared.
            return ClearAllException(lockTime, version, null);
        }

        public void RefreshTaskTime(string strWhere)
        {
            // Setting BeginTime to now keeps a live task from being cleared as stale by
            // ClearAllException.
            Write("update eap_mutex set BeginTime=getdate()", Where(strWhere, null, null));
        }
    }
}
