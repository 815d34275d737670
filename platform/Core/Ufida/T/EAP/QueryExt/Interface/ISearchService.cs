using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    /// <summary>The search service (plans, their items and their SQL WHERE); no class of the repo implements it.</summary>
    public interface ISearchService
    {
    }
}
