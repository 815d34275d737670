using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ufida.T.EAP.Cache.Interface
{
    public enum DataType { STRING, Object, DATASET, session, String = STRING }

    public enum CacheLevel { LOCAL_Thread, Global, WEBSESSION, Sys, VeryHigh = Global, Account = Global }

    /// <summary>Values cached at a level: per thread, or for the whole process.</summary>
    public interface ICacheService
    {
        void SetObject(string key, object value);
        T GetObject<T>(string key);
        object Get(string key, DataType dataType, CacheLevel level);
        void Set(string key, object value, DataType dataType, CacheLevel level);
        void SetCache(string key, object value, CacheLevel level, DataType dataType, DateTime expiry);
        T GetCache<T>(string key, DataType dataType, CacheLevel level);
        void Delete(string key, DataType dataType, CacheLevel level);
        void RemoveCache(string key, DataType dataType, CacheLevel level);
    }

    /// <summary>The cache service, in memory.</summary>
    public class MemoryCacheService : ICacheService
    {
        [ThreadStatic]
        private static Dictionary<string, object> threadValues;
        private static readonly ConcurrentDictionary<string, object> GlobalValues = new ConcurrentDictionary<string, object>();

        private static IDictionary<string, object> Store(CacheLevel level)
        {
            if (level != CacheLevel.LOCAL_Thread) return GlobalValues;
            return threadValues ?? (threadValues = new Dictionary<string, object>());
        }

        /// <summary>A value for the whole process.</summary>
        public void SetObject(string key, object value) { Set(key, value, DataType.Object, CacheLevel.Global); }

        public T GetObject<T>(string key) { object value = Get(key, DataType.Object, CacheLevel.Global); return value is T ? (T)value : default(T); }

        public object Get(string key, DataType dataType, CacheLevel level)
        {
            object value;
            return Store(level).TryGetValue(key, out value) ? value : null;
        }

        public void Set(string key, object value, DataType dataType, CacheLevel level)
        {
            Store(level)[key] = dataType == DataType.STRING && value != null ? value.ToString() : value;
        }

        /// <summary>expiry: no entry expires here (one process, in memory)</summary>
        public void SetCache(string key, object value, CacheLevel level, DataType dataType, DateTime expiry) { Set(key, value, dataType, level); }

        public T GetCache<T>(string key, DataType dataType, CacheLevel level) { return (T)Get(key, dataType, level); }

        public void Delete(string key, DataType dataType, CacheLevel level) { Store(level).Remove(key); }

        public void RemoveCache(string key, DataType dataType, CacheLevel level) { Delete(key, dataType, level); }
    }
}
