/*
 * Base class for report entities that runs SQL through a DBSession taken from the Command property
 * and logs failures instead of throwing them. Most helpers follow one pattern: get a session, run
 * a statement or query, write any exception to the error log through WiteLog, then close the
 * session in a finally block, so a failure yields a default result (0, false, null or an empty
 * UFTable). The query helpers build on GetData and use GetDBValue to convert cell values into
 * keyed dictionaries, a quoted SQL IN list or a column-to-value map. FilterSpecialValue doubles
 * single quotes for values placed inside SQL literals.
 */
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace Ufida.T.TUFO.FormReport.BE
{
	public abstract class ReportBusinessEntity
	{
        /// <summary>
        /// Shared by Create, Execute, Update and Del; returns the affected-row count, or 0 when the
        /// statement throws, so a failure looks the same as zero rows affected.
        /// </summary>
        private static int GetSqlResult(string sql)
        {
            int result = 0;
            DBSession session = Command;
            try
            {
                result = session.executeNonQuery(sql);
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                session.close();
            }
            return result;
        }

        /// <summary>
        /// Parameters are cleared on both success and failure because an ADO.NET SqlParameter can
        /// belong to only one parameter collection, and leaving them attached would block reusing
        /// the same array on another command.
        /// </summary>
        protected int ExecuteQuery(string sql, SqlParameter[] _SqlParameters)
        {
            int result = 0;
            DBSession session = Command;
            try
            {
                result = session.executeNonQuery(sql, _SqlParameters);
                session.Command.Parameters.Clear();
            }
            catch (Exception ex)
            {
                session.Command.Parameters.Clear();
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                session.close();
            }
            return result;
        }

        /// <summary>
        /// Only checks whether the reader has rows; no row is read, and both the session and the
        /// reader are closed before returning.
        /// </summary>
        public bool HasRow(string sql)
        {
            bool hasRows = false;
            System.Data.Common.DbDataReader reader = null;
            DBSession session = Command;
            try
            {
                reader = session.getReader(sql);
                hasRows = reader.HasRows;
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                session.close();
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return hasRows;
        }

        /// <summary>
        /// Unlike the other helpers, the session is closed only when no reader was obtained; when a
        /// reader is returned, its session is left open.
        /// </summary>
        protected System.Data.Common.DbDataReader Reader(string sql)
        {
            System.Data.Common.DbDataReader reader = null;
            DBSession session = Command;
            try
            {
                reader = session.getReader(sql);
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                if (reader == null)
                {
                    session.close();
                }
            }
            return reader;
        }

        /// <summary>
        /// An empty string returns 0 without touching the database; Execute, Update and Del apply
        /// the same check before calling GetSqlResult.
        /// </summary>
        protected int Create(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        public int Execute(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        protected int Update(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        protected int Del(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        public enum BEOperateType
        {
            Create,
            Update,
            Delete,
            Select
        }

        /// <summary>
        /// Resolves the session per call. When the call context holds a "UserCtrlTranSessionDsName"
        /// value, the session for that data source is cached in the slot "UserCtrlTranSession_"
        /// plus that name. It is reused while its connection is open and is recreated otherwise. If
        /// the factory throws, the slot is cleared before rethrowing, so the next access tries
        /// again. Without a data source name, each access returns a new session from
        /// DBSessionFactory.getDBSession().
        /// </summary>
        public static DBSession Command
        {
            get
            {
                SessionManager.getSession();
                UserInfo user = (UserInfo)TPContext.Current.User;
                string dsName = CallContext.GetData("UserCtrlTranSessionDsName") as string;
                if (!string.IsNullOrEmpty(dsName))
                {
                    string slotName = string.Format("UserCtrlTranSession_{0}", dsName);
                    DBSession session = CallContext.GetData(slotName) as DBSession;
                    if (session == null || session.Conn == null || session.Conn.State != ConnectionState.Open)
                    {
                        try
                        {
                            session = DBSessionFactory.getUserCtrlTranSession(dsName);
                            CallContext.SetData(slotName, session);
                        }
                        catch (Exception ex)
                        {
                            CallContext.SetData(slotName, null);
                            throw ex;
                        }
                    }
                    return session;
                }
                return DBSessionFactory.getDBSession();
            }
        }

        /// <summary>
        /// A pageSize of 0 or less loads the whole result through findTable. Otherwise a page is
        /// fetched with findTableBatch, and a negative pageIndex is raised to 0; for example (sql,
        /// -3, 20) requests page 0 of size 20. On an exception the UFTable created up front is
        /// returned.
        /// </summary>
        public static UFTable GetData(string sql, int pageIndex, int pageSize)
        {
            UFTable result = new UFTable();
            DBSession session = Command;
            try
            {
                if (pageSize <= 0)
                {
                    result = session.findTable(sql);
                }
                else
                {
                    if (pageIndex < 0)
                    {
                        pageIndex = 0;
                    }
                    result = session.findTableBatch(sql, pageIndex, pageSize);
                }
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute" + ex.Message);
            }
            finally
            {
                session.close();
            }
            return result;
        }

        public static UFTable GetData(string sql)
        {
            return GetData(sql, 0, 0);
        }

        /// <summary>
        /// Maps the key column's text to its row. Rows with a DBNull key are skipped, and for
        /// duplicate keys the first row wins; later duplicates are ignored.
        /// </summary>
        public static Dictionary<string, DataRow> GetDataToDictionary(string sql, string keyCol)
        {
            UFTable uFTable = GetData(sql);
            Dictionary<string, DataRow> dictionary = new Dictionary<string, DataRow>();
            foreach (DataRow row in uFTable.DataTable.Rows)
            {
                string key = (row[keyCol] == DBNull.Value) ? null : row[keyCol].ToString();
                if (key != null && !dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, row);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Like the DataRow overload but converts both key and value through GetDBValue. A key that
        /// converts to null, which happens for DBNull with a reference-type T, is skipped, and the
        /// first occurrence of a duplicate key is kept.
        /// </summary>
        public static Dictionary<T, F> GetDataToDictionary<T, F>(string sql, string keyCol, string valCol)
        {
            UFTable uFTable = GetData(sql);
            Dictionary<T, F> dictionary = new Dictionary<T, F>();
            if (uFTable.DataTable != null && uFTable.DataTable.Rows.Count > 0)
            {
                foreach (DataRow current in uFTable.DataTable.Rows)
                {
                    T val = GetDBValue<T>(current[keyCol]);
                    if (val != null && !dictionary.ContainsKey(val))
                    {
                        F val2 = default(F);
                        val2 = GetDBValue<F>(current[valCol]);
                        dictionary.Add(val, val2);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Reads only the first row and maps each column name to its converted value; an empty
        /// result gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, F> GetDataRowToDictionary<F>(string sql)
        {
            UFTable uFTable = GetData(sql);
            Dictionary<string, F> dictionary = new Dictionary<string, F>();
            if (uFTable.DataTable != null && uFTable.DataTable.Rows.Count > 0)
            {
                foreach (DataColumn current in uFTable.DataTable.Columns)
                {
                    string key = current.ColumnName;
                    if (key != null && !dictionary.ContainsKey(key))
                    {
                        F val = default(F);
                        val = GetDBValue<F>(uFTable.DataTable.Rows[0][current.ColumnName]);
                        dictionary.Add(key, val);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Null and DBNull become default(T). Value types and string go through Convert.ChangeType,
        /// so a decimal 5 read as int gives 5, and an unconvertible value throws to the caller. Any
        /// other T is a direct cast.
        /// </summary>
        public static T GetDBValue<T>(object obj)
        {
            T result = default(T);
            if (obj != null && obj != DBNull.Value)
            {
                if (typeof(T).IsValueType || typeof(T).Name == "String")
                {
                    T val;
                    if (obj != null)
                    {
                        val = (T)Convert.ChangeType(obj, typeof(T));
                    }
                    else
                    {
                        T val2 = default(T);
                        val = val2;
                    }
                    result = val;
                }
                else
                {
                    result = (T)obj;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a comma-separated list of quoted values for a SQL IN clause. A DBNull becomes "0"
        /// when the column type is numeric and an empty string otherwise, so an int column holding
        /// 1, DBNull and 7 yields '1','0','7'. A text value O'Neil becomes 'O''Neil' through
        /// FilterSpecialValue. An empty result gives an empty string.
        /// </summary>
        public static string GetDataToSqlIn(string sql, string keyCol)
        {
            UFTable uFTable = GetData(sql);
            StringBuilder stringBuilder = new StringBuilder();
            string value = string.Empty;
            bool keyColIsNumberic = isNumbericColType(uFTable.DataTable.Columns[keyCol]);
            foreach (DataRow row in uFTable.DataTable.Rows)
            {
                value = ((row[keyCol] != DBNull.Value) ? row[keyCol].ToString() : (keyColIsNumberic ? "0" : string.Empty));
                // The comma goes before every value except the first, so the list has no leading
                // or trailing separator.
                stringBuilder.Append((stringBuilder.Length <= 0) ? string.Empty : ",");
                stringBuilder.Append("'");
                stringBuilder.Append(FilterSpecialValue(value));
                stringBuilder.Append("'");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// bool is counted as numeric here, so a null bool key also becomes '0'.
        /// </summary>
        private static bool isNumbericColType(DataColumn col)
        {
            Type dataType = col.DataType;
            return dataType == typeof(short) || dataType == typeof(int) || dataType == typeof(long) || dataType == typeof(decimal) || dataType == typeof(double) || dataType == typeof(byte) || dataType == typeof(float) || dataType == typeof(bool);
        }

		/// <summary>
		/// Bypasses the cached session in Command and opens a new user-controlled transaction
		/// session for dsName. The read runs inside begin and commit, and on failure the empty
		/// UFTable is returned after logging.
		/// </summary>
		public static UFTable GetData(string sql, string dsName)
        {
            UFTable result = new UFTable();
            DBSession session = DBSessionFactory.getUserCtrlTranSession(dsName);
            try
            {
                session.beginTransaction();
                result = session.findTable(sql);
                session.commit();
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute" + ex.Message);
            }
            finally
            {
                session.close();
            }
            return result;
        }

		private static ILog _log = LogManager.GetLogger(typeof(ReportBusinessEntity));
		/// <summary>
		/// Every helper in this class reports failures here, always at error level.
		/// </summary>
		public static void WiteLog(string log)
		{
			ReportBusinessEntity._log.Error(log);
		}

		public bool IsNumber(string strNumber)
		{
			double number = 0;
			// double.TryParse uses the current culture, so which decimal and group separators are
			// accepted depends on it.
			if (!double.TryParse(strNumber, out number))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 过滤数据库参数中特殊字符（主要是单引号）
		/// </summary>
		/// <param name="fieldValue">数据参数值</param>
		/// <returns>返回替换特殊字符后的数据</returns>
		public static string FilterSpecialValue(string fieldValue)
		{
			string valueAfterReplace = string.Empty;
			// Doubling each quote keeps the value inside a single-quoted SQL literal, for example
			// ab'c becomes 'ab''c' once wrapped.
			valueAfterReplace = fieldValue.Replace("'", "''");
			return valueAfterReplace;
		}

		/// <summary>
		/// 移除缓存数据
		/// </summary>
		/// <param name="CacheModulKey">缓存中模块的键值</param>
		/// <param name="DataKey">数据的键值</param>
		public void RemoveCache(string CacheModulKey, string DataKey)
		{
			// Loads the module's hashtable from the cache, removes the entry and writes the table
			// back with Update. Hashtable.Remove does nothing for an absent key but throws for a
			// null DataKey.
			Hashtable hashtable = FormReportCacheManager.GetData(CacheModulKey);
			hashtable.Remove(DataKey);
			FormReportCacheManager.Update(CacheModulKey, hashtable);
		}
	}
}
