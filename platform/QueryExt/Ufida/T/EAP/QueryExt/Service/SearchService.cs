/*
 * Manages saved search plans. Plans and their items are created, saved, copied, reordered and
 * deleted through the QueryExt BE classes and SearchPlanSaver. The service also picks the plan a
 * user works with: the one held in SearchContext, else a default plan, else the system plan.
 * GetSearchPlanSQLWhere turns a plan's filled items into a SQL WHERE fragment, and
 * GetCurrentSearchPlanSQLWhere chains the plan lookup and that fragment. The user is read from
 * TPContext.Current on each call, and the service keeps no state itself.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.BP;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.EAP.QueryExt.Service
{
    /// <summary>
    /// The search service in its plainest form: the plans, items and groupings of 011's BEs, saved through 012's
    /// SearchPlanSaver, the current plan in 012's SearchContext; the SQL WHERE joins each filled condition.
    /// </summary>
    public class SearchService : ISearchService
    {
        /// <summary>
        /// Without a logged-in user this is an empty string, and plans are stored and filtered with
        /// that empty id.
        /// </summary>
        private static string UserId { get { return TPContext.Current.User == null ? string.Empty : TPContext.Current.User.UserID; } }

        public string AddSearchPlanInfo(string searchName, SearchStyle searchStyle)
        {
            SearchPlanInfo plan = new SearchPlanInfo { PlanName = searchName, SearchInfo = SearchInfoBE.GetSearchInfoByName(searchName), SearchStyle = searchStyle, UserID = UserId };
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            // The ID is read after the insert.
            return plan.ID.ToString();
        }

        public void AddSearchPlanInfo(SearchPlanInfo planInfo)
        {
            // Records the plan's current ID as OldPlanId before saving as a new plan, unless the
            // caller already set one.
            if (!planInfo.Attributes.ContainsKey("OldPlanId")) planInfo.Attributes["OldPlanId"] = planInfo.ID;
            new SearchPlanSaver().SaveAsSearchPlan(planInfo);
        }

        public void UpdateSearchPlanInfo(SearchPlanInfo planInfo) { new SearchPlanSaver().SaveSearchPlan(planInfo); }
        public void UpdateSearchPlanInfo(SearchPlanInfo planInfo, bool isUpdateExistPlanItem) { new SearchPlanSaver().SaveSearchPlan(planInfo, isUpdateExistPlanItem); }

        public void UpdateSearchPlanInfo(string planId, string planName, bool isDefault, bool isPublicPlan, string userId)
        {
            // An unknown planId gives null here, and the next line then throws.
            SearchPlanInfo plan = GetSearchPlanInfoByIDWithoutItems(planId);
            plan.PlanName = planName;
            plan.IsDefault = isDefault;
            plan.IsPublicPlan = isPublicPlan;
            plan.UserID = userId;
            SearchPlanInfoBE.SearchPlanInfoUpdate(plan);
            // Only a true flag calls SetDefaultSearchPlan; false is just stored by the update.
            if (isDefault) SearchPlanInfoBE.SetDefaultSearchPlan(plan);
        }

        public void OverSearchPlanInfo(SearchPlanInfo planInfo, string targetPlanId) { new SearchPlanSaver().OverSaveSearchPlan(planInfo, targetPlanId); }
        public void DeleteSearchPlanInfo(SearchPlanInfo planInfo) { new SearchPlanSaver().DeleteSearchPlan(planInfo); }
        public void SearchPlanInfoDeleteByID(string planItemId) { SearchPlanItemBE.SearchPlanItemDelete(planItemId); }
        public string IsExistUserPlan(string planName, string searchName, string userId) { return SearchPlanInfoBE.IsExistUserPlan(planName, searchName, userId, false, ExternalType.PC); }
        public SearchPlanInfo SaveUserPlan_ByName(SearchPlanInfo planInfo, string searchName, bool isCopyPlan) { return new SearchPlanSaver().SaveUserPlan_ByName(planInfo, searchName, UserId, isCopyPlan); }
        public SearchPlanInfo GetSearchPlanInfoByID(string planId) { return SearchPlanInfoBE.GetSearchPlanInfoByID(planId, true); }
        /// <summary>
        /// menuCode is ignored.
        /// </summary>
        public SearchPlanInfo GetSearchPlanInfoByID(string planId, string menuCode) { return GetSearchPlanInfoByID(planId); }

        public SearchPlanInfo GetSearchPlanInfoByIDWithoutItems(string planId)
        {
            SearchPlanInfo plan = GetSearchPlanInfoByID(planId);
            // The loaded items are swapped for an empty collection.
            if (plan != null) plan.SearchPlanItems = new SearchPlanItemCollection();
            return plan;
        }

        /// <summary>The plans of a search the user sees: the system ones, the public ones and the user's own.</summary>
        public IList<SearchPlanInfo> GetSearchPlanInfoListLevel0(string searchName, SearchStyle searchStyle, string userId)
        {
            SearchInfo search = SearchInfoBE.GetSearchInfoByName(searchName);
            // An unknown search name gives an empty list. Otherwise plans of other styles are
            // dropped, and the rest must be system, public or owned by userId.
            return search == null ? new List<SearchPlanInfo>() : SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(search.ID.ToString())
                .Where(p => p.SearchStyle == searchStyle && (p.IsSystem || p.IsPublicPlan || p.UserID == userId)).ToList();
        }

        /// <summary>The user's default plan, else the system one.</summary>
        public SearchPlanInfo GetDefaultSearchPlan(string searchName, SearchStyle searchStyle)
        {
            IList<SearchPlanInfo> plans = GetSearchPlanInfoListLevel0(searchName, searchStyle, UserId);
            // The list includes public plans, so another user's public plan marked default also
            // qualifies. The chosen plan is then reloaded by ID with its items.
            SearchPlanInfo plan = plans.FirstOrDefault(p => p.IsDefault && !p.IsSystem) ?? plans.FirstOrDefault(p => p.IsSystem);
            return plan == null ? null : GetSearchPlanInfoByID(plan.ID.ToString());
        }

        /// <summary>
        /// menuCode is ignored.
        /// </summary>
        public SearchPlanInfo GetDefaultSearchPlanByMenuCode(string searchName, SearchStyle searchStyle, string menuCode) { return GetDefaultSearchPlan(searchName, searchStyle); }

        public SearchPlanInfo GetSystemDefaultSearchPlan(string searchName, SearchStyle searchStyle, string menuCode)
        {
            // Takes the first system plan in the order the BE returned.
            SearchPlanInfo plan = GetSearchPlanInfoListLevel0(searchName, searchStyle, UserId).FirstOrDefault(p => p.IsSystem);
            return plan == null ? null : GetSearchPlanInfoByID(plan.ID.ToString());
        }

        public SearchPlanInfo GetSystemDefaultSearchPlan(string searchName, SearchStyle searchStyle) { return GetSystemDefaultSearchPlan(searchName, searchStyle, null); }
        public SearchInfo GetSearchInfoByCode(string searchCode) { return SearchInfoBE.GetSearchInfoByCode(searchCode); }
        public void CopySearchInfo(string oldSearchName, string newSearchName) { SearchInfoBE.CopySearchInfo(oldSearchName, newSearchName); }

        /// <summary>
        /// Returns the same instance unchanged.
        /// </summary>
        public SearchPlanInfo GetSearchPlanWithSimpleValue(SearchPlanInfo planInfo) { return planInfo; }
        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle searchStyle) { return GetCurrentSearchPlan(searchName, searchStyle, UserId); }
        /// <summary>
        /// An empty userId means the current user. The fallback default plan is looked up for the
        /// context user, not for the userId passed.
        /// </summary>
        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle searchStyle, string userId) { return SearchContext.GetCurrentPlan(searchName, searchStyle, string.IsNullOrEmpty(userId) ? UserId : userId) ?? GetDefaultSearchPlan(searchName, searchStyle); }
        public void SetCurrentSearchPlan(SearchPlanInfo planInfo) { SearchContext.SetCurrentPlan(planInfo, UserId); }
        public string GetCurrentSearchPlanSQLWhere(string searchName, SearchStyle searchStyle) { return GetSearchPlanSQLWhere(GetCurrentSearchPlan(searchName, searchStyle)); }

        /// <summary>
        /// Each condition with a value: "column sign 'value'" (like: '%value%'; a range: column &gt;= 'begin' and column
        /// &lt;= 'end'), joined by and; a condition with a prefix check box counts only when checked. None (or no plan): 1=1, a where
        /// always true, as the callers append " and ..." to the answer or put it after where.
        /// </summary>
        public string GetSearchPlanSQLWhere(SearchPlanInfo planInfo)
        {
            List<string> parts = new List<string>();
            // A null plan counts as having no items, which gives 1=1.
            foreach (SearchPlanItem item in planInfo == null ? new SearchPlanItemCollection() : planInfo.SearchPlanItems)
            {
                SearchItem si = item.SearchItem;
                // Items without a search item are skipped, and so are items whose prefix check box
                // is left unchecked.
                if (si == null || (si.CtrlInfo.PrefixCheckCtrlStyle != PrefixCheckCtrlStyle.None && !item.Selected)) continue;
                string column = string.IsNullOrEmpty(si.ColumnName) ? si.FieldName : si.ColumnName;
                // The item's own sign comes first, then the search item's sign, then "=".
                string sign = string.IsNullOrEmpty(item.CompareSign) ? (string.IsNullOrEmpty(si.CompareSign) ? "=" : si.CompareSign) : item.CompareSign;
                // A range ignores the sign, and each bound is added only when it is filled. Begin
                // 10 with an empty end on column Qty gives Qty>=N'10'.
                if (si.IsBetween)
                {
                    if (!string.IsNullOrEmpty(item.BeginValue)) parts.Add(column + ">=" + Quote(item.BeginValue));
                    if (!string.IsNullOrEmpty(item.EndValue)) parts.Add(column + "<=" + Quote(item.EndValue));
                }
                else if (!string.IsNullOrEmpty(item.BeginValue))
                {
                    // like is matched after trimming and ignoring case, and the value is wrapped
                    // in %. Other signs are joined without spaces, so = with A1 on Code gives
                    // Code=N'A1'.
                    parts.Add(sign.Trim().ToLowerInvariant() == "like" ? column + " like " + Quote("%" + item.BeginValue + "%") : column + sign + Quote(item.BeginValue));
                }
            }
            // Two parts give, for example, Code=N'A1' and Qty>=N'10'.
            return parts.Count == 0 ? "1=1" : string.Join(" and ", parts);
        }

        private static string Quote(string value)
        {
            // The N prefix makes a Unicode literal, and single quotes are doubled, so O'Neil
            // becomes N'O''Neil'.
            return "N'" + value.Replace("'", "''") + "'";
        }

        public string GetSearchCode(string searchName) { return SearchInfoBE.GetSearchCodeByName(searchName); }
        public SearchItem GetSearchItemByID(string itemId) { return SearchItemBE.GetSearchItemByID(itemId); }

        public SearchPlanItem GetSearchPlanItemByID(string planItemId)
        {
            // Finds the owning plan with a parameterized query, then looks up the item among that
            // plan's items.
            object planId = DBSessionFactory.getDBSession().findValue("select PlanId from EAP_SearchPlanItem_Ext where Id=@Id", new SqlParameter("@Id", planItemId));
            return planId == null ? null : SearchPlanItemBE.GetSearchPlanItems(planId.ToString(), true, SearchStyle.None).FindById(planItemId);
        }

        public SearchPlanItem GetSearchPlanItemBySearchItemId(string planId, string itemId)
        {
            // Matches the search item ID as a string.
            return SearchPlanItemBE.GetSearchPlanItems(planId, true, SearchStyle.None).FirstOrDefault(i => i.SearchItem.ID.ToString() == itemId);
        }

        /// <summary>After an item is removed at orderNum, the items behind it move up by one.</summary>
        public void SearchItemOrderUpdate(string planId, int orderNum)
        {
            // Items at 1, 2, 3 and 4 with 2 removed become 1, 2 and 3. Each moved item is saved on
            // its own.
            foreach (SearchPlanItem item in SearchPlanItemBE.GetSearchPlanItems(planId, true, SearchStyle.None).Where(i => i.OrderNum > orderNum))
            {
                item.OrderNum--;
                SearchPlanItemBE.SearchPlanItemUpdateForOrder(item);
            }
        }

        public void SearchPlanItemForOrderUpdate(string planId, string itemId, int orderNum)
        {
            SearchPlanItem item = GetSearchPlanItemBySearchItemId(planId, itemId);
            // An unknown item is ignored silently.
            if (item == null) return;
            item.OrderNum = orderNum;
            SearchPlanItemBE.SearchPlanItemUpdateForOrder(item);
        }

        public GroupItemInfoCollection GetPlanItemGroupInfoList(string planId) { return GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(planId); }
        public GroupItemInfo GetGroupItemInfoByFieldName(string planId, string fieldName) { return GroupItemInfoBE.GetGroupItemInfoByFieldName(planId, fieldName); }
        public GroupItemInfo GetGroupInfoByID(string groupInfoId) { return GroupItemInfoBE.GetGroupInfoByID(groupInfoId); }

        /// <summary>No lookup here has drop-down fields of its own.</summary>
        public string GetRefDropDownFields(string dtoName) { return string.Empty; }
    }
}
