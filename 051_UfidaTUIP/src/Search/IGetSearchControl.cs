/*
 * Exposes a search page's user control and its search, cancel and filter-setting buttons to the
 * code that wires up searching.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.UIP.Search
{
    /// <summary>
    /// 获取搜索控件
    /// </summary>
    public interface IGetSearchControl
    {
        /// <summary>
        /// 搜索用户控件
        /// </summary>
        UserControl SearchControl { get; }

        Button SearchButton { get; }
        Button CancelButton { get; }
        Button SetFilterButton { get; }
    }
}
