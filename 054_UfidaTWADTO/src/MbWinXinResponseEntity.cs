using Ufida.T.EAP.Domains;
using System.Collections.Generic;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Reply to a phone pay query. When IsSucceed is false, ErrorMsg holds the reason.
    /// </summary>
    public class MbWinXinResponseEntity
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSucceed { get; set; }
        /// <summary>
        /// 返回错误信息
        /// </summary>
        public Error ErrorMsg { get; set; }
        /// <summary>
        /// 页面展示类型
        /// </summary>
        public List<PageShowTypeEnum> PageShowType { get; set; }
        /// <summary>
        /// 薪资信息
        /// </summary>
        public WagesEntity Data { get; set; }
    }
}
