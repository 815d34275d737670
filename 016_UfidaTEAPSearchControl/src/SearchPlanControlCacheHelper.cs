using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections;
using Ufida.T.EAP.VCache;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// Stores search state in a per-session memory cache named "SearchControl_&lt;SessionID&gt;".
    /// Each entry wraps the state in a Hashtable under key 1, and GetCacheKey prefixes source keys
    /// with the user's data source. A static lock shared by all instances guards reads and writes.
    /// Set and remove swallow any exception.
    /// </summary>
    public class SearchPlanControlCacheHelper : ICacheUtil
    {
        private static object _locker = new object();
        #region ICacheUtil 成员

        /// <summary>
        /// Returns null when the session cache or the key is missing. It throws when the cloned
        /// entry is not a Hashtable, and otherwise returns the object stored under key 1.
        /// </summary>
        public object GetFromCache(string cacheKey)
        {
            if (CacheManager.HasCache(CacheName))
            {
                var cache = CacheManager.getMemoryCache(CacheName);
                lock (_locker)
                {
                    if (cache.Contains(cacheKey))
                    {
                        var hashtableData = cache[cacheKey].Clone() as Hashtable;
                        if (hashtableData == null)
                        {
                            throw new Exception(string.Format("SearchPlanControlCacheHelper获取{0}对应Cache内键值为{1}的对象转为Hashtable类型失败，原对象为{2}.", CacheName, cacheKey, cache[cacheKey]));
                        }
                        return hashtableData[1];
                    }
                }
            }
            return null;
        }

        public void SetToCache(string cacheKey, object state)
        {
            // A null state, an empty key or an empty cache name does nothing.
            if (state != null && !string.IsNullOrEmpty(cacheKey) && !string.IsNullOrEmpty(CacheName))
            {
                try
                {
                    if (CacheManager.HasCache(CacheName))
                    {
                        var cache = CacheManager.getMemoryCache(CacheName);
                        lock (_locker)
                        {
                            // Any existing entry is removed before the new one is added, so the
                            // new state replaces the old one under the same key.
                            if (cache[cacheKey] != null)
                            {
                                cache.Remove(cacheKey);
                            }
                            var cacheItem = new Hashtable();
                            cacheItem.Add(1, state);
                            cache.Add(cacheKey, cacheItem);
                            CacheManager.SetMemoryCache(CacheName, cache);
                        }
                    }
                    else
                    {
                        lock (_locker)
                        {
                            var cache = CacheManager.getMemoryCache(CacheName);
                            var cacheItem = new Hashtable();
                            cacheItem.Add(1, state);
                            cache.Add(cacheKey, cacheItem);
                            CacheManager.SetMemoryCache(CacheName, cache);
                        }
                    }
                }
                catch
                {

                }
            }
        }

        public void RemoveFromCache(string cacheKey)
        {
            if (!string.IsNullOrEmpty(cacheKey))
            {
                try
                {
                    // Unlike the get and set methods, this removal runs without taking _locker.
                    if (CacheManager.HasCache(CacheName))
                    {
                        var cache = CacheManager.getMemoryCache(CacheName);
                        cache.Remove(cacheKey);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// For example, SessionID "abc" gives the name "SearchControl_abc", so each session has its
        /// own cache.
        /// </summary>
        private string CacheName { get { return string.Format("SearchControl_{0}", TPContext.Current.User.SessionID);}}

        /// <summary>
        /// 以数据源加源键值作为CacheKey
        /// </summary>
        /// <returns></returns>
        public string GetCacheKey(string srcKey)
        {
            // For example, DataSource "DS1" and srcKey "plan" give the key "DS1_plan".
            return string.Format("{0}_{1}", TPContext.Current.User.DataSource, srcKey);
        }

        #endregion
    }
}
