/*
 * Gathers quantity precision settings: each instance in UaUtil.AccountOptionInstanceList adds its
 * entries when constructed, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 数量精度
    /// </summary>
    public class QuantityPrecisionOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        public QuantityPrecisionOperator()
        {
            // RunShopOperator adds its three quantity-sum fields here; AbstractVoucherOperator
            // subclasses add nothing unless they override the hook.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.QuantityPrecisionOperator(this);
            });
        }
    }
}
