/*
 * Provides the data access base for report entities and a small cache of Hashtables.
 * FormReportCacheManager prefixes each key with "FormReport_" and both stores and hands out
 * shallow clones. A caller therefore changes cached data only by reading a copy, editing it and
 * writing it back through Update, as RemoveCache does. ReportBusinessEntity gets a database
 * session from Command, which requires a UserInfo in the current user session. Its helpers run SQL
 * on that session, log failures through WiteLog and return a default value (0, false, an empty
 * table or null) instead of throwing.
 */
namespace Ufida.T.EAP.FormReport.BE
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.SqlClient;
    using Ufida.T.EAP.Aop.Session;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.DBLayer;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.Logging;
    using Ufida.T.EAP.VCache;

    public sealed class FormReportCacheManager
    {
        private const string BASEKEY = "FormReport_";

        /// <summary>
        /// Same as Update: true when storing succeeds, false when it threw.
        /// </summary>
        public static bool AddTo(string key, Hashtable _Hashtable)
        {
            return Update(key, _Hashtable);
        }

        private static string CreateKey(string subKey)
        {
            return ("FormReport_" + subKey);
        }

        public static bool Exists(string key)
        {
            string _key = CreateKey(key);
            return CacheManager.HasCache(_key);
        }

        /// <summary>
        /// Returns an empty Hashtable when the cache or the key is absent, so callers never get
        /// null here; otherwise a shallow clone of the stored table.
        /// </summary>
        public static Hashtable GetData(string key)
        {
            string _key = CreateKey(key);
            if (CacheManager.HasCache(_key))
            {
                ICache cache = CacheManager.getMemoryCache(_key);
                if (cache.Contains(_key))
                {
                    return (cache[_key].Clone() as Hashtable);
                }
                return new Hashtable();
            }
            return new Hashtable();
        }

        public static void RemoveAt(string key)
        {
            string _key = CreateKey(key);
            CacheManager.RemoveCache(_key);
        }

        /// <summary>
        /// Stores a shallow clone, so later edits to the caller's table do not reach the cache; an
        /// existing cache is removed and set again around the add, and any exception yields false.
        /// </summary>
        public static bool Update(string key, Hashtable _Hashtable)
        {
            string _key = CreateKey(key);
            try
            {
                ICache objCache;
                if (CacheManager.HasCache(_key))
                {
                    objCache = CacheManager.getMemoryCache(_key);
                    CacheManager.RemoveCache(_key);
                    objCache.Add(_key, (Hashtable) _Hashtable.Clone());
                    CacheManager.SetMemoryCache(_key, objCache);
                    return true;
                }
                objCache = CacheManager.getMemoryCache(_key);
                objCache.Add(_key, (Hashtable) _Hashtable.Clone());
                CacheManager.SetMemoryCache(_key, objCache);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
    }

    /// <summary>
    /// Base for report entities. Each helper opens a session through Command, logs any failure
    /// instead of throwing it and closes the session in finally (Reader only when it returns no reader).
    /// </summary>
    public abstract class ReportBusinessEntity
    {
        /// <summary>
        /// One logger shared by every subclass and named after this base type.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(ReportBusinessEntity));

        protected ReportBusinessEntity()
        {
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; a null value throws NullReferenceException.
        /// </summary>
        public static string FilterSpecialValue(string fieldValue)
        {
            string ReturnValue = "";
            ReturnValue = fieldValue.Replace("'", "''");
            return ReturnValue;
        }

        /// <summary>
        /// Shared by Create, Del, Execute and Update; returns what executeNonQuery returns, or 0
        /// after logging the statement and message when it throws.
        /// </summary>
        private static int GetSqlResult(string sql)
        {
            int re = 0;
            // Each read of Command builds a new session, so the statement runs on the session kept
            // here, the one closed below.
            DBSession sameSession = Command;
            try
            {
                re = sameSession.executeNonQuery(sql);
            }
            catch (Exception ex)
            {
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                sameSession.close();
            }
            return re;
        }

        protected int Create(string sql)
        {
            // An empty statement returns 0 without opening a session, here and in Del, Execute and
            // Update; a null one throws at sql.Length.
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

        protected int Execute(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        protected int ExecuteQuery(string sql, SqlParameter[] _SqlParameters)
        {
            int result = 0;
            DBSession sameSession = Command;
            try
            {
                result = sameSession.executeNonQuery(sql, _SqlParameters);
                // Parameters are cleared on success and on failure because an ADO.NET SqlParameter
                // can belong to only one parameter collection, which lets the caller's array be
                // added to another command.
                sameSession.Command.Parameters.Clear();
            }
            catch (Exception ex)
            {
                sameSession.Command.Parameters.Clear();
                WiteLog(sql + " Execute: " + ex.Message);
            }
            finally
            {
                sameSession.close();
            }
            return result;
        }

        /// <summary>
        /// Returns an empty UFTable when the query throws, so a caller cannot tell a failure from a
        /// query with no rows.
        /// </summary>
        public static UFTable GetData(string sql)
        {
            UFTable table = new UFTable();
            DBSession sameSession = Command;
            try
            {
                table = sameSession.findTable(sql);
            }
            catch (Exception Error)
            {
                WiteLog(sql + " Execute" + Error.Message);
            }
            finally
            {
                sameSession.close();
            }
            return table;
        }

        /// <summary>
        /// True only when the query runs and its reader has at least one row; a failing query gives
        /// false.
        /// </summary>
        public bool HasRow(string sql)
        {
            bool result = false;
            DbDataReader Rs = null;
            DBSession sameSession = Command;
            try
            {
                Rs = sameSession.getReader(sql);
                result = Rs.HasRows;
            }
            catch (Exception Error)
            {
                WiteLog(sql + " Execute: " + Error.Message);
            }
            finally
            {
                sameSession.close();
                if (Rs != null)
                {
                    Rs.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Uses double.TryParse with the current culture, so "1e3" and " 12 " give true while null
        /// or "" give false.
        /// </summary>
        public bool IsNumber(string strNumber)
        {
            double Number = 0;
            if (!double.TryParse(strNumber, out Number))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// The reader is read on the session kept here, which stays open for the caller (who closes
        /// the reader); the session is closed only when the query fails, and the result is then null.
        /// </summary>
        protected DbDataReader Reader(string sql)
        {
            DbDataReader result = null;
            DBSession sameSession = Command;
            try
            {
                result = sameSession.getReader(sql);
            }
            catch (Exception Error)
            {
                WiteLog(sql + " Execute: " + Error.Message);
            }
            finally
            {
                if (result == null)
                {
                    sameSession.close();
                }
            }
            return result;
        }

        /// <summary>
        /// GetData hands back a copy, so the removal takes effect only once the edited copy is
        /// written back through Update; for a module key with no cache, an empty table ends up
        /// stored.
        /// </summary>
        public void RemoveCache(string CacheModulKey, string DataKey)
        {
            Hashtable _Hashtable = FormReportCacheManager.GetData(CacheModulKey);
            _Hashtable.Remove(DataKey);
            FormReportCacheManager.Update(CacheModulKey, _Hashtable);
        }

        protected int Update(string sql)
        {
            if (sql.Length <= 0)
            {
                return 0;
            }
            return GetSqlResult(sql);
        }

        public static DBSession Command
        {
            get
            {
                // Throws SessionException when the current user session carries no UserInfo; each
                // helper reads Command before its try, so this exception reaches the caller
                // unlogged.
                UserSession session = SessionManager.getSession();
                UserInfo info = session["UserInfo"] as UserInfo;
                if (info == null)
                {
                    throw new SessionException();
                }
                return DBSessionFactory.getDBSession();
            }
        }

        public enum BEOperateType
        {
            Create,
            Update,
            Delete,
            Select
        }

        /// <summary>
        /// Writes at error level through the shared logger.
        /// </summary>
        public static void WiteLog(string log)
        {
            _log.Error(log);
        }

    }
}
