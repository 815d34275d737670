using System;
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.Login.UIP
{
    /// <summary>
    /// 登录管理(页面端)，交给登录服务
    /// </summary>
    public class LoginManager
    {
        /// <summary>
        /// 校验密码并登录；args的第8项为客户端类型。令牌为页面会话号
        /// </summary>
        public bool CheckPassword(string accNum, string userName, string password, int year, int month, int day, params string[] args)
        {
            HttpContext context = HttpContext.Current;
            string token = context != null && context.Session != null ? context.Session.SessionID : Guid.NewGuid().ToString();
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum(userName, password, accNum, args.Length > 7 ? args[7] : "", token, new DateTime(year, month, day));
            return true;
        }

        public void UnRegister(string token, string clientType)
        {
            ServiceFactory.getService<ILogin>().UnRegister(token, clientType);
        }
    }
}
