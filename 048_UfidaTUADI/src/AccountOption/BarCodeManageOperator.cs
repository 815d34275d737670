/*
 * Gathers barcode settings for an account option: constructing it lets each instance in
 * UaUtil.AccountOptionInstanceList add entries to it, and Operate just defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    public class BarCodeManageOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);            
        }

        public BarCodeManageOperator()
        {

            // AbstractVoucherOperator and RunShopOperator both leave this hook empty; an empty
            // list adds nothing.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.BarCodeOperator(this);
            });
        }
    }
}
