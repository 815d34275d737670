using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFunctionAuthService
    {
        void DelAuthByCode(string menuCode);
        bool IsHasAuth(string userId, string functionCode, string authType);
        Ufida.T.EAP.Data.UFTable GetFunctionAuthInfo(string userId, List<string> menuCodes);
        bool IsHasHoldFunctionAuth(string userID, string functionCode, string authName);
    }
}
