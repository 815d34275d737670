/*
 * Gathers change-rate precision settings: constructing it lets each instance in
 * UaUtil.AccountOptionInstanceList add entries to it, and Operate just defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    public class ChangeRatePrecisionOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        public ChangeRatePrecisionOperator()
        {
            // AbstractVoucherOperator subclasses add ChangeRate entries for their detail table and
            // precision model here.
            UaUtil.AccountOptionInstanceList.ForEach(i => {
                i.ChangeRatePrecisionOperator(this);
            });
        }
    }
}
