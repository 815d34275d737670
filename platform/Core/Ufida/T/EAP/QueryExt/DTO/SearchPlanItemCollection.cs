using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public class SearchPlanItemCollection
    {
        public List<SearchPlanItem> Items { get; } = new List<SearchPlanItem>();
        
        public SearchPlanItem this[string name] { get { return Items.Find(i => i.SearchItem != null && Equals(i.SearchItem.FieldName, name)); } }
    }
}
