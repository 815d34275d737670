/*
 * Contract for getting, setting and removing cached objects by key, and for deriving a cache key
 * from a source key.
 */
namespace Ufida.T.EAP.SearchControl
{
    public interface ICacheUtil
    {
        object GetFromCache(string cacheKey);

        void SetToCache(string cacheKey, object state);

        void RemoveFromCache(string cacheKey);

        string GetCacheKey(string srcKey);
    }
}
