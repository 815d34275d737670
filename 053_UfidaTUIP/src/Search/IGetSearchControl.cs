/*
 * Exposes the search page's search, cancel and filter-setting buttons.
 */
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.UIP.Search
{
    public interface IGetSearchControl
    {
        Button SearchButton { get; }

        Button CancelButton { get; }

        Button SetFilterButton { get; }
    }
}
