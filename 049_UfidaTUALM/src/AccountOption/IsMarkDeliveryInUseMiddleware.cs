/*
 * Sets the view model's CanUnInstallMarkDelivery tag for the account-option page. The tag is 1
 * when the deliver tool service counts no source vouchers marked for delivery, and 0 otherwise.
 * Any exception while asking the service also gives 0, so uninstall is offered only after a
 * successful zero count.
 */
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.LM.Interface;
using Ufida.T.SM.DTO;

namespace Ufida.T.UA.LM.AccountOption
{
    public class IsMarkDeliveryInUseMiddleware : IGetAccMiddleware
    {
        #region IGetAccMiddleware 成员

        public void Invork(GetAccMiddlewareContext ctx)
        {
            try
            {
                if (this.FindMarkDeliverySourceVoucherCount() > 0)
                {
                    ctx.ViewModel.Tag.CanUnInstallMarkDelivery = 0;
                }
                else
                {
                    ctx.ViewModel.Tag.CanUnInstallMarkDelivery = 1;
                }
            }
            catch
            {
                ctx.ViewModel.Tag.CanUnInstallMarkDelivery = 0;
            }
        }

        private int FindMarkDeliverySourceVoucherCount()
        {
            IDeliverTool service = ServiceFactory.getService<IDeliverTool>();
            return service.FindMarkDeliverySourceVoucherCount();
        }

        #endregion IGetAccMiddleware 成员
    }
}
