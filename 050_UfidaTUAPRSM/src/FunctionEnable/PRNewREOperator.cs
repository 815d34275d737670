/*
 * When this option changes, it first recomputes promotion voucher, menu, privilege and button
 * visibility from the retail flags. It then runs the base operation and runs every operator in the
 * inherited list after handing each one the same retail flags. Last, if a user is in context, it
 * clears the privilege and operation caches.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Privilege.DTO;


namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    public class PRNewREOperator : PRREBaseOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
        {
            this.SetVisibleListForRetailBase();

            base.Operate(accountInfoDTO, dataStatus);

            foreach (object op in list)
            {
                PRREBaseOperator operater = op as PRREBaseOperator;
                // Child operators get this instance's flags so they all act on one retail state.
                operater.isNewReEnable = this.isNewReEnable;
                operater.isReEnable = this.isReEnable;
                operater.Operate(accountInfoDTO, dataStatus);
            }

            IUser user = TPContext.Current.User;
            if (user == null)
                return;
            ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache();
            ServiceFactory.getService<IFunctionAuthService>().ResetOperationCache(); 
        }
    }
}
