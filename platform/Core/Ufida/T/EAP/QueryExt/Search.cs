using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>查询方案</summary>
    [Serializable]
    public class SearchPlanInfo
    {
        public string Name { get; set; }
        public SearchPlanItemCollection SearchPlanItems { get; set; } = new SearchPlanItemCollection();
        public GroupItemInfoCollection GroupItemInfos { get; set; } = new GroupItemInfoCollection();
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
        public string RealValue { get; set; }
        public string EndValue { get; set; }
    }

    [Serializable]
    public class SearchItem
    {
        public string ColumnName { get; set; }
        public string FieldName { get; set; }
        public SearchCtrlInfo CtrlInfo { get; set; } = new SearchCtrlInfo();
    }

    [Serializable]
    public class SearchCtrlInfo
    {
        public bool CanSQL { get; set; }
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
        string GetCurrentSearchPlanSQLWhere(string planName, SearchStyle style);
        SearchPlanDTO GetCurrentSearchPlan(string planName, SearchStyle style);
        string GetSearchPlanSQLWhere(object searchPlan);
    }
}
