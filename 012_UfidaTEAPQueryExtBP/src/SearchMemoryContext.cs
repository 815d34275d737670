/*
 * Keeps search plans as attributes of the current session from SessionManager.getSession(), keyed
 * by plan name, search style and user id joined with "$". Overloads without a user id read the id
 * from TPContext.Current.User, and overloads without a name or style take them from the plan
 * itself, so all writes end up in one keyed setter. The bulk methods ignore the key and scan every
 * session entry, picking out the SearchPlanInfo values.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.BP
{
    /// <summary>
    /// 业务类.方案定义
    /// </summary>
    internal class SearchMemoryContext
    {
        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo,string userId)
        {
            var usersession = SessionManager.getSession();
            // The key is name$style$user, for example "Sales$" + style + "$7" for plan "Sales" and
            // user "7"; the reader and remover must build the same string.
            usersession.setAttribute($"{searchName}${searchStyle.ToString()}${userId}", planInfo);
        }

        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo)
        {
            // The current context user must be a UserInfo, or the as-cast gives null and reading
            // UserID throws.
            var user = TPContext.Current.User as UserInfo;
            SetCurrentPlan(searchName, searchStyle, planInfo, user.UserID.ToString());
        }

        /// <summary>
        /// 根据用户,查询名称和查询类型设置方案
        /// </summary>
        /// <param name="planInfo">方案信息</param>
        /// <param name="userId">用户</param>
        public static void SetCurrentPlan(SearchPlanInfo planInfo, string userId)
        {
            // The name comes from planInfo.SearchInfo, so SearchInfo must be set before the plan
            // is saved.
            SetCurrentPlan(planInfo.SearchInfo.Name, planInfo.SearchStyle, planInfo,userId);
        }

        public static void SetCurrentPlan(SearchPlanInfo planInfo)
        {
            var user = TPContext.Current.User as UserInfo;
            SetCurrentPlan(planInfo,user.UserID.ToString());
        }

        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            var usersession = SessionManager.getSession();
            return (SearchPlanInfo)usersession.getAttribute($"{searchName}${searchStyle.ToString()}${userId}");
        }

        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle)
        {
            var usersession = SessionManager.getSession();
            var user = TPContext.Current.User as UserInfo;
            // This builds the same key as the setter, using the current user's id in place of an
            // explicit one.
            return (SearchPlanInfo)usersession.getAttribute($"{searchName}${searchStyle.ToString()}${user.UserID.ToString()}");
        }

        /// <summary>
        /// 根据用户,查询名称和查询类型清除方案
        /// </summary>
        /// <param name="searchName">方案名</param>
        /// <param name="searchStyle">查询类型</param>
        /// <param name="userId">用户</param>
        public static void ClearCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            var usersession = SessionManager.getSession();
            // Unlike the setters and getters, clearing accepts an empty id and falls back to the
            // current user.
            if (string.IsNullOrEmpty(userId))
            {
                userId = (TPContext.Current.User as UserInfo).UserID;
            }
            usersession.removeAttribute($"{searchName}${searchStyle.ToString()}${userId}");
        }

        public static List<SearchPlanInfo> GetAllCurrentPlan(string searchName)
        {
            var usersession = SessionManager.getSession();

            List<SearchPlanInfo> planinfo = new List<SearchPlanInfo>();
            // The scan ignores the key format, so it collects plans with this name for every
            // search style and user id in this session.
            foreach (object key in usersession.Keys)
            {
                if (usersession[key] is SearchPlanInfo)
                {
                    SearchPlanInfo sp = usersession[key] as SearchPlanInfo;
                    // string.Equals here is ordinal and case-sensitive, so "sales" does not match
                    // "Sales".
                    if (sp != null && sp.SearchInfo.Name.Equals(searchName))
                    {
                        planinfo.Add(sp);
                    }

                }
            }
            return planinfo;
        }

        /// <summary>
        /// 针对所有的的过滤方案方案设置，后续如果再增加操作方案，时可以通过该方法进行统一方案处理
        /// </summary>
        public static void SetAllCurrentPlan(Func<SearchPlanInfo, bool> update)
        {
            var usersession = SessionManager.getSession();
       
            foreach (object key in usersession.Keys)
            {
                if (usersession[key] is SearchPlanInfo)
                {
                    // The bool returned by update is not used, and the plan is not stored again
                    // after the call.
                    update((SearchPlanInfo)usersession[key]);
                }
            }


        }

        /// <summary>
        /// 针对某个过滤方案进行设置，后续如果需要再增加操作方案时可通过该方法进行统一方案设置（需指定方案名）
        /// </summary>
        public static void SetAllCurrentPlan(String searchName, Func<SearchPlanInfo, bool> update)
        {
            var usersession = SessionManager.getSession();

            foreach (object key in usersession.Keys)
            {
                if (usersession[key] is SearchPlanInfo)
                {
                    SearchPlanInfo sp = usersession[key] as SearchPlanInfo;
                    // Only plans whose name matches are passed on, whatever their style or user
                    // part of the key.
                    if (sp != null && sp.SearchInfo.Name.Equals(searchName))
                    {
                        update(sp);
                    }
                }
            }


        }
    }
}
