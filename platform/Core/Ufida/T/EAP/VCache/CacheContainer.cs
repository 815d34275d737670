namespace Ufida.T.EAP.VCache
{
    /// <summary>The lock times (ms) a host sets for its caches; the in-memory caches here take no timed locks.</summary>
    public static class CacheContainer
    {
        public static int ReaderLockTime = 1000;
        public static int WriterLockTime = 1000;
    }
}
