/*
 * Gathers multi-business-unit settings: each instance in UaUtil.AccountOptionInstanceList adds
 * entries at construction, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 多业务单元控制参数
    /// </summary>
    public class MultiUnitOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }

        public MultiUnitOperator()
        {
            // AbstractVoucherOperator and RunShopOperator both leave this hook empty.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.MultiUnitOperator(this);
            });
        }
    }
}
