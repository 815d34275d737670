/*
 * Holds what the front end sends back: a settings string, a theme and a report name, and the Set
 * cards with their dimensions, warning values and keyed SettingTables.
 */
using System.Collections.Generic;

namespace Ufida.T.RCHK.DTO.RequestDto
{
    /// <summary>前端提交的快照：设置(JSON 串)、主题、报表</summary>
    public class RequestDto
    {
        public string settings { get; set; }
        public string theme { get; set; }
        public string ReportName { get; set; }
    }

    /// <summary>一项设置(卡片)：显示、维度、预警值、设置表</summary>
    public class Set
    {
        public string key { get; set; }
        public string title { get; set; }
        public bool show { get; set; }
        public bool ismain { get; set; }
        public int TotalPage { get; set; }
        public List<DimensionsItem> dimensions { get; set; }
        public List<WarningvalueItem> warningvalue { get; set; }
        public Dictionary<string, SettingTable> settingObjects { get; set; }
    }

    public class SettingTable
    {
        /// <summary>
        /// Both collections start empty, so a new SettingTable can be filled without null checks;
        /// Set's lists, by contrast, start null.
        /// </summary>
        public Dictionary<string, int> columnMaps { get; set; } = new Dictionary<string, int>();
        public string keyColumn { get; set; }
        public List<string[]> rowData { get; set; } = new List<string[]>();
    }

    public class DimensionsItem
    {
        public string key { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword checked serve as the property name; the value is a
        /// string, not a bool.
        /// </summary>
        public string @checked { get; set; }
    }

    public class WarningvalueItem
    {
        public string key { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays null and is not read as 0.
        /// </summary>
        public decimal? value { get; set; }
        public string type { get; set; }
    }
}
