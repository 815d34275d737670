using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldRowAuthService
    {
        IList<string> GetArchivesIsAllAuth(string[] archivesIDs);
        string GetRowAuthSqlByName(string userID, string archivesName);
    }
}
