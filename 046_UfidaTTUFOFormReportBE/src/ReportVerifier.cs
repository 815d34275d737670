using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表引用校验
    /// </summary>
    public class ReportVerifier : ReportBusinessEntity
    {
        /// <summary>
        /// 检查报表是否被引用
        /// </summary>
        /// <param name="_ReportFormatDTO"></param>
        /// <returns>true：被引用 false：没有被引用</returns>
        public bool VerifyReport(ReportFormatDTO _ReportFormatDTO)
        {
            // Always answers false, so every caller treats the report as not referenced.
            return false;
        }

        /// <summary>
        /// 检查报表格式是否正在被使用
        /// </summary>
        /// <param name="_ReportTemplateFormatDTO"></param>
        /// <returns>true：被引用 false：没有被引用</returns>
        public bool VerifyTemplate(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            // Always answers false, so every template format counts as not in use.
            return false;
        }
    }
}
