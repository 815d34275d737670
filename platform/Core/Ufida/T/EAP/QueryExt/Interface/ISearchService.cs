using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    /// <summary>查询方案服务。</summary>
    public interface ISearchService
    {
        void CopySearchInfo(string oldSearchName, string newSearchName);
        SearchInfo GetSearchInfoByCode(string searchCode);
        SearchPlanInfo GetCurrentSearchPlan(string searchCode, SearchStyle style, string userId);
        SearchPlanDTO GetCurrentSearchPlan(string searchCode, SearchStyle style);
        SearchPlanInfo GetSearchPlanInfoByID(string planID);
        SearchPlanInfo GetSystemDefaultSearchPlan(string searchCode, SearchStyle style);
    }
}
