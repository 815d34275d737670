using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public class SearchPlanItem
    {
        public string Name { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
    }
}
