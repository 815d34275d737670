using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Aop.Session
{
    /// <summary>
    /// The server-side sessions, in memory, by session id. The id of the running call is in the call
    /// context slot "c_u_i_d"; in a web request without one it is the ASP.NET session's id.
    /// </summary>
    public static class SessionManager
    {
        public const string SessionSlot = "c_u_i_d";
        private static readonly ConcurrentDictionary<string, UserSession> Sessions = new ConcurrentDictionary<string, UserSession>();

        public static string CurrentSessionId
        {
            get
            {
                object id = CallContext.GetData(SessionSlot);
                if (id != null) return id.ToString();
                HttpContext http = HttpContext.Current;
                return http != null && http.Session != null ? http.Session.SessionID : null;
            }
        }

        public static bool CanUseSession()
        {
            return CurrentSessionId != null;
        }

        /// <summary>The session of the running call; a call without one gets a new id.</summary>
        public static UserSession getSession()
        {
            string id = CurrentSessionId;
            if (id == null)
            {
                id = Guid.NewGuid().ToString();
                CallContext.SetData(SessionSlot, id);
            }
            return getSession(id);
        }

        public static UserSession getSession(string sessionId)
        {
            return Sessions.GetOrAdd(sessionId, id => new UserSession(id));
        }

        public static UserInfo GetUserInfo()
        {
            return CanUseSession() ? getSession()["UserInfo"] as UserInfo : null;
        }

        public static void ClearSessionByID(string sessionId)
        {
            UserSession old;
            if (sessionId != null) Sessions.TryRemove(sessionId, out old);
        }

        public static void SetSessionTimeOut(string sessionId)
        {
            ClearSessionByID(sessionId);
        }
    }

    /// <summary>One user's server-side session: named attributes (names in any case, as ASP.NET's session state).</summary>
    [Serializable]
    public class UserSession : Lanmeria.TP.EAP.Cloud.Interface.ISession
    {
        private readonly Hashtable attributes = Hashtable.Synchronized(new Hashtable(StringComparer.OrdinalIgnoreCase));

        public UserSession(string sessionId) { SessionID = sessionId; }

        public string SessionID { get; private set; }

        public object this[string name]
        {
            get { return attributes[name]; }
            set { attributes[name] = value; }
        }

        /// <summary>The same attribute, found by a key taken from Keys.</summary>
        public object this[object name]
        {
            get { return attributes[name]; }
        }

        /// <summary>The attributes' names, copied so that the session may change while they are walked.</summary>
        public ICollection Keys { get { return new ArrayList(attributes.Keys); } }

        public object getAttribute(string name) { return attributes[name]; }

        public void removeAttribute(string name) { attributes.Remove(name); }

        public void setAttribute(string name, object value) { attributes[name] = value; }

        public void Add(string name, object value) { attributes[name] = value; }

        public void Remove(string name) { attributes.Remove(name); }

        public bool Contains(string name) { return attributes.ContainsKey(name); }

        public void clear() { attributes.Clear(); }

        public void Clear() { attributes.Clear(); }
    }
}
