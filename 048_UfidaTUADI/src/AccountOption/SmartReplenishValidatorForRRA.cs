/*
 * When dataStatus is Close, checks the tables mapped from three DTOs and throws BusinessException
 * DI00012 if any of them holds a row; otherwise returns true.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.DataSourceService;
using Ufida.T.EAP.Dom;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dto;
using Ufida.T.EAP.Dto.Config;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Trans;
using Ufida.T.EAP.VouEngine;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.DAC.SM.Dto;

namespace Ufida.T.UA.DI.AccountOption
{
    public class SmartReplenishValidatorForRRA : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Close)
            {
                // Checks run in this order and stop at the first non-empty table, because the
                // exception leaves Validate; all three share one error code, so the code does not
                // tell which table blocked it.
                VaildateVoucher("RRARuleSet_StoreDTO", "DI00012");
                VaildateVoucher("RRARuleSet_CustomerDTO", "DI00012");
                VaildateVoucher("ReplenishmentPriorityLevelDTO", "DI00012");
            }
            return true;
        }

        public bool VaildateVoucher(string dtoName, string errorcode)
        {
            string tablename = Ufida.T.EAP.Domains.ORM.getTableName(dtoName);
            // The "1=1" filter counts every row in the table.
            int count = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount(tablename, "1=1");
            if (count > 0)
            {
                throw new BusinessException(errorcode);
            }
            return true;
        }
    }
}
