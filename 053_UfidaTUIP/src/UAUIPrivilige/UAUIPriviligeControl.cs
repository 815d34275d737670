/*
 * Static permission check for the UI layer. HavePrevilige reads the current user's ID from the
 * request context and asks the operation authorization service whether that user may perform the
 * named operation on the given node.
 */
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.UAUIPrivilige
{
    /// <summary>
    /// 权限控制类（UI层权限控制类）
    /// </summary>
    public class UAUIPriviligeControl
    {
        /// <summary>
        /// 判断当前用户对某一节点是否具有权限
        /// </summary>
        /// <param name="businessCode">要判断的节点编码</param>
        /// <param name="operationName">操作名称</param>
        /// <returns>是否有权限，true有，false没有</returns>
        public static bool HavePrevilige(string businessCode, string operationName)
        {
            IOperationAuthService operationAuthService = ServiceFactory.getService<IOperationAuthService>();
            string userId = GetUserID();
            // The service's answer is returned as is; exceptions from it or from GetUserID
            // propagate to the caller.
            return operationAuthService.IsHasAuth(userId, businessCode, operationName);
        }

        #region 公共方法
        public static string GetUserID()
        {
            object uinfoSession = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            // A missing context user throws the "AANoUser" business exception; a non-null user of
            // another type fails at the cast below instead.
            if (null == uinfoSession)
            {
                throw new BusinessException("AANoUser");
            }
            return ((Ufida.T.EAP.DataStruct.Context.UserInfo)uinfoSession).UserID;
        }
        private static string GetUserName()
        {
            object uinfoSession = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            if (null == uinfoSession)
            {
                throw new BusinessException("AANoUser");
            }
            return ((Ufida.T.EAP.DataStruct.Context.UserInfo)uinfoSession).UserName;
        }
        private static Ufida.T.EAP.DataStruct.Context.UserInfo GetUserInfo()
        {
            object uinfoSession = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            if (null == uinfoSession)
            {
                throw new BusinessException("AANoUser");
            }
            return (Ufida.T.EAP.DataStruct.Context.UserInfo)uinfoSession;
        }
        #endregion
    }
}
