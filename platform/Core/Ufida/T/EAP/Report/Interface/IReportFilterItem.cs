namespace Ufida.T.EAP.Report.Interface
{
    /// <summary>A report's filter items; no class of the repo implements it.</summary>
    public interface IReportFilterItem
    {
    }
}
