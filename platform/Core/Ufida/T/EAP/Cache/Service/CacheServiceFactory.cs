namespace Ufida.T.EAP.Cache.Service
{
    /// <summary>Plain stand-in: the cache service of a host. The caches are in memory (one node runs here), so there is nothing to start.</summary>
    public static class CacheServiceFactory
    {
        public static void InitService()
        {
        }
    }
}
