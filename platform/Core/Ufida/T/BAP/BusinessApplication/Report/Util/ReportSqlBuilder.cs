using Ufida.T.BAP.Base.Report;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report.Util
{
    /// <summary>
    /// Builds pieces of report SQL. A report's join mappings per section are those its definition gives (LeftJoinMappings,
    /// as the host loads the definitions); data-permission mappings are not here, so those come back empty; the filters are
    /// built from the search plan's items.
    /// </summary>
    public static class ReportSqlBuilder
    {
        /// <summary>How a table joins into a report's SQL (its table, join, parent alias, condition and whether it is the main one).</summary>
        public static Dictionary<string, string> GetLeftTableMapping(string table, string joinType, string parentAlias, string on, string isMain)
        {
            return new Dictionary<string, string> { { "RealTable", table }, { "JoinType", joinType }, { "Parent", parentAlias }, { "On", on }, { "IsMain", isMain } };
        }

        /// <summary>The report definitions' join mappings: report name, section, alias, its GetLeftTableMapping.</summary>
        public static readonly Dictionary<string, Dictionary<int, Dictionary<string, Dictionary<string, string>>>> LeftJoinMappings =
            new Dictionary<string, Dictionary<int, Dictionary<string, Dictionary<string, string>>>>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>The join mapping of a section of the report's definition (a copy the report may add to; empty for none).</summary>
        public static Dictionary<string, Dictionary<string, string>> GetLeftJoinMapping(string reportName, int section = 0)
        {
            Dictionary<int, Dictionary<string, Dictionary<string, string>>> sections;
            Dictionary<string, Dictionary<string, string>> mapping;
            return reportName != null && LeftJoinMappings.TryGetValue(reportName, out sections) && sections.TryGetValue(section, out mapping)
                ? new Dictionary<string, Dictionary<string, string>>(mapping) : new Dictionary<string, Dictionary<string, string>>();
        }

        public static Dictionary<string, string> GetDataAuthMapping(string reportName) { return new Dictionary<string, string>(); }

        /// <summary>" where 1=1" and " and " each condition of the context's search plan items on a table of its mapping (GetSqlWhereByItemInfo; the
        /// report takes its other items, e.g. createdate, ContainChild, itself) and of the drilled row's values
        /// in its QueryString (a group column's: "isNull(cast(field as varchar(100)),'') = 'value'"); a field of a joined table of the context's
        /// FieldsAndLeftTablesMappingInfo as an exists-subquery through the tables it joins by.</summary>
        public static string GetWhereSql(ReportSqlContext context)
        {
            string sql = " where 1=1";
            foreach (SearchPlanItem item in context.SearchPlanItems)
            {
                string condition = GetSqlWhereByItemInfo(item), field = condition.Length > 0 ? item.SearchItem.FieldName : "";
                if (field.Contains(".") && context.FieldsAndLeftTablesMappingInfo.ContainsKey(field.Substring(0, field.LastIndexOf('.')))) sql += " and " + Exists(context.FieldsAndLeftTablesMappingInfo, item.SearchItem.FieldName, condition);
            }
            foreach (GroupColumnInfo column in TReportControler.GetGroupColumnInfoCollectionFromReportSolution(context.ReportSolution).GroupColumnInfos)
                if (context.QueryString != null && context.QueryString[column.ColumnName] != null)
                    sql += " and " + Exists(context.FieldsAndLeftTablesMappingInfo, column.FieldName, "isNull(cast(" + column.FieldName + " as varchar(100)),'') = '" + context.QueryString[column.ColumnName].Replace("'", "''") + "'");
            return sql;
        }

        /// <summary>The condition on a field of a joined (not the main) table: "exists (select id from table alias where on and condition)", up to the main table.</summary>
        private static string Exists(Dictionary<string, Dictionary<string, string>> mapping, string field, string condition)
        {
            Dictionary<string, string> table = null;
            for (string alias = field.Contains(".") ? field.Substring(0, field.LastIndexOf('.')) : ""; mapping.TryGetValue(alias, out table) && !"true".Equals(table["IsMain"].Trim(), System.StringComparison.OrdinalIgnoreCase); alias = table["Parent"].Trim())
                condition = "exists (select id from " + table["RealTable"].TrimStart() + " " + alias + " where " + table["On"] + " and " + condition + ")";
            return condition;
        }

        /// <summary>"field&gt;='begin' and field&lt;='end'" for the item's values, the condition alone (its callers join it); "" for none.</summary>
        public static string GetSqlWhereByItemInfo(SearchPlanItem item)
        {
            if (item == null || item.SearchItem == null) return "";
            string field = item.SearchItem.FieldName;
            List<string> sql = new List<string>();
            if (!string.IsNullOrEmpty(item.BeginValue)) sql.Add(field + ">='" + item.BeginValue.Replace("'", "''") + "'");
            if (!string.IsNullOrEmpty(item.EndValue)) sql.Add(field + "<='" + item.EndValue.Replace("'", "''") + "'");
            return string.Join(" and ", sql);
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

    /// <summary>The SQL parts of a report as its definition gives them (the query's SqlResult here): a result of its own per call,
    /// which the report may change (one half of a union keeps its condition to itself). Without a join of the definition's, the joins
    /// are the context's join mapping (FieldsAndLeftTablesMappingInfo); a select item named in the context's SpecialFields reads the
    /// field's expression (inside its sum/max ...), and a group-by item that was that item's expression groups by it. In an account context (AccountReportSqlContext:
    /// a query over the rows the report's first query kept in a table) the columns are those rows' columns: "x AS n" reads n,
    /// "sum(x) AS n" sums n (written "sum( n )", as the reports look for it), and a group-by expression is the name its select item gives it.</summary>
    public static class ReportSqlInterpreterFactory<C> where C : ReportSqlContext
    {
        public static ReportSqlResult GetReportSqlResult(C context)
        {
            ReportSqlResult r = context.SqlResult ?? new ReportSqlResult();
            ReportSqlResult result = new ReportSqlResult { DataAuthSql = r.DataAuthSql, SelectSql = r.SelectSql, JoinSql = r.JoinSql, WhereSql = r.WhereSql, GroupBySql = r.GroupBySql, OrderBySql = r.OrderBySql,
                SqlBufferDict = new Dictionary<string, string>(r.SqlBufferDict) };
            if (!(context is AccountReportSqlContext))
            {
                if (string.IsNullOrWhiteSpace(r.JoinSql) && context.FieldsAndLeftTablesMappingInfo.Count > 0) result.JoinSql = JoinOf(context.FieldsAndLeftTablesMappingInfo);
                if (!string.IsNullOrEmpty(r.SelectSql) && context.SpecialFields.Count > 0) ApplySpecialFields(result, context.SpecialFields);
                return result;
            }
            if (string.IsNullOrEmpty(r.SelectSql)) return result;
            Dictionary<string, string> names = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            List<string> select = new List<string>();
            foreach (string item in SplitList(r.SelectSql))
            {
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(item, @"^(.*?)\s+as\s+\[?(\w+)\]?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                string expr = m.Success ? m.Groups[1].Value.Trim() : item, name = m.Success ? m.Groups[2].Value : item.Substring(item.LastIndexOf('.') + 1);
                names[expr] = name;
                System.Text.RegularExpressions.Match agg = System.Text.RegularExpressions.Regex.Match(expr, @"^(sum|max|min|count|avg)\s*\(", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                select.Add((agg.Success ? agg.Groups[1].Value + "( " + name + " )" : name) + " AS " + name);
            }
            result.SelectSql = string.Join(", ", select);
            if (!string.IsNullOrEmpty(r.GroupBySql))
                result.GroupBySql = string.Join(", ", SplitList(r.GroupBySql).Select(g => names.ContainsKey(g) ? names[g] : g.Substring(g.LastIndexOf('.') + 1)));
            return result;
        }

        /// <summary>The from clause of a join mapping: its main table (IsMain), then each other table joined on its condition.</summary>
        private static string JoinOf(Dictionary<string, Dictionary<string, string>> mapping)
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> t in mapping.OrderBy(t => "true".Equals(Value(t.Value, "IsMain"), System.StringComparison.OrdinalIgnoreCase) ? 0 : 1))
                sql.Append("true".Equals(Value(t.Value, "IsMain"), System.StringComparison.OrdinalIgnoreCase) ? " from " + Value(t.Value, "RealTable") + " " + t.Key
                    : " " + (Value(t.Value, "JoinType") ?? "left join").Trim() + " " + Value(t.Value, "RealTable") + " " + t.Key + " on " + Value(t.Value, "On"));
            return sql.ToString();
        }

        private static string Value(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        private static void ApplySpecialFields(ReportSqlResult result, Dictionary<string, string> special)
        {
            Dictionary<string, string> grouped = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            List<string> select = new List<string>();
            bool changed = false;
            foreach (string item in SplitList(result.SelectSql))
            {
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(item, @"^(.*)(\s+as\s+\[?(\w+)\]?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                string field;
                if (!m.Success || !special.TryGetValue(m.Groups[3].Value, out field)) { select.Add(item); continue; }
                string expr = m.Groups[1].Value.Trim();
                System.Text.RegularExpressions.Match agg = System.Text.RegularExpressions.Regex.Match(expr, @"^(sum|max|min|count|avg)\s*\(.*\)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (!agg.Success) grouped[expr] = field;
                select.Add((agg.Success ? agg.Groups[1].Value + "(" + field + ")" : field) + m.Groups[2].Value);
                changed = true;
            }
            if (!changed) return;
            result.SelectSql = string.Join(", ", select);
            if (!string.IsNullOrEmpty(result.GroupBySql))
                result.GroupBySql = string.Join(",", SplitList(result.GroupBySql).Select(g => grouped.ContainsKey(g) ? grouped[g] : g));
        }

        /// <summary>The items of a comma list, commas inside brackets kept.</summary>
        private static IEnumerable<string> SplitList(string list)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= list.Length; i++)
            {
                if (i == list.Length || list[i] == ',' && depth == 0)
                {
                    string item = list.Substring(start, i - start).Trim();
                    if (item.Length > 0) yield return item;
                    start = i + 1;
                }
                else if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
            }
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
