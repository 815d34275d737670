/*
 * Acts as a composite operator. It fetches its child operators from UaUtil.SMUtil when it is
 * constructed. On Operate it runs its base logic, then every child with the same arguments, and
 * last clears the privilege cache for the current user's data source.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRPSOperator : AbstractOperator
  {
    /// <summary>
    /// Filled once in the constructor and read on every Operate call.
    /// </summary>
    public IList<object> list;

    public PRPSOperator() : base()
    {
      this.list = UaUtil.SMUtil(this.GetType().FullName, (AbstractOperator) this);
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // Base logic runs before any child operator.
      base.Operate(accountInfoDTO, dataStatus);
      foreach (object child in (IEnumerable<object>) this.list)
        (child as AbstractOperator).Operate(accountInfoDTO, dataStatus);
      IUser user = TPContext.Current.User;
      // Without a current user, the privilege cache is left untouched.
      if (user == null)
        return;
      Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearPrivilegeCache(user.DataSource);
    }
  }
}
