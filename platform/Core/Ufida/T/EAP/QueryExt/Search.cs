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
        public string BeginText { get; set; }
        public string RealValue { get; set; }
        public SearchItem SearchItem { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
        public object ID { get; set; }
        public int OrderNum { get; set; }
        public object Ts { get; set; }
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
        string GetCurrentSearchPlanSQLWhere(string planName, SearchStyle style);
        SearchPlanDTO GetCurrentSearchPlan(string planName, SearchStyle style);
        SearchPlanInfo GetCurrentSearchPlan(string planName, SearchStyle style, string userID);
        string GetSearchPlanSQLWhere(object searchPlan);
        void CopySearchInfo(string oldSearchName, string newSearchName);
        SearchInfo GetSearchInfoByCode(string searchCode);
        SearchPlanInfo GetSystemDefaultSearchPlan(string searchCode, SearchStyle style);
    }
}
