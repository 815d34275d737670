/*
 * Gives shared card-page code access to the page's current WebVoucher control.
 */
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.UIP.Base;
using Ufida.T.UIP.Base.Context;


namespace Ufida.T.UIP.BaseInfo
{ 
    /// <summary>
    /// 获取卡片控件接口
    /// </summary>
    public interface IGetCardControl
    {
        WebVoucher CurrentVoucher { get; }
    }

}
