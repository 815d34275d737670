using System;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>
    /// The report engine's dispatch by report name: each report factory of the program (an IReportQuery) is
    /// asked in turn (not the reports themselves, which are IReportQuery too); a factory that does not know the
    /// name refuses it (NotImplementedException, or a bare Exception as the WA/WL factories throw), the one that
    /// knows it answers the query.
    /// </summary>
    public static class ReportEngine
    {
        public static ReportQueryResult Execute(ReportQueryContext queryContext)
        {
            foreach (IReportQuery factory in Plugins.Of<IReportQuery>(t => !IsReport(t)))
            {
                try
                {
                    return factory.Execute(queryContext);
                }
                catch (Exception e) when (e is NotImplementedException || e.GetType() == typeof(Exception))
                {
                }
            }
            throw new BusinessException("Report_NotFound", queryContext.ReportName);
        }

        private static bool IsReport(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ReportTemplateBase<>)) return true;
            return false;
        }
    }
}
