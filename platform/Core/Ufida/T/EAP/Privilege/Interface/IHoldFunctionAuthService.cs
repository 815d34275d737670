using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFunctionAuthService
    {
        bool IsHasHoldFunctionAuth(string userID, string functionCode, string authName);
    }
}
