using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.BusinessApplication.Util
{
    public static class BapResourceHelper
    {
        public static string GetGlobalResourceText(string resourceFile, string key) { return ResourceHelper.GetGlobalResourceText(resourceFile, key); }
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
                if (id == null) continue;
                part.Add("'" + id.ToString().Replace("'", "''") + "'");
                if (part.Count == count) { lists.Add(string.Join(",", part)); part.Clear(); }
            }
            if (part.Count > 0) lists.Add(string.Join(",", part));
            return lists;
        }
    }
}
