/*
 * Declares looking up a user's permission type for one field of a function.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFieldAuthService
    {
        int GetFieldAuthType(string userID, string functionCode, string fieldName);
    }
}
