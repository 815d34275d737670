/*
 * Gathers partner type settings: each instance in UaUtil.AccountOptionInstanceList adds its
 * entries when constructed, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    ///原始参数“开启新功能参数 伙伴主体类型”。
    ///开启时表示伙伴主体使用新多类型的模式。
    ///关闭时表示伙伴主体使用传统的主体类型模式。 
    /// </summary>
    public class PartnerClassOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }

        public PartnerClassOperator()
        {
            // AbstractVoucherOperator and RunShopOperator both leave this hook empty.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.PartnerClassOperator(this);
            });
        }
    }
}
