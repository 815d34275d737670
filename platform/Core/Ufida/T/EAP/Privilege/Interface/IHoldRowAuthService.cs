using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldRowAuthService
    {
        IList<string> GetArchivesIsAllAuth(string[] archivesIDs);
        string GetRowAuthSqlByName(string userID, string archivesName);
        string GetRowAuth(string userID, string archivesID);
        string GetDataAuth(string userID, string fields);
    }
}
