/*
 * Keeps three Hashtables in the in-memory cache: string entries, company records and user-app
 * relations, each stored under a cache name built from a key constant plus a suffix. Every table
 * access goes through GetData, which returns a shallow copy of the stored table or a new empty
 * one; writes then store the edited copy back with Update. The get and set methods share one
 * static lock, so their read-modify-write cycles cannot interleave with each other. Misses return
 * empty values: string.Empty, a new EnterpriseInfo or a new AppUserRelationDTO.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.NetJoin.BE
{
    public class NCacheManager
    {
        private static ILog log = LogManager.GetLogger(typeof(NCacheManager));
        const string TMP = "NETJOIN";

        /// <summary>
        /// Same value as ENTERPRISEKEY; the cache names differ, so string entries and company
        /// entries keep separate Hashtables.
        /// </summary>
        public const string TOTALDATAUSERKEY = "8f442ec3-713e-4133-b64c-5d2d828c5426";

        public const string ENTERPRISEKEY = "8f442ec3-713e-4133-b64c-5d2d828c5426";

        public const string USERAPPCACHEKEY = "A171B805-CC35-4C19-B35D-CF7279E4AD33";

        /// <summary>
        /// Guards every read-modify-write on the three tables; IsExist, Clear() and ClearAll do not
        /// take it.
        /// </summary>
        private static object syncRoot = new object();
        private static string GetKey()
        {
            // Cache name of the string table: the key constant followed by "NETJOIN".
            return TOTALDATAUSERKEY + TMP;
        }
        private static string GetEnterpriseKey()
        {
            // Adds "ENTERPRISE" after the suffix, which gives the company table a different cache
            // name from GetKey even though the constants match.
            return ENTERPRISEKEY + TMP + "ENTERPRISE";
        }
        private static string GerUserAppKey()
        {
            return USERAPPCACHEKEY + TMP;
        }
        public static bool IsExist()
        {
            return CacheManager.HasCache(GetKey());
        }
        public static void Clear()
        {
            CacheManager.RemoveCache(GetKey());
        }

        /// <summary>
        /// Removes the same cache as Clear(), the string table; the company and user-app tables
        /// stay.
        /// </summary>
        public static void ClearAll()
        {
            CacheManager.RemoveCache(GetKey());
        }

        /// <summary>
        /// Adds or replaces the value for key; logs and returns false when the cache throws, and
        /// returns true otherwise.
        /// </summary>
        public static bool Set(string key, string value)
        {
            string keyName = GetKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(keyName);
                    if (!data.ContainsKey(key))
                    {
                        data.Add(key, value);
                    }
                    else
                    {
                        data[key] = value;
                    }
                    Update(data, keyName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the key if present and writes the table back even when nothing changed.
        /// </summary>
        public static void Clear(string key)
        {
            string keyName = GetKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(keyName);
                    if (data.ContainsKey(key))
                    {
                        data.Remove(key);
                    }
                    Update(data, keyName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Missing keys and errors both return string.Empty, so callers cannot tell them apart from
        /// a stored empty string.
        /// </summary>
        public static string Get(string key)
        {
            string keyName = GetKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(keyName);
                    if (!data.ContainsKey(key))
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return data[key] as string;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// The entry is looked up under the same name as the cache itself. Hashtable.Clone is
        /// shallow, so callers edit a copy of the key set while the stored values remain shared
        /// objects.
        /// </summary>
        private static Hashtable GetData(string cacheName)
        {
            ICache cache = CacheManager.getMemoryCache(cacheName);
            if (cache.Contains(cacheName))
            {
                return (cache[cacheName]).Clone() as Hashtable;
            }
            else
            {
                return new Hashtable();
            }
        }

        /// <summary>
        /// Replaces or adds the table under cacheName, then hands the cache back to CacheManager;
        /// both branches end in SetMemoryCache and differ only in whether the entry may already
        /// exist.
        /// </summary>
        private static void Update(Hashtable table, string cacheName)
        {
            if (CacheManager.HasCache(cacheName))
            {
                ICache cache = CacheManager.getMemoryCache(cacheName);
                if (cache.Contains(cacheName))
                {
                    cache[cacheName] = table;
                }
                else
                {
                    cache.Add(cacheName, table);
                }
                CacheManager.SetMemoryCache(cacheName, cache);
            }
            else
            {
                ICache cache = CacheManager.getMemoryCache(cacheName);
                cache.Add(cacheName, table);
                CacheManager.SetMemoryCache(cacheName, cache);
            }

        }

        /// <summary>
        /// Unlike Set, failures are logged and rethrown to the caller.
        /// </summary>
        public static void SetEnterpriseInfo(string key, EnterpriseInfo enterprise)
        {
            string cacheName = GetEnterpriseKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(cacheName);
                    if (!data.ContainsKey(key))
                    {
                        data.Add(key, enterprise);
                    }
                    else
                    {
                        data[key] = enterprise;
                    }
                    Update(data, cacheName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// A miss returns a new empty EnterpriseInfo, never null; a stored value of another type
        /// would come back null through the as cast.
        /// </summary>
        public static EnterpriseInfo GetEnterpriseInfo(string key)
        {
            string cacheName = GetEnterpriseKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(cacheName);
                    if (!data.ContainsKey(key))
                    {
                        return new EnterpriseInfo();
                    }
                    else
                    {
                        return data[key] as EnterpriseInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw ex;
            }
        }

        public static void SetUserAppInfo(string key,AppUserRelationDTO userApp)
        {
            // Keys are lower-cased and trimmed, so " User1 " and "user1" share an entry; a null
            // key throws here, before the try.
            key = key.ToLower().Trim();
            string cacheName = GerUserAppKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(cacheName);
                    if (!data.ContainsKey(key))
                    {
                        data.Add(key, userApp);
                    }
                    else
                    {
                        data[key] = userApp;
                    }
                    Update(data, cacheName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw ex;
            }
        }

        public static AppUserRelationDTO GetUserAppInfo(string key)
        {
            // Normalizes the key the same way as SetUserAppInfo so that lookups match.
            key = key.ToLower().Trim();
            string cacheName = GerUserAppKey();
            try
            {
                lock (syncRoot)
                {
                    Hashtable data = GetData(cacheName);
                    if (!data.ContainsKey(key))
                    {
                        return new AppUserRelationDTO();
                    }
                    else
                    {
                        return data[key] as AppUserRelationDTO;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw ex;
            }
        }
    }
}
