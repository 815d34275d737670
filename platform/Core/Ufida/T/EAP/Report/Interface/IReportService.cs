namespace Ufida.T.EAP.Report.Interface
{
    /// <summary>The report service; no class of the repo implements it.</summary>
    public interface IReportService
    {
    }
}
