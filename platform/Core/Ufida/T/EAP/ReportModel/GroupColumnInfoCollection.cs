/*
 * Holds a report's grouped columns in a list that starts empty, and answers whether a given field
 * name or column name is among them.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.ReportModel
{
    /// <summary>The grouped columns of a report.</summary>
    public class GroupColumnInfoCollection
    {
        public List<GroupColumnInfo> GroupColumnInfos { get; set; } = new List<GroupColumnInfo>();

        /// <summary>
        /// Uses exact, case-sensitive comparison; an empty list gives false.
        /// </summary>
        public bool IsExistGroup(string fieldName) { return GroupColumnInfos.Exists(c => c.FieldName == fieldName); }

        public bool IsExistGroupByColuName(string columnName) { return GroupColumnInfos.Exists(c => c.ColumnName == columnName); }
    }

    public class GroupColumnInfo
    {
        public string FieldName { get; set; }
        public string ColumnName { get; set; }
        public string MutiGroupLevelS { get; set; }
        public string MutiGroupLevel { get; set; }
    }
}
