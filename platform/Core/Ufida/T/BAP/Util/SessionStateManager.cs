using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.BAP.Util
{
    /// <summary>The values of the user's server-side session (SessionManager's), by name.</summary>
    public static class SessionStateManager
    {
        public static object GetSession(string name)
        {
            return SessionManager.getSession()[name];
        }

        public static T GetSession<T>(string name)
        {
            object value = GetSession(name);
            return value is T ? (T)value : default(T);
        }
    }
}
