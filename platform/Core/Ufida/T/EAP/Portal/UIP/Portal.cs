/*
 * A page method that asks the login service to log in again with null credentials and the current
 * session ID, or with null when there is no HTTP context or session.
 */
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Portal.UIP
{
    /// <summary>
    /// 门户页面
    /// </summary>
    public class Portal
    {
        /// <summary>
        /// 注销本页面会话所登录用户在别处的登录(登录服务以本会话的令牌重新登录，顶掉别处的)，其后本会话可再登录
        /// </summary>
        public void UnRegisterPage()
        {
            HttpContext context = HttpContext.Current;
            ServiceFactory.getService<ILogin>().ReLogin(null, null, context != null && context.Session != null ? context.Session.SessionID : null);
        }
    }
}
