/*
 * Layered control contracts for voucher pages: a shared business code, then edit pages expose the
 * voucher plus save, save-new and exit buttons, and list pages expose search and search-setting
 * buttons.
 */
using Ufida.T.EAP.Voucher.WebComponent;

using Button = Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;

namespace Ufida.T.UIP
{
    public interface IGetVoucherCommonControl
    {
        string BusinessCode { get; }
    }

    public interface IGetVoucherEditControl : IGetVoucherCommonControl
    {
        WebVoucher CurrentVoucher { get; }
        Button CurrentSaveButton { get; }
        Button CurrentSaveNewButton { get; }
        Button CurrentExitButton { get; }
    }

    public interface IGetVoucherListControl : IGetVoucherCommonControl
    {
        Button CurrentSearchButton { get; }
        Button CurrentSearchSetButton { get; }
    }

}
