/*
 * Keeps cloned Hashtables in the shared memory cache under keys scoped to the current user's data
 * source, so entries for different data sources stay apart. Every public method first turns the
 * caller's key into the full key through CreateKey. AddTo and Update store a copy, GetData hands
 * back a copy, and Exists and RemoveAt only check for or drop the entry.
 */
using System;
using System.Collections;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.VCache;


namespace Ufida.T.TUFO.FormReport.BE
{
    public sealed class FormReportCacheManager
    {
        private const string BASEKEY = "FormReport_";

        /// <summary>
        /// Builds the full key as data source, underscore, prefix, then subKey. For data source
        /// "DS1" and subKey "Tpl" the key is "DS1_FormReport_Tpl". It needs TPContext.Current to
        /// have a user set.
        /// </summary>
        private static string CreateKey(string subKey)
        {
            return TPContext.Current.User.DataSource + "_" + BASEKEY + subKey;
        }

        /// <summary>
        /// 判断缓存是否存在
        /// </summary>
        public static bool Exists(string key)
        {
            if (CacheManager.HasCache(CreateKey(key)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 添加一个成员到Hashtable中
        /// </summary>
        public static bool AddTo(string key, Hashtable _Hashtable)
        {
            // Goes straight to Update, so an entry already cached under the key is replaced rather
            // than merged.
            return Update(key, _Hashtable);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="key">缓存Key</param>
        public static void RemoveAt(string key)
        {
            CacheManager.RemoveCache(CreateKey(key));
        }
        /// <summary> 
        /// 更新一个成员到Hashtable中
        /// </summary>
        public static bool Update(string key, System.Collections.Hashtable _Hashtable)
        {
            string strKey = CreateKey(key);
            bool returnValue = false;
            try
            {
                ICache cache;
                if (CacheManager.HasCache(strKey))
                {
                    cache = CacheManager.getMemoryCache(strKey);
                    CacheManager.RemoveCache(strKey);
                    // The Hashtable is cloned so later changes by the caller do not reach the
                    // cached table. Hashtable.Clone is shallow, so the values inside are still
                    // shared.
                    cache.Add(strKey, (Hashtable)_Hashtable.Clone());
                    CacheManager.SetMemoryCache(strKey, cache);
                    returnValue = true;
                }
                else
                {
                    cache = CacheManager.getMemoryCache(strKey);
                    cache.Add(strKey, (Hashtable)_Hashtable.Clone());
                    CacheManager.SetMemoryCache(strKey, cache);
                    returnValue = true;
                }
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        public static Hashtable GetData(string key)
        {
            string strKey = CreateKey(key);
            if (CacheManager.HasCache(strKey))
            {
                ICache cache = CacheManager.getMemoryCache(strKey);
                if (cache.Contains(strKey))
                {
                    // Returns a clone so callers cannot alter the cached table. A missing cache or
                    // a missing entry yields a new empty Hashtable, never null.
                    return cache[strKey].Clone() as Hashtable;
                }
                else
                {
                    return new Hashtable();
                }
            }
            return new Hashtable();
        }
    }
}
