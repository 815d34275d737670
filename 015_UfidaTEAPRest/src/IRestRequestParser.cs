using System.Web;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 请求解析器。
    /// </summary>
    /// <remarks>
    /// <beforeinfo>
    /// 用于解析提交请求，并初始化相应的请求环境（参数、数据）
    /// </beforeinfo>
    /// </remarks>
    public interface IRestRequestParser
    {
        /// <summary>
        /// Http请求上下文，未经处理的HTTP请求
        /// </summary>
        HttpContext Context { get; }
        
        /// <summary>
        /// 解析请求
        /// </summary>
        void Parse();
        /// <summary>
        /// 得到当前请求的REST环境
        /// </summary>
        RestContext RestContext { get; }
        
    }
}
