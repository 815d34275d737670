/*
 * Runs the retail base setup and the inherited operation, then each child from the inherited list,
 * after copying its re-enable flags to that child. When a user is in context, it then clears the
 * privilege cache and resets the operation cache.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRREOperator : PRREBaseOperator
  {
    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // Called before both base.Operate and the children.
      base.SetVisibleListForRetailBase();
      base.Operate(accountInfoDTO, dataStatus);
      foreach (object child in (IEnumerable<object>) this.list)
      {
        PRREBaseOperator prreBaseOperator = child as PRREBaseOperator;
        // Each child gets both re-enable flags from this operator before it runs.
        prreBaseOperator.isNewReEnable = this.isNewReEnable;
        prreBaseOperator.isReEnable = this.isReEnable;
        prreBaseOperator.Operate(accountInfoDTO, dataStatus);
      }
      IUser user = TPContext.Current.User;
      if (user == null)
        return;
      // The privilege cache is cleared with no data-source argument, and then the operation cache
      // is reset.
      Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearPrivilegeCache();
      Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IFunctionAuthService>().ResetOperationCache();
    }
  }
}
