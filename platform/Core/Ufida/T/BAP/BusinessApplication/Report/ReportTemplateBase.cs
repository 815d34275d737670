using Ufida.T.BAP.Base.Report;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>
    /// The base of a report: Execute builds the report's SQL context from the query, lets the report set its
    /// columns, asks it for its SQL over the SQL parts the query's report definition gives (ReportQueryContext.SqlResult)
    /// and runs that SQL on the account.
    /// </summary>
    public abstract class ReportTemplateBase<C> : IReportQuery where C : ReportSqlContext, new()
    {
        protected C sqlContext;

        protected ReportQueryContext queryContext;

        public ReportQueryResult Execute(ReportQueryContext queryContext)
        {
            this.queryContext = queryContext;
            sqlContext = NewReportSqlContext(queryContext);
            sqlContext = InitReportSqlContext(queryContext);
            InitColumn();
            string sql = GetReportSql(queryContext.SqlResult ?? new ReportSqlResult());
            DataTable data = DBSessionFactory.getDBSession().findDataTable(sql);
            return new ReportQueryResult { ReportName = queryContext.ReportName, Sql = sql, Data = data };
        }

        protected abstract string GetReportSql(ReportSqlResult sqlResult);

        /// <summary>
        /// The SQL context of the query as the base fills it before the report's own step (InitReportSqlContext):
        /// report name and type, query string, search plan, SQL parts, search type, solution (group columns), shown columns and its definition's join mapping, the current user's id and a
        /// temporary table name of its own; the search style of a report's plans is Report.
        /// </summary>
        private C NewReportSqlContext(ReportQueryContext queryContext)
        {
            return new C
            {
                ReportName = queryContext.ReportName,
                ReportType = queryContext.ReportType,
                QueryString = queryContext.QueryString,
                SearchPlanInfo = queryContext.SearchPlanInfo,
                SqlResult = queryContext.SqlResult,
                ReportSearchType = queryContext.ReportSearchType,
                ReportSolution = queryContext.ReportSolution ?? new ReportSolution(),
                VisibleColumnsInfoList = queryContext.VisibleColumnsInfoList ?? new System.Collections.Generic.List<Ufida.T.EAP.ReportModel.ReportTableColumnInfo>(),
                FieldsAndLeftTablesMappingInfo = Util.ReportSqlBuilder.GetLeftJoinMapping(queryContext.ReportName),
                CurrentSearchStyle = SearchStyle.Report,
                UserID = TPContext.Current.User == null ? null : TPContext.Current.User.UserID,
                DbTempTableName = System.Guid.NewGuid().ToString("N")
            };
        }

        /// <summary>The report's own step on the SQL context the base filled from the query (the base's: that context).</summary>
        protected virtual C InitReportSqlContext(ReportQueryContext queryContext)
        {
            return sqlContext ?? (sqlContext = NewReportSqlContext(queryContext));
        }

        /// <summary>The SQL context of a drill-through from another report: filled from its query, then the report's own step.</summary>
        protected C InitReportSqlContextForAssociate(ReportQueryContext queryContext)
        {
            this.queryContext = queryContext;
            sqlContext = NewReportSqlContext(queryContext);
            return sqlContext = InitReportSqlContext(queryContext);
        }

        protected virtual void InitColumn() { }

        /// <summary>The report header's search conditions (the header is the report page's: nothing is built here).</summary>
        protected virtual void BuildReportHeader_Search() { }

        /// <summary>A report's change to a carried header condition.</summary>
        protected virtual void HandleSpecialSearch(Ufida.T.BAP.Base.Report.CarriedItemInfo item) { }

        protected virtual string GetReportSqlByFilterValue(FilterContext filterContext, ReportSqlResult sqlResult) { return GetReportSql(sqlResult); }

        protected virtual System.Collections.Generic.Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult) { return new System.Collections.Generic.Dictionary<string, string>(); }

        protected virtual bool ReportSolutionChange { get; set; }
    }
}
