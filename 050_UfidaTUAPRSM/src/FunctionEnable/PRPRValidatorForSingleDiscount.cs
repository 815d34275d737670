/*
 * Refuses deletion of the option while any sales promotion still has the DR_PromotionType item
 * with code "00".
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.PR.DTO;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRPRValidatorForSingleDiscount : IOptionValidator, IValidator
  {
    public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
    {
      // Any status other than Del returns true without touching the database.
      if (dataStatus == DataStatus.Del)
      {
        DBSession dbSession = DBSessionFactory.getDBSession();
        string tableName = ORM.getTableName((DTO) new SalesPromotionDTO());
        EnumItem enumValue = ServiceFactory.getService<IEnumService>().getEnumValue("DR_PromotionType", "00");
        // The enum item's Id is matched against promotiontype; when the parsed count is above
        // zero, the error is raised with the item's Name as an argument.
        if (int.Parse(dbSession.findValue(" Select count(*) from " + tableName + (" WHERE promotiontype = '" + enumValue.Id + "'")).ToString()) > 0)
          throw new BusinessException("PR_SalesPromotion_00020", enumValue.Name);
      }
      return true;
    }
  }
}
