/*
 * Exposes a card page's WebVoucher component to the code that drives it.
 */
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 基础组织—卡片控制
    /// </summary>
    public interface IGetCardControl
    {
        WebVoucher CurrentVoucher { get; }
    }
}
