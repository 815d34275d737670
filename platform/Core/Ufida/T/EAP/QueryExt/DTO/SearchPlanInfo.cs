using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchStyle { Normal, Advanced }

    /// <summary>查询（ID 为空串即没有）。</summary>
    public class SearchInfo
    {
        private string id = string.Empty;

        public string ID { get { return id; } set { id = value; } }
    }

    /// <summary>查询方案及其条件项。</summary>
    public class SearchPlanInfo
    {
        public List<SearchPlanItem> SearchPlanItems { get; set; }
    }

    public class SearchPlanItem
    {
        public object ID { get; set; }
        public SearchItem SearchItem { get; set; }
        public string BeginValue { get; set; }
        public string BeginText { get; set; }
        public int OrderNum { get; set; }
        public object Ts { get; set; }
    }

    public class SearchItem
    {
        public string FieldName { get; set; }
    }
}
