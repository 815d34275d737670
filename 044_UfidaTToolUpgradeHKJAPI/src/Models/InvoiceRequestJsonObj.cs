namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 发票查询请求json对象
    /// </summary>
    public class InvoiceRequestJsonObj
    {
        /// <summary>
        /// 时间类型
        /// </summary>
        public string dateFilter { get; set; }

        /// <summary>
        /// 进项还是销项
        /// </summary>
        public string inOutTypeEnum { get; set; }

        /// <summary>
        /// 查询到的个数
        /// </summary>
        public int limit { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public int pageIndex { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string startPeriod { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string endPeriod { get; set; }
    }
}
