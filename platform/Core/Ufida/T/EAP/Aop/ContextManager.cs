using System;
using System.Collections.Generic;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Aop
{
    /// <summary>
    /// Runs the enclosed calls in an account's context (the account's administrator working in its data source, as
    /// the scheduled jobs do per account); the caller's user comes back on Dispose. Each statement commits on its
    /// own here, so the job's transaction has nothing left to commit or roll back.
    /// </summary>
    public sealed class ContextManager : IDisposable
    {
        private static readonly Dictionary<int, UserInfo> dicUserInfo = new Dictionary<int, UserInfo>();
        private static readonly Dictionary<int, string> dicDsInfo = new Dictionary<int, string>();
        private readonly UserInfo oldUser = TPContext.Current.User;

        /// <summary>The users and data sources of the accounts entered so far.</summary>
        public static Dictionary<int, UserInfo> DicUserInfo { get { return dicUserInfo; } }

        public static Dictionary<int, string> DicDsInfo { get { return dicDsInfo; } }

        public ContextManager(int accNum, bool isUseCurrent, bool isAdmin)
        {
            UserInfo user = new UserInfo { UserID = "1", UserName = "admin", PersonName = "admin", AccountNum = accNum.ToString(), DataSource = new AccountManage().GetDsName(accNum), IsAdmin = isAdmin, LoginDate = DateTime.Now,
                AccountantYear = DateTime.Now.Year, AccountantMonth = DateTime.Now.Month, AccEnableYear = DateTime.Now.Year };
            lock (dicDsInfo)
            {
                dicDsInfo[accNum] = user.DataSource;
                dicUserInfo[accNum] = user;
            }
            TPContext.Current.SetUser(user);
        }

        public void commitTrans() { }

        public void rollBackTrans() { }

        public void FreeNamedDataSlot() { Dispose(); }

        public void Dispose() { TPContext.Current.SetUser(oldUser); }
    }
}
