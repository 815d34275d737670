using System.Linq;
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>A report that another report drills through to: the ids of the detail rows behind a row.</summary>
    public interface IReportAssociate
    {
        ReportAssociateResult ExecuteAssociate(ReportQueryContext c);
    }

    /// <summary>A drill-through (registered as the IReportAssociate service): the report the query names (its source report, e.g. ME_MemberUseSumRpt) answers it, the IReportAssociate of that name less its module prefix.</summary>
    public class ReportAssociateDispatcher : IReportAssociate
    {
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            string name = c.ReportName.Substring(c.ReportName.IndexOf('_') + 1);
            return Runtime.Plugins.Of<IReportAssociate>(t => t.Name == name).First().ExecuteAssociate(c);
        }
    }
}
