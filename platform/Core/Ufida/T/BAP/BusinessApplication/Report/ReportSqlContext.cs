using System.Collections.Generic;
using System.Collections.Specialized;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>What a report's SQL is built from: its name, the query string and the search plan of the query, and what the report sets on it.</summary>
    public class ReportSqlContext
    {
        public string ReportName { get; set; }
        public ReportSqlResult SqlResult { get; set; }
        public NameValueCollection QueryString { get; set; }
        public SearchPlanInfo SearchPlanInfo { get; set; }
        public SearchPlanItemCollection SearchPlanItems { get { return SearchPlanInfo == null ? new SearchPlanItemCollection() : SearchPlanInfo.SearchPlanItems; } }
        public Dictionary<string, string> SpecialFields { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DataAuthFieldMapping { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, string>> FieldsAndLeftTablesMappingInfo { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, string> CurrentLeftTablesCollection { get; set; } = new Dictionary<string, string>();
        public ReportSolution ReportSolution { get; set; } = new ReportSolution();
        public ReportSearchType ReportSearchType { get; set; }
        public ReportType ReportType { get; set; }
        public SearchStyle CurrentSearchStyle { get; set; }
        public string UserID { get; set; }
        public string DbTempTableName { get; set; }
        public string MainEntity { get; set; }
        public ReportHelper ReportHelper { get; set; } = new ReportHelper();
        public GroupColumnInfoCollection GroupColInfoCollection { get; set; } = new GroupColumnInfoCollection();
        public List<ReportColumnInfo> ColumnsInfoList { get; set; } = new List<ReportColumnInfo>();
        public IList<ReportTableColumnInfo> VisibleColumnsInfoList { get; set; } = new List<ReportTableColumnInfo>();
    }

    public class DetailReportSqlContext : ReportSqlContext
    {
    }

    public class SumReportSqlContext : ReportSqlContext
    {
    }

    /// <summary>The saved layout of a report (its template).</summary>
    public class ReportSolution
    {
        public ReportTemplate ReportTemplate { get; set; } = new ReportTemplate();
        public GroupColumnInfoCollection GroupColumnInfoCollection { get; set; } = new GroupColumnInfoCollection();
        public List<Ufida.T.EAP.Report.DTO.ReportTableCol> TableCols { get; set; } = new List<Ufida.T.EAP.Report.DTO.ReportTableCol>();
        public object IdUser { get; set; }
    }

    public class ReportTemplate
    {
        public string MainEntity { get; set; }
    }

    public class ReportHelper
    {
        public bool GroupChanged { get; set; }
    }

    public class ReportColumnInfo
    {
        public string SelectFieldName { get; set; }
        public int DataType { get; set; }
    }
}
