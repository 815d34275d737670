/*
 * Static helpers that check operation permissions for the user in the request context.
 * HavePrevilige gets the user ID through GetUserID and asks the operation authorization service
 * whether that user may perform the named operation on the function code. The three user getters
 * share one pattern. Each reads TPContext.Current.User, throws a BusinessException with the
 * AANoUser key when it is null, and otherwise casts it to UserInfo.
 */
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Web;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.UIP.UAUIPrivilige
{
    public class UAUIPriviligeControl
    {
        public static bool HavePrevilige(string businessCode, string operationName)
        {
            IOperationAuthService ser = ServiceFactory.getService<IOperationAuthService>();
            string userID = GetUserID();
            return ser.IsHasAuth(userID, businessCode, operationName);            
        }

        //获取给程设的权限的方法
        public static string GetUserID() {
            object info = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            if (info != null)
            {
                // The direct cast throws InvalidCastException if the context user is not a
                // UserInfo. Only null is checked here, not IsLogin.
                return ((UserInfo)info).UserID;
            }
            else
            {
                throw new BusinessException("AANoUser");
            }
        }

        private static string GetUserName()
        {
            object info = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            if (info != null)
            {
                return ((UserInfo)info).UserName;
            }
            else
            {
                throw new BusinessException("AANoUser");
            }
        }

        private static UserInfo GetUserInfo()
        {
            object info = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            if (info != null)
            {
                return (UserInfo)info;
            }
            else
            {
                throw new BusinessException("AANoUser");
            }
        }
    }
}
