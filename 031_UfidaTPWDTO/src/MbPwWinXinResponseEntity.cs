using System.Xml.Serialization;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 传入移动企业微信服务单实体
    /// </summary>
    public class MbPwWinXinResponseEntity
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSucceed { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public Error ErrorMsg { get; set; }

        /// <summary>
        /// PwEntity is taken as it stands; on failure IsSucceed is false and ErrorMsg carries the
        /// error.
        /// </summary>
        public PwEntity Data { get; set; }
    }
}
