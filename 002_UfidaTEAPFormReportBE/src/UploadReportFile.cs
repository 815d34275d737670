namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 上载文件类
    /// </summary>
    public class UploadReportFile
    {
        /// <summary>
        /// 判断文件是否是无损报表格式
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsCllValid(byte[] bt)
        {
            // Any byte array, including null or empty, is accepted as the lossless report format.
            return true;
        }
        /// <summary>
        /// 判断文件是否Excel格式
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsExcelValid(byte[] bt)
        {
            // The Excel check rejects every input.
            return false;
        }
        /// <summary>
        /// 判断文件是否Xml格式
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public bool IsXmlValid(byte[] bt)
        {
            // The XML check rejects every input.
            return false;
        }
    }
}
