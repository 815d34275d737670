/*
 * Gathers foreign-currency exchange rate settings: each instance in
 * UaUtil.AccountOptionInstanceList adds entries at construction, and Operate defers to the base
 * class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 外币汇率设置
    /// </summary>
    public class ExchangRateOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }

        public ExchangRateOperator()
        {
            // AbstractVoucherOperator and RunShopOperator both leave this hook empty.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.ExchangRateOperator(this);
            });
        }
    }
}
