/*
 * Describes a grid table for a page. It holds flags and handler names that set how the grid shows
 * and what editing it allows, a column list, and a private bag of extra named values.
 * setCellEnable appends to one of those values. GetFieldValue reads any of them back and returns
 * null for a name never set.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject.TongGrid
{
    /// <summary>The grid's table: its columns and how it shows.</summary>
    [Serializable]
    public class TableInfo : Ufida.T.EAP.Domains.DTO
    {
        public bool EnableSeparate { get; set; }
        public int ProviderType { get; set; }
        public bool QuickSum { get; set; }
        public bool ShowRowCheckBox { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowCopy { get; set; }
        public bool AllowCopyNew { get; set; }
        public bool AllowInsert { get; set; }
        public bool AllowSorting { get; set; }
        public string OnRowSelect { get; set; }
        public string OnToolbarShow { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public bool ShowAssistToolBar { get; set; }
        public bool StatusBarVisible { get; set; }
        public bool IsRenderDefaultRow { get; set; }
        public int EmptyRowCount { get; set; }
        public bool AllowDelete { get; set; }
        /// <summary>
        /// This list is get-only and created with the object, so it is never null; callers add
        /// columns to it rather than replacing it.
        /// </summary>
        public List<TableColumnInfo> Columns { get; } = new List<TableColumnInfo>();

        /// <summary>
        /// Extra values keyed by name, compared case-sensitively by the default Dictionary
        /// comparer. Only setCellEnable writes here.
        /// </summary>
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public object GetFieldValue(string name)
        {
            object value;
            // An unknown name gives null rather than throwing.
            return fields.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Enables or disables one cell: kept as "row,column,enabled;" in the field setCellEnable for the grid's script.</summary>
        public void setCellEnable(int rowIndex, string columnName, bool? enabled)
        {
            // Each call appends, so repeated calls build up a list. Convert.ToString turns a
            // missing value into "", so the first call (0, "Qty", false) stores "0,Qty,false;" and
            // a second call (1, "Qty", true) makes it "0,Qty,false;1,Qty,true;". A null enabled
            // writes an empty third part, as in "0,Qty,;".
            fields["setCellEnable"] = Convert.ToString(GetFieldValue("setCellEnable")) + rowIndex + "," + columnName + "," + Convert.ToString(enabled).ToLowerInvariant() + ";";
        }
    }

    [Serializable]
    public class TableColumnInfo : Ufida.T.EAP.Domains.DTO
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string ColumnType { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public bool ReadOnly { get; set; }
        public bool AllowSorting { get; set; }
        public string MinValue { get; set; }
        public int Precision { get; set; }
    }
}
