/*
 * Declares asking whether a user's rows are controlled for one archive kind.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IRowAuthService
    {
        bool IsControlArchivesAuth(string userID, string archivesID);
    }
}
