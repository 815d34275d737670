/*
 * Adds GetUserInfo to the platform base page; it casts the current context user to UserInfo and
 * gives null when that user is of another type.
 */
using EAP1 = Ufida.T.EAP;
using VCom = Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP.Base
{
	public class BasePage : EAP1.UIP.Base.BasePage
	{
        #region 获得当前的用户信息
        /// <summary>
        /// 获的当前登录用户的UserInfo。
        /// </summary>
        /// <returns>用户UserInfo</returns>
        protected UserInfo GetUserInfo()
        {
            return TPContext.Current.User as UserInfo;
        }
        #endregion
    }
}
