/*
 * Base for requests to the organization gateway host. It only sets m_url, leaving the path, the
 * parameters and the method to subclasses.
 */
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 第三方链接公共类
    /// </summary>
    public class CloudDomainBase : ApiBase
    {
        /// <summary>
        /// Api链接公共类构造函数
        /// </summary>
        public CloudDomainBase()
        {
            m_url = "gw-org-center.platform.example";
        }
    }
}
