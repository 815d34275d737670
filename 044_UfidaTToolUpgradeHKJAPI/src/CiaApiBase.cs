/*
 * Base for requests to the CIA host. It only sets m_url, so subclasses supply the path, the
 * parameters and the HTTP method.
 */
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 第三方链接公共类
    /// </summary>
    public class CiaApiBase : ApiBase
    {
        /// <summary>
        /// Api链接公共类构造函数
        /// </summary>
        public CiaApiBase()
        {
            m_url = "cia.platform.example";
        }
    }
}
