using System;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>
    /// The report engine's dispatch by report name: each report factory of the program (an IReportQuery) is
    /// asked in turn; a factory that does not know the name answers NotImplementedException, the one that
    /// knows it answers the query.
    /// </summary>
    public static class ReportEngine
    {
        public static ReportQueryResult Execute(ReportQueryContext queryContext)
        {
            foreach (IReportQuery factory in Plugins.Of<IReportQuery>())
            {
                try
                {
                    return factory.Execute(queryContext);
                }
                catch (NotImplementedException)
                {
                }
            }
            throw new BusinessException("Report_NotFound", queryContext.ReportName);
        }
    }
}
