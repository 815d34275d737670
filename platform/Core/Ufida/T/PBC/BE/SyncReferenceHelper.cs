/*
 * Copies a non-generic id sequence into a List<object>, passes it with count to the BAP helper,
 * and returns that helper's list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.PBC.BE
{
    /// <summary>计件工资的参照同步：按组拼 id 列表（同 BAP 的 SyncReferenceHelper）。</summary>
    public static class SyncReferenceHelper
    {
        public static IList<string> GetIdSqlList(IEnumerable ids, int count) { return Ufida.T.BAP.BusinessApplication.Util.SyncReferenceHelper.GetIdSqlList(ids.Cast<object>().ToList(), count); }
    }
}
