/*
 * Page-side login calls, each handed to the ILogin service from ServiceFactory: CheckPassword logs
 * in and reports true, CheckUserOnline asks about the current context's user, and UnRegister ends
 * a token's session.
 */
using System;
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.Login.UIP
{
    /// <summary>
    /// 登录管理(页面端)，交给登录服务
    /// </summary>
    public partial class LoginManager
    {
        /// <summary>
        /// 校验密码并登录；args的第8项为客户端类型。令牌为页面会话号
        /// </summary>
        public bool CheckPassword(string accNum, string userName, string password, int year, int month, int day, params string[] args)
        {
            HttpContext context = HttpContext.Current;
            // Outside a web request, or without a session, a fresh GUID serves as the token, so a
            // token is always passed on.
            string token = context != null && context.Session != null ? context.Session.SessionID : Guid.NewGuid().ToString();
            // With fewer than eight extra args the client type is empty; an impossible year, month
            // and day combination throws before the service is called.
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum(userName, password, accNum, args.Length > 7 ? args[7] : "", token, new DateTime(year, month, day));
            return true;
        }

        /// <summary>
        /// 当前用户的令牌(会话)是否仍在线
        /// </summary>
        public bool CheckUserOnline()
        {
            UserInfo user = TPContext.Current.User;
            return ServiceFactory.getService<ILogin>().IsLogined(user.UserName, user.Password, user.AccountNum, user.ClientType, user.SessionID);
        }

        public void UnRegister(string token, string clientType)
        {
            ServiceFactory.getService<ILogin>().UnRegister(token, clientType);
        }
    }
}
