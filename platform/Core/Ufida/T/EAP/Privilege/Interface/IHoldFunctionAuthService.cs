/*
 * Declares deleting held permissions by menu code, checking whether a user holds a permission on a
 * function, and listing a user's permissions across several menus.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Privilege.Interface
{
    /// <summary>已授权限服务。</summary>
    public interface IHoldFunctionAuthService
    {
        void DelAuthByCode(string menuCode);
        bool IsHasAuth(string userId, string functionCode, string authType);
        bool IsHasHoldFunctionAuth(string userID, string functionCode, string authName);
        UFTable GetFunctionAuthInfo(string userId, List<string> menuCodes);
    }
}
