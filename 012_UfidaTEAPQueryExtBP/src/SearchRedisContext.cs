/*
 * Keeps each user's current search plan in a Redis hash in the cache store, with one hash per data
 * source and user under the key "dsName:userId:search" and one lowercased field per search name
 * and search style joined by "$". The public overloads take any missing user ID or data source
 * from the current context user and hand off to two private workers that build the key and field.
 * Each set or get through those workers resets an eight-hour expiry on the whole hash, so a user's
 * plans stay alive while any of them is used. The bulk methods read the whole hash and write back
 * plans that a callback accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.EAP.QueryExt.BP
{
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.RedisTool.Interface;
    using Ufida.T.EAP.Aop;

    class SearchRedisContext
    {
        static void SetCurrentPlan(string searchName, SearchStyle searchStyle, string userId, string dsName, SearchPlanInfo value)
        {
            var redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SwitchToCache();
            var key = dsName + ":" + userId + ":search";
            // The field is lowercased, so "Order" and "order" with the same style land in one
            // field, for example "order$" followed by the lowercased style name.
            var field = searchName + "$" + searchStyle.ToString();
            field = field.ToLower();
            redis.SetHash(key, field, value, 0);
            // The expiry covers the whole hash, so saving one plan extends every plan for this
            // user and data source.
            redis.KeyExpire(key, TimeSpan.FromHours(8), 0);
        }
        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo, string userId)
        {
            var user = TPContext.Current.User;
            SetCurrentPlan(searchName, searchStyle, userId, user.DataSource, planInfo);
        }

        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo)
        {
            var user = TPContext.Current.User;
            SetCurrentPlan(searchName, searchStyle, user.UserID, user.DataSource, planInfo);
        }
        public static void SetCurrentPlan(SearchPlanInfo planInfo, string userId)
        {
            var user = TPContext.Current.User;
            SetCurrentPlan(planInfo.SearchInfo.Name, planInfo.SearchStyle, userId, user.DataSource, planInfo);
        }
        public static void SetCurrentPlan(SearchPlanInfo planInfo)
        {
            var user = TPContext.Current.User;
            SetCurrentPlan(planInfo.SearchInfo.Name, planInfo.SearchStyle, user.UserID, user.DataSource, planInfo);
        }


        static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle, string userId, string dsName)
        {
            var redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SwitchToCache();
            var key = dsName + ":" + userId + ":search";
            var field = searchName + "$" + searchStyle.ToString();
            field = field.ToLower();
            // The expiry is reset before the read, so even a lookup that finds no field keeps the
            // hash alive.
            redis.KeyExpire(key, TimeSpan.FromHours(8), 0);
            return redis.GetHash<SearchPlanInfo>(key, field, 0);
        }
        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            var user = TPContext.Current.User;
            return GetCurrentPlan(searchName, searchStyle, userId, user.DataSource);
        }
        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle)
        {
            var user = TPContext.Current.User;
            return GetCurrentPlan(searchName, searchStyle, user.UserID, user.DataSource);
        }

        public static void ClearCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            var user = TPContext.Current.User;
            // Only this method falls back to the current user when userId is null or empty.
            if (string.IsNullOrEmpty(userId))
            {
                userId = user.UserID;
            }
            var key = user.DataSource + ":" + userId + ":search";
            var field = searchName + "$" + searchStyle.ToString();
            field = field.ToLower();
            var redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SwitchToCache();
            // No expiry is reset here.
            redis.HashDelete(key, field, 0);
        }

        public static void SetAllCurrentPlan(Func<SearchPlanInfo, bool> update)
        {
            var user = TPContext.Current.User;
            var key = user.DataSource + ":" + user.UserID + ":search";
            var redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SwitchToCache();
            // No expiry is reset in the bulk paths.
            var plans = redis.GetHash<SearchPlanInfo>(key, 0);
            var newPlans = new Dictionary<string, SearchPlanInfo>();
            foreach (var it in plans)
            {
                var val = it.Value;
                if (update(val))
                {
                    // Only plans for which update returns true go into the dictionary written back
                    // below.
                    newPlans[it.Key] = val;
                }
            }
            redis.SetHash<SearchPlanInfo>(key, newPlans, 0);
        }

        public static void SetAllCurrentPlan(string searchName, Func<SearchPlanInfo, bool> update)
        {
            var user = TPContext.Current.User;
            var key = user.DataSource + ":" + user.UserID + ":search";
            var redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SwitchToCache();
            var plans = redis.GetHash<SearchPlanInfo>(key, 0);
            // Only the first plan whose SearchInfo name matches is touched. The null check skips
            // plans without SearchInfo.
            var el = plans.FirstOrDefault(c => c.Value.SearchInfo?.Name == searchName);
            // When nothing matches, el is the default pair. update then runs with a null plan, so
            // the callback must accept null, and the write is skipped because Key is null.
            if (update(el.Value) && el.Key != null)
            {
                redis.SetHash(key, el.Key, el.Value, 0);
            }
        }
    }
}
