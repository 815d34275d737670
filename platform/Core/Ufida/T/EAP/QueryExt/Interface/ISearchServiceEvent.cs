using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    /// <summary>Events after a plan is saved or deleted; no class of the repo implements it.</summary>
    public interface ISearchServiceEvent
    {
        void AfterSavePlan(SearchPlanInfo planInfo);

        void AfterSaveAsPlan(string oldPlanId, SearchPlanInfo planInfo);

        void AfterSaveAsPlan(string oldPlanId, SearchPlanInfo planInfo, string solutionId);

        void AfterDeletePlan(string planId);
    }

    /// <summary>The plan extender configured for a search name.</summary>
    public interface ISearchExtCfg
    {
        /// <summary>"Namespace.Class, Assembly" of the extender, or "" when none is configured.</summary>
        string GetSearchExtCfg(string searchName);
    }
}
