/*
 * Contract for layout providers that add a plan's filter controls, returning a WebControl, and
 * apply a layout to a SearchPlanControl.
 */
using System.Collections.Generic;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public interface ISearchItemLayoutProvider
    {
        WebControl AddControls(IList<FilterControl> searchItemControls, SearchPlanControl planControl);

        void ApplyLayout(SearchPlanControl planControl);
    }
}
