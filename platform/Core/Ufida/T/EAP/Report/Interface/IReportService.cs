using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.EAP.Report.Interface
{
    /// <summary>Shows or hides columns of a report solution.</summary>
    public interface IReportService
    {
        void SetDisplayForTableCol(ReportSolution solution, object fieldNames);
        void SetCanDisplayForTableCol(ReportSolution solution, object fieldNames);
    }
}
