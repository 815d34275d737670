/*
 * Exposes a string-keyed indexer that reads and writes values through the resolved ICacheService,
 * tagged as STRING data at one static cache level shared by every instance.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;

namespace Ufida.T.EAP.Print.Utils
{
	public class PrintCache
	{
		public static PrintCache PrintSessionCache = new PrintCache(CacheLevel.LOCAL_Thread);

		public static CacheLevel CacheLevel { get; private set; } = CacheLevel.LOCAL_Thread;

		public object this[string key]
		{
			get
			{
				return ServiceFactory.getService<ICacheService>().Get(key, DataType.STRING, PrintCache.CacheLevel);
			}
			set
			{
				ServiceFactory.getService<ICacheService>().Set(key, value, DataType.STRING, PrintCache.CacheLevel);
			}
		}

		/// <summary>
		/// Being private leaves PrintSessionCache as the only instance; it sets the static level
		/// used by every read and write.
		/// </summary>
		private PrintCache(CacheLevel cacheLevel)
		{
			PrintCache.CacheLevel = cacheLevel;
		}
	}
}
