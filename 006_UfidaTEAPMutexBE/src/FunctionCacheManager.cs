/*
 * Per-data-source in-memory copy of the FunctionList columns FunctionCode, MenuCode and
 * Description, loaded on first use and shared process-wide. Every public method takes the
 * dictionary lock before touching it, and GetTable relies on that lock rather than taking its own.
 * Reads scan the cached rows, and SetDesc edits only the cached copy. ResetCache drops a data
 * source so the next read reloads it, while RefreshCache reloads at once.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.EAP.Mutex.BE
{
    using Dal;

    /// <summary>
    /// 功能列表缓存（按数据源缓存 EAP_FunctionList）
    /// </summary>
    public sealed class FunctionCacheManager
    {
        /// <summary>
        /// Keys are data source names with string.Empty appended, so a null name maps to the
        /// empty-string key instead of making Dictionary throw.
        /// </summary>
        private static readonly Dictionary<string, DataTable> _cache = new Dictionary<string, DataTable>();

        private static DataTable GetTable(string ds)
        {
            DataTable dt;
            if (!_cache.TryGetValue(ds + string.Empty, out dt))
            {
                DBSession session = DBSessionFactory.getUserCtrlTranSession(ds);
                // The session is closed even if the query throws. In that case nothing is cached,
                // and the next call queries again.
                try
                {
                    dt = session.findDataTable("select FunctionCode,MenuCode,Description from EAP_FunctionList");
                }
                finally
                {
                    session.close();
                }
                _cache[ds + string.Empty] = dt;
            }
            return dt;
        }

        /// <summary>
        /// 获取功能名称
        /// </summary>
        public static string GetDesc(string ds, string functionCode)
        {
            lock (_cache)
            {
                foreach (DataRow dr in GetTable(ds).Rows)
                {
                    // Matching ignores case, and the first matching row wins. An unknown code
                    // gives an empty string.
                    if (string.Equals(Convert.ToString(dr["FunctionCode"]), functionCode, StringComparison.OrdinalIgnoreCase))
                    {
                        return Convert.ToString(dr["Description"]);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取菜单下的功能编码
        /// </summary>
        public static List<string> GetFucntionCodes(string ds, string menuCode)
        {
            List<string> codes = new List<string>();
            lock (_cache)
            {
                foreach (DataRow dr in GetTable(ds).Rows)
                {
                    // The menu code must match exactly. A menu with no functions gives an empty
                    // list.
                    if (Convert.ToString(dr["MenuCode"]) == menuCode)
                    {
                        codes.Add(Convert.ToString(dr["FunctionCode"]));
                    }
                }
            }
            return codes;
        }

        /// <summary>
        /// 设置缓存中的功能名称
        /// </summary>
        public static void SetDesc(string ds, string functionCode, string menuCode, string desc)
        {
            lock (_cache)
            {
                DataTable dt = GetTable(ds);
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToString(dr["FunctionCode"]) == functionCode)
                    {
                        dr["MenuCode"] = menuCode;
                        dr["Description"] = desc;
                        return;
                    }
                }
                // When no row matches, a new one is appended with values in the selected column
                // order: FunctionCode, MenuCode, Description.
                dt.Rows.Add(functionCode, menuCode, desc);
            }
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
            lock (_cache)
            {
                _cache.Remove(ds + string.Empty);
                GetTable(ds);
            }
        }
    }
}
