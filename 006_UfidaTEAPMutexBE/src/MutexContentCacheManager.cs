/*
 * Per-data-source cache of MutexContent rows, loaded once under a lock. MutexContentBE calls
 * ResetCache after each write. Lookups filter the cached rows by MutexType. Types 1, 3 and 5
 * return the MutexFunction values of one function tag, while types 2 and 4 return the FunctionTag
 * values of every row of that type. Both come back in a quoted, comma-joined form.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.EAP.Mutex.BE
{
    using Dal;
    using DTO;

    /// <summary>
    /// 互斥内容缓存（按数据源缓存 EAP_MutexContent）。
    /// MutexType：1 功能，2 账套，3 账套内部，4 系统，5 组织；关系以 A','B 的形式返回，可直接放入 in ('...')
    /// </summary>
    public sealed class MutexContentCacheManager
    {
        private static readonly Dictionary<string, DataTable> _cache = new Dictionary<string, DataTable>();

        private static DataTable GetTable(string ds)
        {
            lock (_cache)
            {
                DataTable dt;
                // A null data source maps to the empty-string key because string.Empty is
                // appended.
                if (!_cache.TryGetValue(ds + string.Empty, out dt))
                {
                    DBSession session = DBSessionFactory.getUserCtrlTranSession(ds);
                    try
                    {
                        dt = session.findDataTable("select FunctionTag,MutexFunction,MutexType,State from EAP_MutexContent");
                    }
                    finally
                    {
                        session.close();
                    }
                    _cache[ds + string.Empty] = dt;
                }
                return dt;
            }
        }

        /// <summary>
        /// 取某类互斥的列（functionTag 为 null 时不按功能过滤），没有时返回 null
        /// </summary>
        private static string GetRelation(string ds, int mutexType, string functionTag, string column)
        {
            List<string> list = new List<string>();
            foreach (DataRow dr in GetTable(ds).Rows)
            {
                if (Convert.ToInt32(dr["MutexType"]) == mutexType && (functionTag == null || Convert.ToString(dr["FunctionTag"]) == functionTag))
                {
                    // Single quotes are doubled so the joined text can sit inside an SQL string
                    // literal.
                    list.Add(Convert.ToString(dr[column]).Replace("'", "''"));
                }
            }
            // Example: values A and O'B give A','O''B, which a caller wraps as in ('A','O''B'). No
            // match gives null.
            return list.Count == 0 ? null : string.Join("','", list);
        }

        public static string GetFunctionMutexRelation(string ds, string functionTag)
        {
            // This lookup and the inner and organisation lookups turn no match into an empty
            // string. GetAccountMutexRelation and GetSystemMutexRelation keep null.
            return GetRelation(ds, 1, functionTag, "MutexFunction") ?? string.Empty;
        }

        public static string GetAccountMutexRelation(string ds)
        {
            return GetRelation(ds, 2, null, "FunctionTag");
        }

        public static string GetAccountInnerMutexRelation(string ds, string functionTag)
        {
            return GetRelation(ds, 3, functionTag, "MutexFunction") ?? string.Empty;
        }

        public static string GetSystemMutexRelation(string ds)
        {
            return GetRelation(ds, 4, null, "FunctionTag");
        }

        public static string GetOrganMutexRelation(string ds, string functionTag)
        {
            return GetRelation(ds, 5, functionTag, "MutexFunction") ?? string.Empty;
        }

        /// <summary>
        /// 功能登记时的任务状态，没有配置时为 Starting
        /// </summary>
        public static TaskState GetStateAsFunction(string ds, string functionTag)
        {
            foreach (DataRow dr in GetTable(ds).Rows)
            {
                // The first row for the tag with a non-null State wins, whatever its MutexType.
                // Rows with NULL State are skipped.
                if (Convert.ToString(dr["FunctionTag"]) == functionTag && dr["State"] != DBNull.Value)
                {
                    return (TaskState)Convert.ToInt32(dr["State"]);
                }
            }
            return TaskState.Starting;
        }

        public static void ResetCache(string ds)
        {
            lock (_cache)
            {
                _cache.Remove(ds + string.Empty);
            }
        }

        public static void RefreshCache(string ds)
        {
            // Drops the entry, then loads it again at once.
            ResetCache(ds);
            GetTable(ds);
        }
    }
}
