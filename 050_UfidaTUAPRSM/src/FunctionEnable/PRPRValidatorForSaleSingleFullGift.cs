/*
 * Refuses an EnableFunction request while any sales promotion of type code 11 exists. It counts
 * the matching rows in the sales promotion table and, if the count is above zero, throws a
 * BusinessException carrying the type's name. Any other status, or a count of zero, returns true.
 */
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.PR.DTO;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    public class PRPRValidatorForSaleSingleFullGift : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.EnableFunction)
            {
                IDBSession dbSession = DBSessionFactory.getDBSession();
                string tableName = ORM.getTableName(new SalesPromotionDTO());
                IEnumService es = ServiceFactory.getService<IEnumService>();
                EnumItem saleSingleFullGift = es.getEnumValue("DR_PromotionType", "11");
                // The enum item's Id, not the code 11, is compared against promotiontype.
                string condition = " WHERE promotiontype = '" + saleSingleFullGift.Id + "'";
                string sql = " Select count(*) from " + tableName + condition;
                if (int.Parse(dbSession.findValue(sql).ToString()) > 0)
                {
                    throw new BusinessException("PR_SalesPromotion_00020", saleSingleFullGift.Name);
                }
            }
            return true;
        }
    }
}
