using Ufida.T.BAP.Base.Report;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    /// <summary>A report that another report drills through to: the ids of the detail rows behind a row.</summary>
    public interface IReportAssociate
    {
        ReportAssociateResult ExecuteAssociate(ReportQueryContext c);
    }
}
