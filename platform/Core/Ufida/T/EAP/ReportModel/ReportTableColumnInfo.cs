/*
 * Describes report table columns as a tree, where each column holds its children in a list that
 * starts empty; ReportType lists the report kinds.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.ReportModel
{
    /// <summary>A column of a report's table (with its child columns).</summary>
    public class ReportTableColumnInfo
    {
        public string FieldName { get; set; }
        public int DataType { get; set; }
        public Ufida.T.BAP.BusinessApplication.Report.Util.AggregateType CanSum { get; set; }
        public bool CanDisplay { get; set; }
        public bool Display { get; set; }
        public List<ReportTableColumnInfo> Childs { get; set; } = new List<ReportTableColumnInfo>();
    }

    public enum ReportType { List, SIMPLE, Sum, Crosstab, SumReport, DetailReport, Detail, Summary, SystemReport, CustomReport }
}
