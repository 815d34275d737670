/*
 * Exposes a selection page's controls: search, OK, cancel, filter-setting and column-setting
 * buttons, the search user control, two grid labels, a second grid's panel and a placeholder.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.UIP.Select
{
    public interface IGetSelectControl
    {
        Button GetSearchButton { get; }
        Button GetOKButton { get; }
        Button GetCancelButton { get; }
        UserControl GetSearchControl { get; }
        Button GetFilterSetButton { get; }
        Button GetColumnSetButton { get; }
        Label GetGridLabel { get; }
        Label GetGrid2Label { get; }
        Panel GetGrid2Container { get; }
        PlaceHolder GetPlaceHolder { get; }

    }
}
