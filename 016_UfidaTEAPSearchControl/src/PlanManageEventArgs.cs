/*
 * Event data handed to handlers after a search plan has been maintained. It carries the plan that
 * was acted on and, when given, the plan as it was before. Both values are set only through the
 * constructors and exposed read-only. The two-argument constructor calls the one-argument one
 * first, then stores the original plan.
 */
using System;
using Ufida.T.EAP.QueryExt.DTO;
using System.Web.Script.Serialization;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 查询方案维护事件标识
    /// 用于方案维护之后的统一操作事件
    /// </summary>
    public class PlanManageEventArgs : EventArgs
    {
        private SearchPlanInfo _searchPlan;
        /// <summary>
        /// 被操作的查询方案
        /// </summary>
        public SearchPlanInfo SearchPlan
        {
            get { return _searchPlan; }
        }
        /// <summary>
        /// Stays null when the one-argument constructor is used, so handlers should check
        /// OldSearchPlan before using it.
        /// </summary>
        private SearchPlanInfo _oldSearchPlan;
        /// <summary>
        /// 被操作的查询方案原始方案
        /// </summary>
        public SearchPlanInfo OldSearchPlan
        {
            get { return _oldSearchPlan; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="searchPlan">被操作的查询方案</param>
        public PlanManageEventArgs(SearchPlanInfo searchPlan)
        {
            this._searchPlan = searchPlan;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="searchPlan">被操作的查询方案</param>
        /// <param name="oldSearchPlan">被操作的查询方案原始方案</param>
        public PlanManageEventArgs(SearchPlanInfo searchPlan, SearchPlanInfo oldSearchPlan)
            : this(searchPlan)
        {
            // The chained constructor has already stored the current plan, so this only adds the
            // original.
            this._oldSearchPlan = oldSearchPlan;
        }


    }
}
