/*
 * Exposes a selection page's search, OK, cancel, filter-set and column-set buttons, its two grid
 * labels, the second grid's panel and a placeholder, so shared select code can wire them.
 */
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Button = Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
using Label = Lanmeria.EAP.TSystem.Web.UI.WebControls.Label;

namespace Ufida.T.UIP.Select
{
    /// <summary>
    /// 获取选择界面控件接口
    /// </summary>
    public interface IGetSelectControl
    {
        Button GetSearchButton { get; }

        Button GetOKButton { get; }

        Button GetCancelButton { get; }

        Button GetFilterSetButton { get; }

        Button GetColumnSetButton { get; }

        
        Label GetGridLabel { get; }

        
        Label GetGrid2Label { get; }

        Panel GetGrid2Container { get; }

        PlaceHolder GetPlaceHolder { get; }
    }
}
