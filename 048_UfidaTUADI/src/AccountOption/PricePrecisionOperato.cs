/*
 * Gathers unit price precision settings: each instance in UaUtil.AccountOptionInstanceList adds
 * its entries when constructed, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 单价数据精度值修改
    /// </summary>
    public class PricePrecisionOperato : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        public PricePrecisionOperato()
        {
            // AbstractVoucherOperator subclasses add RetailPrice entries for their detail table
            // and precision model here.
            UaUtil.AccountOptionInstanceList.ForEach(
                v =>
                {
                    v.PricePrecisionOperato(this);
                }
                );
        }
    }
}
