/*
 * Keeps named in-memory caches in one process-wide concurrent dictionary. getMemoryCache creates a
 * cache on first use and returns that same object afterwards, so every caller asking for a name
 * shares its contents. The removal methods only drop entries from the dictionary; code still
 * holding a removed cache keeps using the old object, while later lookups get a new empty one.
 * Each cache wraps a synchronized Hashtable, so each single write takes its lock, but a Contains
 * followed by a Set is two separate steps.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.EAP.VCache
{
    public enum CacheType { Memory, LocalCache }

    /// <summary>A named cache of keyed values.</summary>
    public interface ICache
    {
        object Get(object key);
        void Set(object key, object value);
        void Add(object key, object value);
        void Delete(object key);
        void Remove(object key);
        bool Contains(object key);
        dynamic this[object key] { get; set; }
        ICollection Keys { get; }
    }

    /// <summary>The program's caches, in memory (one node runs here: the distributed switch is off).</summary>
    public static class CacheManager
    {
        /// <summary>
        /// Cache names are compared ordinally and case-sensitively, the dictionary's default.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ICache> Caches = new ConcurrentDictionary<string, ICache>();

        /// <summary>The cache of that name; a new empty one when there is none.</summary>
        public static ICache getMemoryCache(string name)
        {
            // GetOrAdd may run the factory twice under a race, but only one cache is stored and
            // returned to all callers.
            return Caches.GetOrAdd(name, n => new MemoryCache());
        }

        /// <summary>
        /// type is not read; every cache is the in-memory kind.
        /// </summary>
        public static ICache getMemoryCache(string name, CacheType type)
        {
            return getMemoryCache(name);
        }

        public static void SetMemoryCache(string name, ICache cache)
        {
            // Replaces any cache already under the name, and later getMemoryCache calls return
            // this one.
            Caches[name] = cache;
        }

        public static bool HasCache(string name)
        {
            return Caches.ContainsKey(name);
        }

        public static void RemoveCache(string name)
        {
            ICache old;
            // A name that is not present is ignored.
            Caches.TryRemove(name, out old);
        }

        public static void RemoveCaches(IEnumerable<string> names)
        {
            foreach (string name in names) RemoveCache(name);
        }

        /// <summary>Drops every cache whose name starts with the prefix.</summary>
        public static void RemoveRegionCache(string prefix)
        {
            // The matching names are copied to a list first and then removed one by one. For
            // example, the prefix "ab" drops "ab" and "abc" but not "Ab".
            RemoveCaches(Caches.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList());
        }

        /// <summary>Drops the caches of a data source (those whose name holds it) but the ORM's.</summary>
        public static void ClearAllExceptORM(string dsName)
        {
            // The data source name may appear anywhere in a cache name, ignoring case, but the ORM
            // prefix test is case-sensitive. For dsName "ds1", "ORM_ds1" stays, while "orm_DS1"
            // and "x_DS1" are removed. An empty dsName matches every name, so all caches except
            // the ORM ones go.
            RemoveCaches(Caches.Keys.Where(k => k.IndexOf(dsName, StringComparison.OrdinalIgnoreCase) >= 0 && !k.StartsWith("ORM", StringComparison.Ordinal)).ToList());
        }

        public static void ClearAll()
        {
            Caches.Clear();
        }

        private class MemoryCache : ICache
        {
            /// <summary>
            /// Set, Add and the indexer all overwrite. Add does not throw on an existing key,
            /// unlike Hashtable.Add.
            /// </summary>
            private readonly Hashtable items = Hashtable.Synchronized(new Hashtable());

            /// <summary>
            /// A missing key gives null, the same as a key stored with null; use Contains to tell
            /// them apart.
            /// </summary>
            public object Get(object key) { return items[key]; }
            public void Set(object key, object value) { items[key] = value; }
            public void Add(object key, object value) { items[key] = value; }
            public void Delete(object key) { items.Remove(key); }
            public void Remove(object key) { items.Remove(key); }
            public bool Contains(object key) { return items.ContainsKey(key); }
            public dynamic this[object key] { get { return items[key]; } set { items[key] = value; } }
            /// <summary>
            /// Returns a copy of the keys, so callers can remove entries while looping over it.
            /// </summary>
            public ICollection Keys { get { return new ArrayList(items.Keys); } }
        }
    }
}

namespace Ufida.T.EAP.VCache
{
    /// <summary>表的缓存：同 DTOCacheManager</summary>
    public static class TableCacheManager
    {
        public static void ResetCache(string dsName, string tableName, bool clearLocal, bool notify) { DTOCacheManager.ResetCache(dsName, tableName, clearLocal, notify); }
    }

    /// <summary>DTO 的缓存：本机一个节点，缓存按需读取，重置只记日志</summary>
    public static class DTOCacheManager
    {
        public static void ResetCache(string dsName, string dtoName, bool clearLocal, bool notify)
        {
            Ufida.T.EAP.Logging.LogManager.GetLogger("DTOCache").Info("ResetCache " + dsName + " " + dtoName);
        }
    }
}
