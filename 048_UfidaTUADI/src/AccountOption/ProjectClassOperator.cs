/*
 * Gathers project class settings: each instance in UaUtil.AccountOptionInstanceList adds its
 * entries when constructed, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 项目类控制参数
    /// </summary>
    public class ProjectClassOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }

        public ProjectClassOperator()
        {
            // AbstractVoucherOperator and RunShopOperator both leave this hook empty.
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.ProjectClassOperator(this);
            });
        }
    }
}
