/*
 * Acts as a composite operator. It gets its child operators from UaUtil.SMUtil at construction.
 * Operate runs the base logic, then each child with the same arguments, and finally clears the
 * privilege cache for the current user's data source.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRStdIERPEnableOperator : AbstractOperator
  {
    /// <summary>
    /// Assigned once in the constructor and walked by every Operate call.
    /// </summary>
    public IList<object> list;

    public PRStdIERPEnableOperator() : base()
    {
      this.list = UaUtil.SMUtil(this.GetType().FullName, (AbstractOperator) this);
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // Base logic runs first, before any child operator.
      base.Operate(accountInfoDTO, dataStatus);
      foreach (object child in (IEnumerable<object>) this.list)
        (child as AbstractOperator).Operate(accountInfoDTO, dataStatus);
      Ufida.T.EAP.DataStruct.Context.IUser user = TPContext.Current.User;
      // If no user is in context, the cache is not cleared.
      if (user == null)
        return;
      Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearPrivilegeCache(user.DataSource);
    }
  }
}
