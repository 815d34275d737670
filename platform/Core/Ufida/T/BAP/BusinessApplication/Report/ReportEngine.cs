using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>
    /// The report engine's dispatch by report name: the report factories (IReportQuery) of the report's module
    /// (the name's prefix before "_", a segment of the factory's namespace: WA_SalarySumRpt → Ufida.T.WA...), else
    /// each factory of the program, are asked in turn; a factory that does not know the name answers
    /// NotImplementedException, the one that knows it answers the query.
    /// </summary>
    public static class ReportEngine
    {
        public static ReportQueryResult Execute(ReportQueryContext queryContext)
        {
            List<IReportQuery> factories = Plugins.Of<IReportQuery>().ToList();
            string module = (queryContext.ReportName ?? "").Split('_')[0];
            List<IReportQuery> own = factories.Where(f => (f.GetType().Namespace ?? "").Split('.').Contains(module)).ToList();
            foreach (IReportQuery factory in own.Count > 0 ? own : factories)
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
