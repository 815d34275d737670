using Ufida.T.BAP.Base.Report;
using System.Collections.Generic;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report.Util
{
    /// <summary>
    /// Builds pieces of report SQL. The report definitions (their join mappings and data-permission mappings)
    /// are not here, so those come back empty; the filters are built from the search plan's items.
    /// </summary>
    public static class ReportSqlBuilder
    {
        /// <summary>How a table joins into a report's SQL (its table, join, parent alias, condition and whether it is the main one).</summary>
        public static Dictionary<string, string> GetLeftTableMapping(string table, string joinType, string parentAlias, string on, string isMain)
        {
            return new Dictionary<string, string> { { "Table", table }, { "JoinType", joinType }, { "Parent", parentAlias }, { "On", on }, { "IsMain", isMain } };
        }

        public static Dictionary<string, Dictionary<string, string>> GetLeftJoinMapping(string reportName, int section = 0) { return new Dictionary<string, Dictionary<string, string>>(); }

        public static Dictionary<string, string> GetDataAuthMapping(string reportName) { return new Dictionary<string, string>(); }

        /// <summary>The filter of the context's search plan as the report definition maps it: none is mapped here.</summary>
        public static string GetWhereSql(ReportSqlContext context) { return ""; }

        /// <summary>" and field between 'begin' and 'end'" for the item's values ("" for none).</summary>
        public static string GetSqlWhereByItemInfo(SearchPlanItem item)
        {
            if (item == null || item.SearchItem == null) return "";
            string field = item.SearchItem.FieldName, sql = "";
            if (!string.IsNullOrEmpty(item.BeginValue)) sql += " and " + field + ">='" + item.BeginValue.Replace("'", "''") + "'";
            if (!string.IsNullOrEmpty(item.EndValue)) sql += " and " + field + "<='" + item.EndValue.Replace("'", "''") + "'";
            return sql;
        }

        /// <summary>" and field='id'" for the marketing organ the search plan chose ("" for none).</summary>
        public static string GetSearchWhereSQL(Dictionary<MarketingOrganSearchFields, string> mapping, SearchPlanInfo searchPlanInfo, string field)
        {
            string id;
            SearchPlanItem item = searchPlanInfo == null || !mapping.TryGetValue(MarketingOrganSearchFields.ID, out id) ? null : searchPlanInfo.SearchPlanItems[id];
            return item == null || string.IsNullOrEmpty(item.BeginValue) ? "" : " and " + field + "='" + item.BeginValue.Replace("'", "''") + "'";
        }
    }

    /// <summary>The report solution's group-by columns.</summary>
    public static class TReportControler
    {
        public static GroupColumnInfoCollection GetGroupColumnInfoCollectionFromReportSolution(ReportSolution solution)
        {
            return solution == null ? new GroupColumnInfoCollection() : solution.GroupColumnInfoCollection;
        }
    }

    /// <summary>The SQL parts of a report as its definition gives them (the query's SqlResult here).</summary>
    public static class ReportSqlInterpreterFactory<C> where C : ReportSqlContext
    {
        public static ReportSqlResult GetReportSqlResult(C context)
        {
            return context.SqlResult ?? new ReportSqlResult();
        }
    }

    /// <summary>A report SQL context as another kind of context (same values).</summary>
    public static class SqlContextConvert<A, B> where A : ReportSqlContext where B : ReportSqlContext, new()
    {
        public static B Convert(A context)
        {
            B b = new B();
            foreach (System.Reflection.PropertyInfo p in typeof(ReportSqlContext).GetProperties())
                if (p.CanWrite) p.SetValue(b, p.GetValue(context, null), null);
            return b;
        }
    }

    public class AccountReportSqlContext : ReportSqlContext
    {
    }

    public static class ReportQueryContain
    {
        public const string SourceReportName = "SourceReportName";
    }

    public enum AggregateType { None, Summation, Max, Min }
}
