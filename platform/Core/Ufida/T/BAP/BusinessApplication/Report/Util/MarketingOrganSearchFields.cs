/*
 * Names of marketing-organ filters in a search plan. ReportSqlBuilder.GetSearchWhereSQL looks up
 * the ID member in its mapping to find the plan item's key. Members that differ only in spelling
 * are still separate members.
 */
namespace Ufida.T.BAP.BusinessApplication.Report.Util
{
    /// <summary>The marketing-organ filters of a search plan.</summary>
    public enum MarketingOrganSearchFields
    {
        ID, Id, Code, IDMarketingOrgan, MarketingOrganId, marketingOrganID, CHILDMARKETINGORGANSID, CONTAIN, CONTAIN_CHILD, ContainChild, isContainChild, IncludeSubordinate,
        ONLY, ONLYSEARCHCHILD, ONLY_SEARCH_CHILD, OnlySearchChild, isOnlySearchChild, OnlySearchSubordinate, MarketingOrganSearch, SEARCH, SEARCH_ID,
        MarketingOrganSearch_id, MarketingOrganSearch_OwnerCase, MarketingOrganSearch_IncludeChildrenExt
    }
}
