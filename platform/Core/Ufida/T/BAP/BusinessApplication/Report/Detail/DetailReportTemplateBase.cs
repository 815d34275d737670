namespace Ufida.T.BAP.BusinessApplication.Report.Detail
{
    /// <summary>The base of a detail (row by row) report.</summary>
    public abstract class DetailReportTemplateBase : ReportTemplateBase<DetailReportSqlContext>
    {
    }
}
