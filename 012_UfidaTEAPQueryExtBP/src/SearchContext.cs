/*
 * A static facade for saving, reading and clearing the current search plans. Each method checks
 * ReportUtility.Distrubuted() on every call and forwards the same arguments to the matching method
 * of SearchRedisContext when it is true, or of SearchMemoryContext otherwise. No state is kept
 * here, so a plan can only be read back through the backend that was selected when it was written.
 * Each setter and getter has an overload without a user id, which the chosen backend must resolve
 * itself.
 */
using System;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Utils;

namespace Ufida.T.EAP.QueryExt.BP
{
    /// <summary>
    /// 业务类.方案定义
    /// </summary>
    public static class SearchContext
    {
        /// <summary>
        /// 根据用户,查询名称和查询类型设置方案
        /// </summary>
        /// <param name="searchName">方案名称</param>
        /// <param name="searchStyle">查询</param>
        /// <param name="planInfo">方案信息</param>
        /// <param name="userId">用户编号</param>
        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo, string userId)
        {
            // The backend is chosen on each call rather than once, so a change in the distributed
            // setting takes effect on the next call.
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetCurrentPlan(searchName, searchStyle, planInfo, userId);
            }
            else
            {
                SearchMemoryContext.SetCurrentPlan(searchName, searchStyle, planInfo, userId);
            }
        }

        /// <summary>
        /// This overload passes no user id, so the backend fills in the current user; in memory
        /// mode that is TPContext.Current.User.
        /// </summary>
        public static void SetCurrentPlan(string searchName, SearchStyle searchStyle, SearchPlanInfo planInfo)
        {
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetCurrentPlan(searchName, searchStyle, planInfo);
            }
            else
            {
                SearchMemoryContext.SetCurrentPlan(searchName, searchStyle, planInfo);
            }
        }

        /// <summary>
        /// 根据用户,查询名称和查询类型设置方案
        /// </summary>
        /// <param name="planInfo">方案信息</param>
        /// <param name="userId">用户</param>
        public static void SetCurrentPlan(SearchPlanInfo planInfo, string userId)
        {
            // The plan name and search style are not passed here; the backend takes them from
            // planInfo itself.
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetCurrentPlan(planInfo, userId);
            }
            else
            {
                SearchMemoryContext.SetCurrentPlan(planInfo, userId);
            }
        }

        /// <summary>
        /// This overload needs neither the name nor the user, since both come from planInfo and the
        /// current context.
        /// </summary>
        public static void SetCurrentPlan(SearchPlanInfo planInfo)
        {
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetCurrentPlan(planInfo);
            }
            else
            {
                SearchMemoryContext.SetCurrentPlan(planInfo);
            }
        }

        /// <summary>
        /// 根据用户,查询名称和查询类型读取方案
        /// </summary>
        /// <param name="searchName">方案名</param>
        /// <param name="searchStyle">查询类型</param>
        /// <param name="userId">用户编号</param>
        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            // This returns whatever the selected backend returns, so a missing plan comes back the
            // same way the backend reports it.
            if (ReportUtility.Distrubuted())
            {
                return SearchRedisContext.GetCurrentPlan(searchName, searchStyle, userId);
            }
            else
            {
                return SearchMemoryContext.GetCurrentPlan(searchName, searchStyle, userId);
            }
        }

        /// <summary>
        /// The reader for the current user; it must match the backend used by the matching
        /// SetCurrentPlan call.
        /// </summary>
        public static SearchPlanInfo GetCurrentPlan(string searchName, SearchStyle searchStyle)
        {
            if (ReportUtility.Distrubuted())
            {
                return SearchRedisContext.GetCurrentPlan(searchName, searchStyle);
            }
            else
            {
                return SearchMemoryContext.GetCurrentPlan(searchName, searchStyle);
            }
        }

        /// <summary>
        /// 根据用户,查询名称和查询类型清除方案
        /// </summary>
        /// <param name="searchName">方案名</param>
        /// <param name="searchStyle">查询类型</param>
        /// <param name="userId">用户</param>
        public static void ClearCurrentPlan(string searchName, SearchStyle searchStyle, string userId)
        {
            // In memory mode a null or empty userId falls back to the current user.
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.ClearCurrentPlan(searchName, searchStyle, userId);
            }
            else
            {
                SearchMemoryContext.ClearCurrentPlan(searchName, searchStyle, userId);
            }
        }

        /// <summary>
        /// 针对所有的的过滤方案方案设置，后续如果再增加操作方案，时可以通过该方法进行统一方案处理
        /// </summary>
        public static void SetAllCurrentPlan(Func<SearchPlanInfo, bool> update)
        {
            // The update delegate is handed every stored plan in the selected backend; any change
            // it makes must be done on the plan object it receives.
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetAllCurrentPlan(update);
            }
            else
            {
                SearchMemoryContext.SetAllCurrentPlan(update);
            }
        }



        /// <summary>
        /// 针对某个过滤方案进行设置，后续如果需要再增加操作方案时可通过该方法进行统一方案设置（需指定方案名）
        /// </summary>
        public static void SetAllCurrentPlan(String searchName, Func<SearchPlanInfo, bool> update)
        {
            // This is the same as the overload above, but only plans whose SearchInfo.Name equals
            // searchName are passed to update.
            if (ReportUtility.Distrubuted())
            {
                SearchRedisContext.SetAllCurrentPlan(searchName, update);
            }
            else
            {
                SearchMemoryContext.SetAllCurrentPlan(searchName, update);
            }
        }

    }
}
