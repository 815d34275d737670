using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.BAP.Util
{
    /// <summary>The values of the user's server-side session (SessionManager's), by name; "UserInfo" of a session where nobody
    /// is signed in (never, or pushed out) raises SessionException.</summary>
    public static class SessionStateManager
    {
        public static object GetSession(string name)
        {
            object value = SessionManager.getSession()[name];
            if (value == null && string.Equals(name, "UserInfo", System.StringComparison.OrdinalIgnoreCase)) throw new Ufida.T.EAP.ErrorInfo.SessionException();
            return value;
        }

        public static T GetSession<T>(string name)
        {
            object value = GetSession(name);
            return value is T ? (T)value : default(T);
        }
    }
}
