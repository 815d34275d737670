/*
 * Authenticates users against the system data source's eap_user table and keeps signed-in sessions
 * in process memory, keyed by token. SimulationLoginByAccNum checks the password, then builds a
 * UserInfo from the user row and from the account's own data source. If the same user and account
 * already hold another token, it parks that UserInfo in Pending and throws LoginedException;
 * otherwise it registers it. ReLogin claims the parked entry, unregisters every older token for
 * that user and account, and registers the new one. Register and UnRegister are the only places
 * Logined changes.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.Login.Service
{
    /// <summary>
    /// 登录服务（plain stand-in）：登录系统数据源eap_user中的用户，密码与表中所存的相同即可；
    /// 已登录的令牌存于内存，令牌即会话号，登录时设置该会话的TPContext用户：eap_user的isAdmin、账套的云组织(CloudOrganizationID)、
    /// 账套的营销机构(AA_MarketingOrgan 的第一个)、用户的人员(IdPerson)在账套AA_Person中的姓名。
    /// 同一用户同一账套已在别的令牌登录时抛LoginedException，ReLogin以新令牌顶掉旧的
    /// </summary>
    public partial class LoginService : ILogin
    {
        /// <summary>
        /// Maps each token to its signed-in user. It is static, so every LoginService instance
        /// shares it, and it is emptied whenever the process restarts.
        /// </summary>
        private static readonly ConcurrentDictionary<string, UserInfo> Logined = new ConcurrentDictionary<string, UserInfo>();
        /// <summary>
        /// Holds logins refused as already signed in elsewhere, keyed by the new token, until
        /// ReLogin removes them. A later refused login with the same token overwrites the earlier
        /// entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, UserInfo> Pending = new ConcurrentDictionary<string, UserInfo>();

        public bool IsLogined(string userName, string password, string accNum, string clientType, string token)
        {
            // Only the token is checked: user name, password, account and client type play no
            // part, and a null token is never logged in.
            return token != null && Logined.ContainsKey(token);
        }

        public UserInfo SimulationLoginByAccNum(string userName, string password, string accNum, string clientType, string token, DateTime loginDate)
        {
            DBSession session = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            DataTable dt;
            try
            {
                // A null user name is queried as an empty string, and only the first matching row
                // is used below.
                dt = session.findDataTable("select id,password,IdPerson,isAdmin from eap_user where name=@name", new SqlParameter("@name", userName ?? ""));
            }
            finally
            {
                session.close();
            }
            if (dt.Rows.Count == 0) throw new LoginException(LoginErrorType.UserNotExist, "用户不存在");
            // The password is checked before the account is looked up, so a wrong password never
            // opens the account's data source.
            if (!IsPassword(Convert.ToString(dt.Rows[0]["password"]), password)) throw new LoginException(LoginErrorType.PasswordError, "密码错误");
            AccountStruct account = ServiceFactory.getService<IAccount>().GetAccountByAccNum(accNum);
            // If accNum matches no account, the user is put on the system data source with no
            // cloud organisation. Year and month come from loginDate, so a date in March gives
            // month 3. A DBNull IdPerson becomes null, and a DBNull isAdmin becomes false.
            UserInfo info = new UserInfo(userName, password, account == null ? DBSessionFactory.SystemDataSource : account.DsName, loginDate, accNum, loginDate.Year, loginDate.Month)
            {
                UserID = Convert.ToString(dt.Rows[0]["id"]),
                PersonId = dt.Rows[0]["IdPerson"] is DBNull ? null : dt.Rows[0]["IdPerson"],
                IsAdmin = !(dt.Rows[0]["isAdmin"] is DBNull) && Convert.ToBoolean(dt.Rows[0]["isAdmin"]),
                OrgId = account == null ? null : account.CloudOrganizationID,
                ClientType = clientType,
                SessionID = token
            };
            // A second session on the chosen data source (the account's or the system one)
            // supplies the marketing organisation and the person's name.
            session = DBSessionFactory.getDBSession(info.DataSource);
            try
            {
                object org = FirstMarketingOrgan(session);
                // If no marketing organisation row comes back (null or DBNull), CurrentMarketOrg
                // stays null instead of holding an empty ID.
                info.CurrentMarketOrg = org == null || org is DBNull ? null : new MarketOrg { ID = Convert.ToString(org) };
                // The person's name is looked up only when the user row had an IdPerson.
                if (info.PersonId != null) info.PersonName = Convert.ToString(session.findValue("select name from AA_Person where id=@id", new SqlParameter("@id", info.PersonId)));
            }
            finally
            {
                session.close();
            }
            // A conflict is another registered token for the same user name and account number.
            // Logging in again with the same token is not a conflict and just replaces its entry.
            if (Logined.Values.Any(u => u.UserName == userName && u.AccountNum == accNum && u.SessionID != token))
            {
                // The prepared UserInfo is parked under the new token, so ReLogin can register it
                // without checking the password again.
                Pending[token] = info;
                throw new LoginedException("用户已在别处登录");
            }
            Register(info);
            return info;
        }

        /// <summary>账套的营销机构：AA_MarketingOrgan 的第一个</summary>
        internal static object FirstMarketingOrgan(DBSession session)
        {
            // Ordering by id makes the first organisation the one with the lowest id, so repeated
            // logins pick the same one.
            return session.findValue("select top 1 id from AA_MarketingOrgan order by id");
        }

        /// <summary>密码为表中所存的，或其MD5(同步工具的离线导入所送)</summary>
        private static bool IsPassword(string stored, string password)
        {
            // Accepts an exact match, with a null password counting as empty. Also accepts a
            // password equal to the lowercase hex MD5 of the stored value's UTF-8 bytes, which is
            // always 32 characters long.
            return stored == (password ?? "") || string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(stored)).Select(b => b.ToString("x2"))) == password;
        }

        public DataTable GetAccountsByUser(string userName, string password, string versionNo, bool isAdmin, string clientType, string token)
        {
            DBSession session = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            try
            {
                DataTable user = session.findDataTable("select password from eap_user where name=@name", new SqlParameter("@name", userName ?? ""));
                // pwd stays null when no user row exists, so ok is false without IsPassword being
                // called.
                string pwd = user.Rows.Count == 0 ? null : Convert.ToString(user.Rows[0]["password"]);
                bool ok = pwd != null && IsPassword(pwd, password);
                // The @ok=1 filter gives an unknown user or a wrong password the same columns with
                // no rows. On success every EAP_Account row comes back, and account 001 named Demo
                // shows as [001]Demo.
                return session.findDataTable("select cAcc_Num AccountID, '[' || cAcc_Num || ']' || cAcc_Name AccountName, DsName from EAP_Account where @ok=1", new SqlParameter("@ok", ok ? 1 : 0));
            }
            finally
            {
                session.close();
            }
        }

        public void ReLogin(string accNum, string userName, string token)
        {
            UserInfo info;
            // A token with no parked login raises LoginException with UserNotExist; a null token
            // is looked up as an empty string.
            if (!Pending.TryRemove(token ?? "", out info)) throw new LoginException(LoginErrorType.UserNotExist, "没有待重新登录的用户");
            // ToList fixes the set of matches first, so the loop is not walking Logined while
            // UnRegister removes entries from it.
            foreach (UserInfo old in Logined.Values.Where(u => u.UserName == info.UserName && u.AccountNum == info.AccountNum).ToList())
            {
                // Each displaced token is removed and its session cleared, using the client type
                // it signed in with.
                UnRegister(old.SessionID, old.ClientType);
            }
            Register(info);
        }

        /// <summary>The users signed in now.</summary>
        internal static System.Collections.Generic.ICollection<UserInfo> SignedIn { get { return Logined.Values; } }

        public void UnRegister(string token, string clientType)
        {
            UserInfo old;
            // Removing an unknown token does nothing, but the session is still cleared.
            Logined.TryRemove(token ?? "", out old);
            SessionManager.ClearSessionByID(token);
        }

        private static void Register(UserInfo info)
        {
            // The indexer replaces any entry for the same token, so registering twice with one
            // token keeps a single entry.
            Logined[info.SessionID] = info;
            // Puts the token in SessionManager's call-context slot, then gives TPContext.Current
            // this user.
            CallContext.SetData(SessionManager.SessionSlot, info.SessionID);
            TPContext.Current.SetUser(info);
        }
    }
}
