using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>The items of a search plan; by name, the item of that field (null when the plan has none).</summary>
    public class SearchPlanItemCollection : List<SearchPlanItem>
    {
        public SearchPlanItem FindByFieldName(string name) { return this[name]; }

        public SearchPlanItem this[string name] { get { return Find(i => i.SearchItem != null && Equals(i.SearchItem.FieldName, name)); } }
    }
}
