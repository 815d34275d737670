using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>查询方案</summary>
    [Serializable]
    public class SearchPlanInfo
    {
        public string Name { get; set; }
        public List<SearchPlanItem> SearchPlanItems { get; set; } = new List<SearchPlanItem>();
    }

    [Serializable]
    public class SearchPlanItem
    {
        public object ID { get; set; }
        public SearchItem SearchItem { get; set; }
        public string BeginValue { get; set; }
        public string BeginText { get; set; }
        public int OrderNum { get; set; }
        public object Ts { get; set; }
    }

    [Serializable]
    public class SearchItem
    {
        public string FieldName { get; set; }
    }
}

namespace Ufida.T.EAP.QueryExt.Interface
{
    using Ufida.T.EAP.QueryExt.DTO;

    /// <summary>查询方案服务</summary>
    public interface ISearchService
    {
        SearchPlanInfo GetSearchPlanInfoByID(string planID);
        void CopySearchInfo(string oldSearchName, string newSearchName);
        SearchInfo GetSearchInfoByCode(string searchCode);
        SearchPlanInfo GetCurrentSearchPlan(string searchCode, SearchStyle style, string userId);
        SearchPlanInfo GetSystemDefaultSearchPlan(string searchCode, SearchStyle style);
    }
}
