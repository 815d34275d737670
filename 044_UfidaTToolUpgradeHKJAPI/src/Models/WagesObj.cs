/*
 * Rows are string-keyed dictionaries rather than a fixed class, so whatever wage columns a reply
 * carries become keys.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 工资列表：data为一页的工资行（列随工资项目而变），aggr[0].total为总行数
    /// </summary>
    public class WagesObj
    {
        public IList<Dictionary<string, object>> data { get; set; }
        public IList<WagesAggr> aggr { get; set; }
    }

    public class WagesAggr
    {
        public int total { get; set; }
    }
}
