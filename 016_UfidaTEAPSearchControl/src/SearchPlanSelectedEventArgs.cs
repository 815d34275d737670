/*
 * Event data carrying the SearchPlanInfo chosen when a search plan is selected; it is set once in
 * the constructor and then exposed read-only.
 */
using System;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.SearchControl
{
    public class SearchPlanSelectedEventArgs : EventArgs
    {
        private SearchPlanInfo _searchPlan;
        public SearchPlanInfo SelectedSearchPlan
        {
            get { return _searchPlan; }
        }

        public SearchPlanSelectedEventArgs(SearchPlanInfo searchPlan)
        {
            _searchPlan = searchPlan;
        }
    }
}
