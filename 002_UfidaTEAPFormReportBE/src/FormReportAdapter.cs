using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// Type argument must derive from ReportAbstractDTO; declares no members beyond construction.
    /// </summary>
    public class FormReportAdapter<T> where T : ReportAbstractDTO
    {
        public FormReportAdapter()
        {
        }
    }
}
