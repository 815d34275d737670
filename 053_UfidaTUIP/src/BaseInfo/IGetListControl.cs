/*
 * Gives list-page code a business code and the three HtmlTableCell slots of the page layout, so a
 * template can place its tree, request area and spacer.
 */
using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;

using Ufida.T.UIP.Base;
using Ufida.T.UIP.Base.Context;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 获取列表控件接口（用来初始化界面上显示的控件）
    /// </summary>
    public interface IGetListControl
    {

        string BusinessCode { get; }

        // Left为TreeCeil ，右边为requestCell，中间为Sperate空白

        HtmlTableCell Left { get; }
        HtmlTableCell Right { get; }
        HtmlTableCell Middle { get; }

    }

}
