using System;
using System.Data;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Scheduling
{
    /// <summary>Runs a scheduled unit's work as the account's administrator on the account's data source; Dispose puts the caller's user back.</summary>
    public sealed class ContextManager : IDisposable
    {
        private readonly UserInfo oldUser = TPContext.Current.User;

        public ContextManager(int accNum, bool isUseCurrent, bool isAdmin)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "admin", PersonName = "admin", AccountNum = accNum.ToString(), DataSource = new AccountManager().GetDsName(accNum), IsAdmin = isAdmin, LoginDate = DateTime.Now });
        }

        public void Dispose() { TPContext.Current.SetUser(oldUser); }
    }
}
