using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanDTO : Ufida.T.EAP.Domains.DTO
    {
        public SearchPlanItemCollection SearchPlanItems { get; set; } = new SearchPlanItemCollection();
    }
}
