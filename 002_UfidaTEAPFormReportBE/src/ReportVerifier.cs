namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 报表校验信息基类
    /// </summary>
    public class ReportVerifier:ReportBusinessEntity
    {
        /// <summary>
        /// 校验报表
        /// </summary>
        /// <param name="_ReportFormatDTO"></param>
        /// <returns></returns>
        public bool VerifyReport(Ufida.T.EAP.FormReport.DTO.ReportFormatDTO _ReportFormatDTO)
        {
            // Every report fails this check: the result is false for any DTO, including null.
            return false;
        }
        /// <summary>
        /// 校验模板
        /// </summary>
        /// <param name="_ReportTemplateFormatDTO"></param>
        /// <returns></returns>
        public bool VerifyTemplate(Ufida.T.EAP.FormReport.DTO.ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            // Every template fails this check as well, whatever DTO is passed.
            return false;
        }
    }
}
