namespace Ufida.T.BAP.BusinessApplication.Report.Sum
{
    /// <summary>The base of a summary (grouped) report.</summary>
    public abstract class SumReportTemplateBase : ReportTemplateBase<SumReportSqlContext>
    {
    }
}
