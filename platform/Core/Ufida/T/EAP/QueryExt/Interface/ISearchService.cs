using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.Interface
{
    public interface ISearchService
    {
        string GetCurrentSearchPlanSQLWhere(string planName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanDTO GetCurrentSearchPlan(string planName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style);
        string GetSearchPlanSQLWhere(object searchPlan);
    }
}
