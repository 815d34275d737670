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
        public SearchItem SearchItem { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
    }

    [Serializable]
    public class SearchItem
    {
        public object FieldName { get; set; }
    }
}

namespace Ufida.T.EAP.QueryExt.Interface
{
    using Ufida.T.EAP.QueryExt.DTO;

    /// <summary>查询方案服务</summary>
    public interface ISearchService
    {
        SearchPlanInfo GetSearchPlanInfoByID(string planID);
        string GetCurrentSearchPlanSQLWhere(string planName, SearchStyle style);
        SearchPlanDTO GetCurrentSearchPlan(string planName, SearchStyle style);
        string GetSearchPlanSQLWhere(object searchPlan);
    }
}
