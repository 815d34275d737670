/*
 * Rejects the option change while any sales promotion record exists. Otherwise it runs the child
 * validators that UaUtil.SMUtil returns for this class's full name.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  internal class PRPRValidator : IOptionValidator, IValidator
  {
    public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
    {
      // A false result here returns before any child validator runs.
      if (!this.VaildateVoucher("SalesPromotionDTO"))
        return false;
      foreach (object child in (IEnumerable<object>) UaUtil.SMUtil(this.GetType().FullName, null))
        (child as IOptionValidator).Validate(accInformationDto, dataStatus);
      return true;
    }

    public bool VaildateVoucher(string dtoName)
    {
      // The condition "1=1" matches every row, so this counts the whole table mapped from the DTO
      // name; a single row is enough to return false.
      if (DBSessionFactory.getDBSession().getCount(ORM.getTableName(dtoName), "1=1") > 0)
        return false;
      return true;
    }
  }
}
