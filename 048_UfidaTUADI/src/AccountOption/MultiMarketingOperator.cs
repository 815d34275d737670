/*
 * Gathers multi-marketing-organization settings: each instance in UaUtil.AccountOptionInstanceList
 * adds entries at construction, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 多营销组织控制参数
    /// </summary>
    public class MultiMarketingOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        public MultiMarketingOperator()
        {

            // AbstractVoucherOperator subclasses add their VoucherName followed by MarketingOrgan
            // here.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.MultiMarketingOperator(this);
            });
        }
    }
}
