using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 027, 055, 059: the report viewer's part (the viewer is not in the repo) for the report plug-ins MEReportFactory (J072),
    /// WAReportFactory (J203) and WLReportFactory (J211): the query is built from the report's definition rows and the user's
    /// filter, ReportEngine.Execute runs it by report name on the account, and the rows are printed.
    /// A definition row is "key value": name, type (ReportType), select, join (rows of one key are joined), where (the definition's
    /// own condition, else 1=1), group (the group-by columns), order, and "item Field Column [sign]" (the column a filter field stands for;
    /// sign "in" takes a comma list; column "-": an item the report reads from the plan itself, in the plan with or without a filter),
    /// "groupcol Column Field" (a group column of the report's solution), "col Field [sum|max]" (a column shown, a number summed or its
    /// greatest), "section N Alias Table [Parent On]" (the join mapping of section N: the main table, or one joined to Parent on On).
    /// The filter is "Field=value": a search plan item of the query and a condition " And (Column sign 'value')". The plan is the user's
    /// current plan of the report (QueryString ReportName).
    /// Input: data folder, account (data source), definition file, [SQL file run on the account first], Field=value...
    /// </summary>
    public static class ExampleReport
    {
        public static void Run(string[] input)
        {
            DBSessionFactory.UseDataFolder(input[0]);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = input[1], IsLogin = true, LoginDate = DateTime.Today, AccountantYear = DateTime.Today.Year });
            string[] filter = input.Skip(3).ToArray();
            if (filter.Length > 0 && !filter[0].Contains("="))
            {
                DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(filter[0]));
                filter = filter.Skip(1).ToArray();
            }
            Dictionary<string, string> definition = new Dictionary<string, string>();
            Dictionary<string, string[]> items = new Dictionary<string, string[]>();
            ReportSolution solution = new ReportSolution();
            List<ReportTableColumnInfo> columns = new List<ReportTableColumnInfo>();
            Dictionary<int, Dictionary<string, Dictionary<string, string>>> sections = new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();
            foreach (string line in File.ReadAllLines(input[2]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] row = line.Split(new[] { ' ', '\t' }, 2);
                string value = row.Length > 1 ? row[1].Trim() : "";
                string[] v = value.Split(new[] { ' ' }, row[0] == "section" ? 5 : 3, StringSplitOptions.RemoveEmptyEntries);
                if (row[0] == "item") items[value.Split(' ')[0]] = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                else if (row[0] == "groupcol") solution.GroupColumnInfoCollection.GroupColumnInfos.Add(new GroupColumnInfo { ColumnName = v[0], FieldName = v.Length > 1 ? v[1] : v[0] });
                else if (row[0] == "col") columns.Add(new ReportTableColumnInfo { FieldName = v[0], DataType = v.Length > 1 ? 1 : 0, CanDisplay = true, Display = true,
                    CanSum = v.Length < 2 ? AggregateType.None : v[1] == "max" ? AggregateType.Max : AggregateType.Summation });
                else if (row[0] == "section")
                {
                    int n = int.Parse(v[0]);
                    if (!sections.ContainsKey(n)) sections[n] = new Dictionary<string, Dictionary<string, string>>();
                    sections[n][v[1]] = ReportSqlBuilder.GetLeftTableMapping(v[2], v.Length > 3 ? " left join " : " from ", v.Length > 3 ? v[3] : "", v.Length > 4 ? v[4] : "", v.Length > 3 ? "False" : "True");
                }
                else definition[row[0]] = definition.ContainsKey(row[0]) ? definition[row[0]] + " " + value : value;
            }
            Func<string, string> part = key => definition.ContainsKey(key) ? definition[key] : null;

            SearchPlanInfo plan = new SearchPlanInfo();
            string where = " where " + (part("where") ?? "1=1");
            foreach (string f in filter)
            {
                string field = f.Substring(0, f.IndexOf('=')), value = f.Substring(f.IndexOf('=') + 1);
                string[] item = items.ContainsKey(field) ? items[field] : new[] { field };
                string column = item.Length > 1 ? item[1] : field, sign = item.Length > 2 ? item[2] : "=";
                plan.SearchPlanItems.Add(new SearchPlanItem { SearchItem = new SearchItem { FieldName = field, ColumnName = column }, BeginValue = value, RealValue = value, Selected = true });
                if (column != "-") where += " And (" + column + (sign == "in" ? " in (" + string.Join(",", value.Split(',').Select(Quote)) + ")" : sign + Quote(value)) + ")";
            }
            foreach (string[] item in items.Values.Where(i => i.Length > 1 && i[1] == "-" && plan.SearchPlanItems[i[0]] == null))
                plan.SearchPlanItems.Add(new SearchPlanItem { SearchItem = new SearchItem { FieldName = item[0], ColumnName = "-" }, Selected = true });
            ReportQueryContext query = new ReportQueryContext
            {
                ReportName = part("name"),
                ReportType = part("type") == null ? ReportType.List : (ReportType)Enum.Parse(typeof(ReportType), part("type")),
                SearchPlanInfo = plan,
                ReportSolution = solution,
                VisibleColumnsInfoList = columns,
                SqlResult = new ReportSqlResult { SelectSql = part("select"), JoinSql = " " + part("join"), WhereSql = where, GroupBySql = part("group"), OrderBySql = part("order") == null ? null : " order by " + part("order") }
            };
            // the viewer's query names its report, whose plan of the query is the user's current one (SearchContext, style Report)
            query.QueryString["ReportName"] = query.ReportName;
            if (sections.Count > 0) ReportSqlBuilder.LeftJoinMappings[query.ReportName] = sections;
            plan.SearchName = query.ReportName;
            Ufida.T.EAP.QueryExt.BP.SearchContext.SetCurrentPlan(query.ReportName, SearchStyle.Report, plan, TPContext.Current.User.UserID);
            ReportQueryResult result;
            try { result = ReportEngine.Execute(query); }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException e) { Console.WriteLine(query.ReportName + ": " + e.Message); return; }
            Console.WriteLine(result.ReportName + " (" + query.ReportType + "): " + result.Data.Rows.Count + " rows");
            Console.WriteLine(string.Join(" | ", result.Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in result.Data.Rows) Console.WriteLine(string.Join(" | ", row.ItemArray));
            Console.WriteLine("sql: " + result.Sql);
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
