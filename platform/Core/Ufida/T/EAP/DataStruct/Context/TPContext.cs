using System;
using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>The running call's context: its user and its session (see SessionManager).</summary>
    public class TPContext
    {
        private static readonly TPContext Instance = new TPContext();

        public static TPContext Current { get { return Instance; } }

        /// <summary>The logged-in user of the running call's session, or null; in a browser's session (a web request) where
        /// nobody has signed in, a user who is not signed in (IsLogin false), as the pages check.</summary>
        public UserInfo User
        {
            get
            {
                UserInfo user = SessionManager.GetUserInfo();
                return user == null && System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null ? new UserInfo() : user;
            }
        }

        public UserSession Session { get { return SessionManager.getSession(); } }

        /// <summary>Makes the user the running call's user (null logs the session out).</summary>
        public void SetUser(UserInfo user)
        {
            UserSession session = SessionManager.getSession();
            if (user == null) session.Remove("UserInfo");
            else
            {
                if (string.IsNullOrEmpty(user.SessionID)) user.SessionID = session.SessionID;
                session["UserInfo"] = user;
                session["dsName"] = user.DataSource;
            }
        }
    }
}
