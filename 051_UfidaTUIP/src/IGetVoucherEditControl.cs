/*
 * Gives edit-mode template code the page's voucher component and its save, save-and-new and exit
 * buttons, plus the inherited business code.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供编辑态相关的接口
    /// 场合：主要提供给操作模板来进行编辑操作，比如新增单据，编辑单据及保存操作等，详见单据操作模板部分
    /// </summary>
    public interface IGetVoucherEditControl : IGetVoucherCommonControl
    {
        WebVoucher CurrentVoucher { get; }

        Button CurrentSaveButton { get; }
        Button CurrentSaveNewButton { get; }
        Button CurrentExitButton { get; }
    }
}
