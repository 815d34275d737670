/*
 * Runs every child validator that UaUtil.SMUtil returns for this class's full name, passing each
 * the same account information and status.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  internal class PRMEValidator : IOptionValidator, IValidator
  {
    public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
    {
      foreach (object child in (IEnumerable<object>) UaUtil.SMUtil(this.GetType().FullName, null))
        (child as IOptionValidator).Validate(accInformationDto, dataStatus);
      // Returns true once all children have run; a child can stop the change only by throwing.
      return true;
    }
  }
}
