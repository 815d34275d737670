using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.BAP.Base.SearchPlan
{
    /// <summary>A search's plan extender, configured per search name (ISearchExtCfg) and called after a plan is saved.</summary>
    public interface ISearchPlanExtender
    {
        void AfterSaveSearchPlan(SearchPlanInfo planInfo);

        void AfterSaveAsSearchPlan(SearchPlanInfo planInfo);
    }

    /// <summary>
    /// The extenders' base: after a save it sets up each condition of the plan it hands back (SetSearchPlanInfo per
    /// search item), so the dialog shows the extender's choices.
    /// </summary>
    public class SearchPlanExtenderBase : ISearchPlanExtender
    {
        public virtual void SetSearchPlanInfo(SearchItem item)
        {
        }

        public virtual void AfterSaveSearchPlan(SearchPlanInfo planInfo)
        {
            foreach (SearchPlanItem planItem in planInfo.SearchPlanItems)
            {
                if (planItem.SearchItem != null)
                {
                    SetSearchPlanInfo(planItem.SearchItem);
                }
            }
        }

        public virtual void AfterSaveAsSearchPlan(SearchPlanInfo planInfo)
        {
            AfterSaveSearchPlan(planInfo);
        }
    }
}
