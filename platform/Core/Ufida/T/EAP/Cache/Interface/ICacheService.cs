using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Ufida.T.EAP.VCache;

namespace Ufida.T.EAP.Cache.Interface
{
    public enum DataType { STRING, Object, DATASET, CloudSys, Domain, Json, Memory, Session, String }

    /// <summary>Values cached at a level: per thread, or for the whole process.</summary>
    public interface ICacheService
    {
        object Get(string key, DataType dataType = DataType.Object, CacheLevel level = CacheLevel.Global);
        void Set(string key, object value, DataType dataType = DataType.Object, CacheLevel level = CacheLevel.Global);
        void Delete(string key, DataType dataType = DataType.Object, CacheLevel level = CacheLevel.Global);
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

        public object Get(string key, DataType dataType, CacheLevel level)
        {
            object value;
            return Store(level).TryGetValue(key, out value) ? value : null;
        }

        public void Set(string key, object value, DataType dataType, CacheLevel level)
        {
            Store(level)[key] = dataType == DataType.STRING && value != null ? value.ToString() : value;
        }

        public void Delete(string key, DataType dataType, CacheLevel level)
        {
            Store(level).Remove(key);
        }
    }
}
