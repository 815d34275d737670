/*
 * Clears in-memory data-cache entries and passes task-log maintenance to the mutex cache manager,
 * which the Mutex property looks up from ServiceFactory on every access.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.SM.Interface.RunManage;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 刷新缓存：数据缓存是内存缓存（删掉或更新都是丢掉它，下次读时重建）；功能使用日志（eap_mutex）交给其缓存管理，条件是其上的条件
    /// </summary>
    public class RefreshCacheService : IRefreshCacheService
    {
        private static IMutexCacheManager Mutex { get { return ServiceFactory.getService<IMutexCacheManager>(); } }

        public void DeleteCache(string key) { CacheManager.RemoveCache(key); }

        /// <summary>
        /// UpdateCache does exactly what DeleteCache does, so callers cannot tell an update from a
        /// delete here.
        /// </summary>
        public void UpdateCache(string key) { CacheManager.RemoveCache(key); }

        /// <summary>清除该版本的异常任务与超过锁定时间（分钟）的任务</summary>
        public void ClearAllException(string lockTime, string version) { Mutex.ClearAllException(Convert.ToInt32(lockTime), version, null); }

        /// <summary>
        /// The where text reaches the manager unchanged, so its form is whatever the manager
        /// accepts.
        /// </summary>
        public void RefreshTaskTime(string where) { Mutex.RefreshTaskTime(where); }

        public void Remove(string where) { Mutex.Remove(where, null); }
    }
}
