/*
 * Forwards resource-text lookups to the EAP resource helper. GetIdSqlList cuts ids into quoted,
 * comma-joined chunks for SQL in-lists, and AbstractSyncReference.GetIdSqlList calls it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.BAP.BusinessApplication.Util
{
    /// <summary>资源文本：同 EAP.ErrorInfo.ResourceHelper（资源文件不在这里，返回键）</summary>
    public static class BapResourceHelper
    {
        public static string GetGlobalResourceText(string resourceFile, string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetGlobalResourceText(resourceFile, key); }
    }

    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue(resourceFile, key); }
    }

    public static class SyncReferenceHelper
    {
        /// <summary>The ids as quoted, comma-joined lists of at most count ids each (for "in (...)").</summary>
        public static IList<string> GetIdSqlList(IList ids, int count)
        {
            List<string> lists = new List<string>();
            List<string> part = new List<string>();
            foreach (object id in ids)
            {
                // Null ids are skipped and do not count toward the chunk size.
                if (id == null) continue;
                // Embedded single quotes are doubled so that each id stays one SQL literal.
                part.Add("'" + id.ToString().Replace("'", "''") + "'");
                // Example: ids a, b, c with count 2 give "'a','b'" and "'c'". A count of zero or
                // less never fills a chunk, so all ids end up in one chunk. An empty input gives
                // an empty list.
                if (part.Count == count) { lists.Add(string.Join(",", part)); part.Clear(); }
            }
            if (part.Count > 0) lists.Add(string.Join(",", part));
            return lists;
        }
    }
}
