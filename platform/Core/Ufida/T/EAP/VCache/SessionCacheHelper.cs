/*
 * Exposes the current user's session as an ICache. Each read of UserCache builds a new
 * SessionCacheBase around whatever SessionManager.getSession returns at that moment. Every ICache
 * member turns its key into a string with ToString before it reaches the session, so the keys 1
 * and "1" name the same value.
 */
using System.Collections;
using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.EAP.VCache
{
    /// <summary>Caches of the user's session.</summary>
    public static class SessionCacheHelper
    {
        /// <summary>The current user's cache: values kept in the user's session.</summary>
        public static ICache UserCache
        {
            get { return new SessionCacheBase(SessionManager.getSession()); }
        }
    }

    /// <summary>A cache on a session's attributes.</summary>
    public class SessionCacheBase : ICache
    {
        private readonly UserSession session;

        public SessionCacheBase(UserSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// A string-keyed indexer that skips the ToString step. C# picks it over the object indexer
        /// whenever the argument is a string.
        /// </summary>
        public object this[string key]
        {
            get { return session[key]; }
            set { session[key] = value; }
        }

        /// <summary>
        /// A null key throws NullReferenceException from ToString here and in the members below.
        /// </summary>
        public dynamic this[object key] { get { return session[key.ToString()]; } set { session[key.ToString()] = value; } }
        public object Get(object key) { return session[key.ToString()]; }
        public void Set(object key, object value) { session[key.ToString()] = value; }
        public void Add(object key, object value) { session[key.ToString()] = value; }
        public void Delete(object key) { session.Remove(key.ToString()); }
        public void Remove(object key) { session.Remove(key.ToString()); }
        public bool Contains(object key) { return session.Contains(key.ToString()); }
        public ICollection Keys { get { return session.Keys; } }
    }
}
