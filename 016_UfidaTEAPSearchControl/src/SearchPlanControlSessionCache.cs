/*
 * Reads, writes and clears objects by key in the current user's session cache through ICacheUtil.
 * The constructor takes SessionCacheHelper.UserCache and fails at once if it is not a usable
 * SessionCacheBase. GetCacheKey puts the current user's data source in front of a key. The same
 * source key then points to separate entries for each data source.
 */
using System;
using Ufida.T.EAP.Voucher.BusinessEntity;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.Voucher.MetaModel;
using System.Web.UI;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 查询方案控件session缓存管理
    /// </summary>
    public class SearchPlanControlSessionCache : ICacheUtil
    {
        private SessionCacheBase _cache;

        /// <summary>
        /// 通过缓存对象直接构建查询方案控件缓存工具类
        /// </summary>
        public SearchPlanControlSessionCache()
        {
            // The as cast gives null both when UserCache is null and when it is of another type,
            // and the check below treats both as failure.
            _cache = Ufida.T.EAP.VCache.SessionCacheHelper.UserCache as SessionCacheBase;
            if (null == _cache)
            {
                throw new ArgumentNullException("SessionCache Initialize Failed!", "_cache");
            }
        }

        #region ICacheUtil 成员

        /// <summary>
        ///根据Key获取缓存
        /// </summary>
        /// <param name="cacheKey"></param>
        /// <returns></returns>
        public object GetFromCache(string cacheKey)
        {
            return _cache[cacheKey];
        }

        /// <summary>
        /// 设置缓存信息
        /// </summary>
        /// <param name="cacheKey">Key</param>
        /// <param name="state">缓存对象</param>
        public void SetToCache(string cacheKey, object state)
        {
            _cache[cacheKey] = state;
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="cacheKey"></param>
        public void RemoveFromCache(string cacheKey)
        {
            // Removal assigns null through the indexer instead of deleting the entry.
            _cache[cacheKey] = null;
        }

        /// <summary>
        /// 获取唯一的cache Key，通过用户DataSource标识+原始key标示组合
        /// </summary>
        /// <param name="srcKey">原有cache key</param>
        /// <returns>新的cache key</returns>
        public string GetCacheKey(string srcKey)
        {
            // For example, data source "DS1" and srcKey "Plan" give "DS1_Plan".
            // TPContext.Current.User must be set when this runs.
            return String.Format("{0}_{1}", Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.DataSource, srcKey);
        }

        #endregion
    }
}
