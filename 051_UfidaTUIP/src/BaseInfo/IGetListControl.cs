/*
 * Exposes a list page's business code and its left, middle and right layout cells.
 */
using System.Web.UI.HtmlControls;

namespace Ufida.T.UIP.BaseInfo
{
    public interface IGetListControl
    {
        string BusinessCode { get; }

        HtmlTableCell Left { get;  }
        HtmlTableCell Right { get; }
        HtmlTableCell Middle { get; }
    }
}
