/*
 * Gathers default base-currency settings: each instance in UaUtil.AccountOptionInstanceList adds
 * its entries at construction, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 默认本位币操作
    /// </summary>
    public class CurrencyOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            //dataStatus :0 启用 1：修改 2：反启用 
            base.Operate(accountInfoDTO, dataStatus);
        }

        public CurrencyOperator()
        {
            // AbstractVoucherOperator and RunShopOperator both leave this hook empty.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.CurrencyOperator(this);
            });
        }
    }
}
