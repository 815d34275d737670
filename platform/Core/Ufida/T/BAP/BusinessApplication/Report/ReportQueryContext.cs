using System.Collections.Specialized;
using System.Data;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.BAP.Base.Report
{
    /// <summary>A report query: the report's name, the type and SQL parts of its definition, the query string and search plan.</summary>
    public class ReportQueryContext
    {
        public FilterContext FilterContext { get; set; }
        public string UrlString { get; set; }
        public string ReportName { get; set; }
        public string WhereSql { get; set; }
        public ReportSearchType ReportSearchType { get; set; }
        /// <summary>The type of the report's definition (list, sum, crosstab ...), as its SQL parts come with the query.</summary>
        public Ufida.T.EAP.ReportModel.ReportType ReportType { get; set; }
        public ReportSqlResult SqlResult { get; set; }
        public NameValueCollection QueryString { get; set; } = new NameValueCollection();
        public SearchPlanInfo SearchPlanInfo { get; set; }
        /// <summary>The report's solution as its definition gives it (its group columns) and the columns it shows.</summary>
        public ReportSolution ReportSolution { get; set; }
        public System.Collections.Generic.IList<Ufida.T.EAP.ReportModel.ReportTableColumnInfo> VisibleColumnsInfoList { get; set; }
    }

    /// <summary>The filter pane of a report query.</summary>
    public class FilterContext
    {
        public bool IsFilterSearch { get; set; }
        public bool IsFirstFilter { get; set; }
        public FilterInfo FilterInfo { get; set; }
    }

    /// <summary>A report's rows and the SQL that read them.</summary>
    public class ReportQueryResult
    {
        public string ReportName { get; set; }
        public string Sql { get; set; }
        public DataTable Data { get; set; }
        public System.Collections.Generic.Dictionary<string, DataTable> FilterResult { get; set; }
    }

    /// <summary>A report engine's report source (a factory answers the report names it knows; another name: NotImplementedException).</summary>
    public interface IReportQuery
    {
        ReportQueryResult Execute(ReportQueryContext queryContext);
    }
}

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>The SQL parts of a report: select list, joins (from clause), filter, grouping and order.</summary>
    public class ReportSqlResult
    {
        public string DataAuthSql { get; set; }
        public System.Collections.Generic.Dictionary<string, string> SqlBufferDict { get; set; } = new System.Collections.Generic.Dictionary<string, string>();
        public string SelectSql { get; set; }
        public string JoinSql { get; set; }
        public string WhereSql { get; set; }
        public string GroupBySql { get; set; }
        public string OrderBySql { get; set; }
    }
}
