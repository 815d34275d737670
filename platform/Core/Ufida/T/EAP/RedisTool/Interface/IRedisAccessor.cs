/*
 * Keeps Redis-style hashes in process memory. Every key of every numbered database lives in one
 * static dictionary, shared by all MemoryRedisAccessor instances, under a name that joins db and
 * key. Each entry holds a field map and an optional expiry. Find drops an expired entry when it is
 * next touched, so the reads, KeyExpire and SetHash all treat expired keys as absent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.EAP.RedisTool.Interface
{
    /// <summary>The Redis accessor: keys, hashes and expiry in numbered databases.</summary>
    public partial interface IRedisAccessor
    {
        void SwitchToCache();
        bool KeyDelete(string key, int db = 0);
        bool KeyExpire(string key, TimeSpan expiry, int db = 0);
        void SetHash<T>(string key, string field, T value, int db = 0);
        void SetHash<T>(string key, IDictionary<string, T> values, int db = 0);
        T GetHash<T>(string key, string field, int db = 0);
        Dictionary<string, T> GetHash<T>(string key, int db = 0);
        bool HashDelete(string key, string field, int db = 0);
    }

    /// <summary>The Redis accessor in memory: one node runs here, so the process holds the data.</summary>
    public partial class MemoryRedisAccessor : IRedisAccessor
    {
        private class Entry
        {
            public readonly ConcurrentDictionary<string, object> Hash = new ConcurrentDictionary<string, object>();
            public DateTime? Expiry;
        }

        private static readonly ConcurrentDictionary<string, Entry> Keys = new ConcurrentDictionary<string, Entry>();

        /// <summary>
        /// For example, db 2 and key "orders" give "2:orders", so the same key in different
        /// databases stays apart.
        /// </summary>
        private static string Name(string key, int db) { return db + ":" + key; }

        private static Entry Find(string key, int db)
        {
            Entry entry;
            if (!Keys.TryGetValue(Name(key, db), out entry)) return null;
            // Expiry is checked only here, on access; expired entries are removed only when looked
            // up.
            if (entry.Expiry.HasValue && entry.Expiry.Value <= DateTime.Now)
            {
                Keys.TryRemove(Name(key, db), out entry);
                return null;
            }
            return entry;
        }

        /// <summary>
        /// Does nothing, since there is only the one in-memory store.
        /// </summary>
        public void SwitchToCache() { }

        public bool KeyDelete(string key, int db = 0)
        {
            Entry old;
            return Keys.TryRemove(Name(key, db), out old);
        }

        public bool KeyExpire(string key, TimeSpan expiry, int db = 0)
        {
            // Only an existing, unexpired key gets an expiry; a missing key returns false and is
            // not created.
            Entry entry = Find(key, db);
            if (entry == null) return false;
            // Calling it again replaces the earlier expiry rather than adding to it.
            entry.Expiry = DateTime.Now + expiry;
            return true;
        }

        /// <summary>
        /// A missing or expired key is replaced by a fresh entry with no expiry, and then the field
        /// is set, overwriting any previous value.
        /// </summary>
        public void SetHash<T>(string key, string field, T value, int db = 0)
        {
            (Find(key, db) ?? Keys.GetOrAdd(Name(key, db), k => new Entry())).Hash[field] = value;
        }

        public void SetHash<T>(string key, IDictionary<string, T> values, int db = 0)
        {
            foreach (KeyValuePair<string, T> it in values) SetHash(key, it.Key, it.Value, db);
        }

        public T GetHash<T>(string key, string field, int db = 0)
        {
            Entry entry = Find(key, db);
            object value;
            // A missing key or field gives default(T); a stored value of another type makes the
            // cast throw InvalidCastException.
            return entry != null && entry.Hash.TryGetValue(field, out value) ? (T)value : default(T);
        }

        public Dictionary<string, T> GetHash<T>(string key, int db = 0)
        {
            Entry entry = Find(key, db);
            // Returns a new dictionary, so changes to it do not reach the store.
            return entry == null ? new Dictionary<string, T>() : entry.Hash.ToDictionary(it => it.Key, it => (T)it.Value);
        }

        public bool HashDelete(string key, string field, int db = 0)
        {
            Entry entry = Find(key, db);
            object old;
            return entry != null && entry.Hash.TryRemove(field, out old);
        }
    }
}
