// Stand-in (037): the members of IReportService and IReportFilterItem that 037 calls; they answer as the registry's stand-in does.
namespace Ufida.T.EAP.Report.Service
{
    public partial class ReportService
    {
        public dynamic GetSystemReportSolution(params object[] args) { return null; }
    }

    public partial class ReportFilterItemService
    {
        public dynamic GetReportFilterByPrintCenter(params object[] args) { return null; }
        public dynamic DeleteReportFilterItems(params object[] args) { return null; }
    }
}
