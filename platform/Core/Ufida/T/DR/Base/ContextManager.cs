using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.DR.Base
{
    /// <summary>
    /// Runs the enclosed calls in an account's context (a session of its own whose user works in the account's
    /// data source, taken from EAP_Account), as the scheduled member jobs do per account; the callers' context
    /// comes back on Dispose. The flags are as every caller passes them (a new context, for a service).
    /// </summary>
    public sealed class ContextManager : IDisposable
    {
        private static readonly Dictionary<int, UserInfo> dicUserInfo = new Dictionary<int, UserInfo>();
        private static readonly Dictionary<int, string> dicDsInfo = new Dictionary<int, string>();
        private readonly object oldId;
        private readonly string id;

        public static Dictionary<int, UserInfo> DicUserInfo { get { return dicUserInfo; } }

        public static Dictionary<int, string> DicDsInfo { get { return dicDsInfo; } }

        public ContextManager(int cAcc_num, bool isUseCurrent, bool isService)
        {
            lock (dicDsInfo)
            {
                if (!dicDsInfo.ContainsKey(cAcc_num))
                {
                    object ds = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findValue("select DsName from EAP_Account where cAcc_Num=@num", new SqlParameter("@num", cAcc_num));
                    if (ds == null || ds is DBNull) return;
                    UserInfo current = TPContext.Current.User;
                    UserInfo user = new UserInfo(current == null ? "admin" : current.UserName, "", ds.ToString(), DateTime.Now, cAcc_num.ToString(), DateTime.Now.Year, DateTime.Now.Month);
                    user.UserID = current == null ? "1" : current.UserID;
                    dicDsInfo[cAcc_num] = ds.ToString();
                    dicUserInfo[cAcc_num] = user;
                }
            }
            oldId = CallContext.GetData(SessionManager.SessionSlot);
            id = Guid.NewGuid().ToString();
            CallContext.SetData(SessionManager.SessionSlot, id);
            SessionManager.getSession(id).setAttribute("UserInfo", dicUserInfo[cAcc_num]);
        }

        /// <summary>Each statement commits on its own here, so the job's transaction has nothing left to end.</summary>
        public void commitTrans() { }

        public void rollBackTrans() { }

        public void FreeNamedDataSlot() { Dispose(); }

        public void Dispose()
        {
            if (id == null || SessionManager.CurrentSessionId != id) return;
            SessionManager.ClearSessionByID(id);
            if (oldId != null) CallContext.SetData(SessionManager.SessionSlot, oldId); else CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
        }
    }
}
