/*
 * Declares the contract for search plans. It covers creating, updating, copying and deleting
 * SearchPlanInfo records, reading them with or without their items, picking a default,
 * system-default or current plan for a search name and SearchStyle, and turning a plan into a SQL
 * WHERE string. Plans are addressed by id, or by search name plus SearchStyle, sometimes narrowed
 * further by userId or menuCode. Plan items, search items and group info are read by their own
 * ids. Only signatures are given, so this type promises callers nothing about null results or
 * unknown ids.
 */
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    /// <summary>The search service (plans, their items and their SQL WHERE); no class of the repo implements it.</summary>
    public interface ISearchService
    {
        string AddSearchPlanInfo(string searchName, SearchStyle searchStyle);
        void AddSearchPlanInfo(SearchPlanInfo planInfo);
        void UpdateSearchPlanInfo(SearchPlanInfo planInfo);
        void UpdateSearchPlanInfo(SearchPlanInfo planInfo, bool isUpdateExistPlanItem);
        void UpdateSearchPlanInfo(string planId, string planName, bool isDefault, bool isPublicPlan, string userId);
        void OverSearchPlanInfo(SearchPlanInfo planInfo, string targetPlanId);
        void DeleteSearchPlanInfo(SearchPlanInfo planInfo);
        void SearchPlanInfoDeleteByID(string planItemId);
        string IsExistUserPlan(string planName, string searchName, string userId);
        SearchPlanInfo SaveUserPlan_ByName(SearchPlanInfo planInfo, string searchName, bool isCopyPlan);
        SearchPlanInfo GetSearchPlanInfoByID(string planId);
        /// <summary>
        /// Several overloads here and below differ only by an added menuCode or userId parameter,
        /// and the implementation decides how the shorter form fills it.
        /// </summary>
        SearchPlanInfo GetSearchPlanInfoByID(string planId, string menuCode);
        SearchPlanInfo GetSearchPlanInfoByIDWithoutItems(string planId);
        IList<SearchPlanInfo> GetSearchPlanInfoListLevel0(string searchName, SearchStyle searchStyle, string userId);
        SearchPlanInfo GetDefaultSearchPlan(string searchName, SearchStyle searchStyle);
        SearchPlanInfo GetDefaultSearchPlanByMenuCode(string searchName, SearchStyle searchStyle, string menuCode);
        SearchPlanInfo GetSystemDefaultSearchPlan(string searchName, SearchStyle searchStyle, string menuCode);
        SearchPlanInfo GetSystemDefaultSearchPlan(string searchName, SearchStyle searchStyle);
        SearchInfo GetSearchInfoByCode(string searchCode);
        void CopySearchInfo(string oldSearchName, string newSearchName);
        SearchPlanInfo GetSearchPlanWithSimpleValue(SearchPlanInfo planInfo);
        SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle searchStyle);
        SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle searchStyle, string userId);
        void SetCurrentSearchPlan(SearchPlanInfo planInfo);
        string GetCurrentSearchPlanSQLWhere(string searchName, SearchStyle searchStyle);
        string GetSearchPlanSQLWhere(SearchPlanInfo planInfo);
        string GetSearchCode(string searchName);
        SearchItem GetSearchItemByID(string itemId);
        SearchPlanItem GetSearchPlanItemByID(string planItemId);
        SearchPlanItem GetSearchPlanItemBySearchItemId(string planId, string itemId);
        /// <summary>
        /// This takes only a plan id and an order number, while the next method also names the item
        /// whose order changes.
        /// </summary>
        void SearchItemOrderUpdate(string planId, int orderNum);
        void SearchPlanItemForOrderUpdate(string planId, string itemId, int orderNum);
        GroupItemInfoCollection GetPlanItemGroupInfoList(string planId);
        GroupItemInfo GetGroupItemInfoByFieldName(string planId, string fieldName);
        GroupItemInfo GetGroupInfoByID(string groupInfoId);
        string GetRefDropDownFields(string dtoName);
    }
}
