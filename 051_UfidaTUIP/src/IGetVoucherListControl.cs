/*
 * Gives list-mode template code the search and search-settings buttons and the search user
 * control, besides the inherited business code.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供列表态相关接口
    /// 场合：主要提供给操作模板来进行相应的操作，比如查询操作，详见单据操作模板部分
    /// </summary>
    public interface IGetVoucherListControl : IGetVoucherCommonControl
    {
        Button CurrentSearchButton { get; }
        Button CurrentSearchSetButton { get; }
        UserControl CurrentSearchControl { get; }
    }
}
