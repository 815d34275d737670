namespace Ufida.T.TUFO.FormReport.BE
{
    public class UploadReportFile
    {
        /// <summary>
        /// 导入对象是否合法CLL
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsCllValid(byte[] bt)
        {
            // Any CLL content is accepted, including null or empty bytes.
            return true;
        }
        /// <summary>
        /// 导入对象是否合法Excel
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsExcelValid(byte[] bt)
        {
            // Excel imports are always rejected.
            return false;
        }
        /// <summary>
        /// 导入对象是否合法xml
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsXmlValid(byte[] bt)
        {
            // XML imports are always rejected.
            return false;
        }
    }
}
