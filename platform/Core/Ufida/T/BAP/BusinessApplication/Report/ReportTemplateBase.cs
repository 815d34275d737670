using Ufida.T.BAP.Base.Report;
using System.Data;
using Ufida.T.EAP.Dal;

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
            sqlContext = InitReportSqlContext(queryContext);
            InitColumn();
            string sql = GetReportSql(queryContext.SqlResult ?? new ReportSqlResult());
            DataTable data = DBSessionFactory.getDBSession().findDataTable(sql);
            return new ReportQueryResult { ReportName = queryContext.ReportName, Sql = sql, Data = data };
        }

        protected abstract string GetReportSql(ReportSqlResult sqlResult);

        /// <summary>The SQL context of the query: its report name and type, query string and search plan.</summary>
        protected virtual C InitReportSqlContext(ReportQueryContext queryContext)
        {
            if (sqlContext == null) sqlContext = new C();
            sqlContext.ReportName = queryContext.ReportName;
            sqlContext.ReportType = queryContext.ReportType;
            sqlContext.QueryString = queryContext.QueryString;
            sqlContext.SearchPlanInfo = queryContext.SearchPlanInfo;
            sqlContext.SqlResult = queryContext.SqlResult;
            return sqlContext;
        }

        /// <summary>The SQL context of a drill-through from another report.</summary>
        protected C InitReportSqlContextForAssociate(ReportQueryContext queryContext)
        {
            return InitReportSqlContext(queryContext);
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
