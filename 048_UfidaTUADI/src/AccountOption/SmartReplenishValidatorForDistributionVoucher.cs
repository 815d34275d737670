/*
 * When dataStatus is Close, throws BusinessException with code DI20 if the table mapped from
 * DistributionDTO holds any row; otherwise, and for every other status, returns true.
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
    public class SmartReplenishValidatorForDistributionVoucher : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Close)
            {
                VaildateVoucher("DistributionDTO", "DI20");
            }
            return true;
        }

        public bool VaildateVoucher(string dtoName, string errorcode)
        {
            string tablename=Ufida.T.EAP.Domains.ORM.getTableName(dtoName);
            // The filter "1=1" matches every row, so count is the table's full row count, and a
            // single row is enough to throw.
            int count = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount(tablename, "1=1");
            if (count > 0)
            {
                throw new BusinessException(errorcode);
            }            
            return true;
        }
    }
}
