/*
 * Reads and writes report definitions in three tables through short-lived database sessions. There
 * is a template row per report name, solution rows under it (the one with a null idSearchPlan is
 * the system solution), and column rows under each solution. ReportService answers solution,
 * display-style and direct-search requests, creating the template row on demand before any write
 * that needs it. ReportFilterItemService keeps each search plan's filter items in
 * EAP_ReportFilterItem and lists the system solution's matrix columns. Both classes send every
 * statement through the static Find and Execute helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;

namespace Ufida.T.EAP.Report.Service
{
    /// <summary>
    /// 报表服务（plainest form）：当前账套的报表定义表。eap_reporttemplate 为报表(名称、是否直接进入报表)，
    /// eap_reportsolution 为报表的方案(查询方案 idSearchPlan 为空的是系统方案；各查询方案的列头显示样式 DisplayStyle)，
    /// eap_reporttablecol 为方案的栏目
    /// </summary>
    public partial class ReportService : IReportService
    {
        /// <summary>
        /// Opens a session for this one query and closes it in finally, so the session is released
        /// even when the query throws.
        /// </summary>
        internal static DataTable Find(string sql, params SqlParameter[] paras)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                return session.findDataTable(sql, paras);
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// Handles the session the same way as Find, for statements that return no rows; each call
        /// runs in its own session.
        /// </summary>
        internal static void Execute(string sql, params SqlParameter[] paras)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.executeNonQuery(sql, paras);
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>报表的方案及其栏目(按显示顺序)：solutionId 为空时取系统方案，isAll 为否时只取可显示的栏目；没有该报表时为null</summary>
        public ReportSolution GetReportSolutionAndColumnsByName(string reportName, string solutionId, bool isAll, string userId)
        {
            // An empty solutionId selects the report's system solution, and any other value
            // matches the solution id. @id is always passed but used only in that second form.
            // When several rows match, order by s.id makes Rows[0] the one with the lowest id.
            DataTable dt = Find("select s.id from eap_reportsolution s join eap_reporttemplate t on t.id=s.ideap_reporttemplate where t.name=@name and "
                + (string.IsNullOrEmpty(solutionId) ? "s.idSearchPlan is null" : "s.id=@id") + " order by s.id", new SqlParameter("@name", reportName ?? ""), new SqlParameter("@id", solutionId ?? ""));
            if (dt.Rows.Count == 0) return null;
            ReportSolution solution = new ReportSolution { ID = dt.Rows[0]["id"] };
            // With isAll false, a column whose canDisplay is null counts as displayable, and only
            // canDisplay 0 hides it.
            foreach (DataRow dr in Find("select fieldName,idparent,title,ShowIndex from eap_reporttablecol where ideap_reportsolution=@id and (@all=1 or isnull(canDisplay,1)<>0) order by ShowIndex",
                new SqlParameter("@id", solution.ID), new SqlParameter("@all", isAll ? 1 : 0)).Rows)
            {
                // A null idparent stays null, and a null ShowIndex becomes 0.
                solution.TableCols.Add(new ReportTableCol { FieldName = Convert.ToString(dr["fieldName"]), Idparent = dr["idparent"] is DBNull ? null : Convert.ToString(dr["idparent"]),
                    Title = Convert.ToString(dr["title"]), ShowIndex = dr["ShowIndex"] is DBNull ? 0 : Convert.ToInt32(dr["ShowIndex"]) });
            }
            return solution;
        }

        /// <summary>id 的报表方案（不带栏目），没有时为null</summary>
        public ReportSolution GetOnlySolutionById(int id)
        {
            DataTable dt = Find("select id from eap_reportsolution where id=@id", new SqlParameter("@id", id));
            // A null result means no solution row has that id.
            return dt.Rows.Count == 0 ? null : new ReportSolution { ID = dt.Rows[0]["id"] };
        }

        /// <summary>删除查询方案的报表方案及其栏目</summary>
        public void DeleteReportSolution(object solutionId)
        {
            // The parameter is matched against idSearchPlan, not against a solution id, so every
            // solution of that plan is deleted. Columns go first because their subquery needs the
            // solution rows that the second statement removes.
            Execute("delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where idSearchPlan=@plan); delete from eap_reportsolution where idSearchPlan=@plan",
                new SqlParameter("@plan", solutionId));
        }

        /// <summary>查询方案的列头显示样式，没有存时为0(平级显示)</summary>
        public int GetDisplayStyle(string reportName, object planId)
        {
            DataTable dt = Find("select s.DisplayStyle from eap_reportsolution s join eap_reporttemplate t on t.id=s.ideap_reporttemplate where t.name=@name and s.idSearchPlan=@plan",
                new SqlParameter("@name", reportName ?? ""), new SqlParameter("@plan", planId));
            // No row and a null DisplayStyle both give 0.
            return dt.Rows.Count == 0 || dt.Rows[0][0] is DBNull ? 0 : Convert.ToInt32(dt.Rows[0][0]);
        }

        public void UpdateDisplayStyle(string reportName, object planId, int displayStyle)
        {
            // One parameter set serves both statements of the batch below.
            SqlParameter[] paras = { new SqlParameter("@name", reportName ?? ""), new SqlParameter("@plan", planId), new SqlParameter("@style", displayStyle) };
            // The template row must exist before the insert below, which selects the template id
            // by name.
            AddTemplate(reportName);
            // Inserts a solution row for this plan only if none exists, then sets DisplayStyle, so
            // the call works as insert-or-update; calling it twice still leaves a single row.
            Execute("insert into eap_reportsolution(ideap_reporttemplate,idSearchPlan) select id,@plan from eap_reporttemplate t where name=@name"
                + " and not exists(select 1 from eap_reportsolution s where s.ideap_reporttemplate=t.id and s.idSearchPlan=@plan);"
                + " update eap_reportsolution set DisplayStyle=@style where idSearchPlan=@plan and ideap_reporttemplate in (select id from eap_reporttemplate where name=@name)", paras);
        }

        public bool GetIsDirectSearch(string reportName)
        {
            DataTable dt = Find("select IsDirectSearch from eap_reporttemplate where name=@name", new SqlParameter("@name", reportName ?? ""));
            // Returns false when the report has no row or its flag is null.
            return dt.Rows.Count > 0 && !(dt.Rows[0][0] is DBNull) && Convert.ToBoolean(dt.Rows[0][0]);
        }

        public void UpdateIsDirectSearch(string reportName, bool isDirectSearch)
        {
            // Creating the template first means the update finds a row even for a report not seen
            // before.
            AddTemplate(reportName);
            Execute("update eap_reporttemplate set IsDirectSearch=@direct where name=@name", new SqlParameter("@name", reportName ?? ""), new SqlParameter("@direct", isDirectSearch ? 1 : 0));
        }

        /// <summary>报表还没有定义时记下它</summary>
        private static void AddTemplate(string reportName)
        {
            // Inserts only when no row has this name, so repeated calls keep one template per
            // name; a null name is stored as an empty string.
            Execute("insert into eap_reporttemplate(name) select @name where not exists(select 1 from eap_reporttemplate where name=@name)", new SqlParameter("@name", reportName ?? ""));
        }

        // 这里的栏目(ReportTableCol)没有显示、可显示与合计标记，查询时的设置无可记之处
        public void SetDisplayForTableCol(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object fieldNames) { }
        public void SetCanDisplayForTableCol(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object fieldNames) { }
        public void SetTableColsTotalSumToUser(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object idUser, List<string> fieldNames, bool isSum = true) { }
    }

    /// <summary>
    /// 报表表头二次过滤项（plainest form）：当前账套 EAP_ReportFilterItem 中各查询方案的过滤项；可横排的栏目为报表系统方案中 canMatrix 的栏目
    /// </summary>
    public partial class ReportFilterItemService : IReportFilterItem
    {
        /// <summary>
        /// This order fixes both the selected columns and the insert's column and parameter lists;
        /// each parameter name is "@" plus the column name.
        /// </summary>
        private static readonly string[] Columns = { "FilterItemID", "FieldName", "DisplayName", "Display", "MustDisplay", "ShowIndex", "ColumnID", "ColumnName", "Width" };

        public DataTable GetReportFilterItems(string planId)
        {
            // ItemID is selected first, ahead of the Columns list, and rows come back in ShowIndex
            // order.
            return ReportService.Find("select ItemID," + string.Join(",", Columns) + " from EAP_ReportFilterItem where idSearchPlan=@plan order by ShowIndex", new SqlParameter("@plan", planId ?? ""));
        }

        /// <summary>以表中的行替换查询方案的过滤项</summary>
        public void UpdateReportFilterItems(string planId, DataTable items, string reportName, string userId)
        {
            // Replaces rather than merges: all items of the plan are deleted and then each row is
            // inserted, so an empty table leaves the plan with no items.
            ReportService.Execute("delete from EAP_ReportFilterItem where idSearchPlan=@plan", new SqlParameter("@plan", planId ?? ""));
            foreach (DataRow dr in items.Rows)
            {
                List<SqlParameter> paras = new List<SqlParameter> { new SqlParameter("@plan", planId ?? ""), new SqlParameter("@name", reportName ?? ""), new SqlParameter("@user", userId ?? "") };
                // A column missing from the table is written as DBNull; for example, a table
                // without Width inserts null for Width.
                paras.AddRange(Columns.Select(c => new SqlParameter("@" + c, items.Columns.Contains(c) ? dr[c] : DBNull.Value)));
                // Joining with ",@" after a leading "@" gives
                // "@FilterItemID,@FieldName,...,@Width", which matches the parameter names.
                ReportService.Execute("insert into EAP_ReportFilterItem(idSearchPlan,ReportName,IdUser," + string.Join(",", Columns) + ") values (@plan,@name,@user,@" + string.Join(",@", Columns) + ")", paras.ToArray());
            }
        }

        public List<string> GetCanMatrixFieldNameList(string searchName, string userId)
        {
            // searchName is matched as the report template name; only the system solution's
            // columns with canMatrix=1 are listed, in ShowIndex order.
            return ReportService.Find("select c.fieldName from eap_reporttablecol c join eap_reportsolution s on s.id=c.ideap_reportsolution join eap_reporttemplate t on t.id=s.ideap_reporttemplate"
                + " where t.name=@name and s.idSearchPlan is null and c.canMatrix=1 order by c.ShowIndex", new SqlParameter("@name", searchName ?? "")).Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToList();
        }
    }
}
