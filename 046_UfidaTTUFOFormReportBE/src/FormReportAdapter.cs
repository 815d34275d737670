namespace Ufida.T.TUFO.FormReport.BE
{
    using Ufida.T.EAP.Portal.Interface;
    using Ufida.T.TUFO.FormReport.DTO;

    /// <summary>
    /// T must derive from ReportAbstractDTO; other report types will not compile.
    /// </summary>
    public class FormReportAdapter<T> where T: ReportAbstractDTO
    {
        public FormReportAdapter()
        {
        }
    }
}
