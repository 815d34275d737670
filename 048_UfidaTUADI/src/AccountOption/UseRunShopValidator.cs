/*
 * When dataStatus is Close, throws BusinessException DI0001065 if any DI_RunShopLine row has
 * isCurrent = 1 or DI_RunShopRecord has any row at all; every other case returns true.
 */
using System;
using System.Linq;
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
    public class UseRunShopValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Close)
            {
                int lineUseCount = 0;
                int runshopRecordCount = 0;
                // Both counts are queried before the check, and Convert.ToInt32 turns the scalar
                // returned by findValue into an int.
                lineUseCount = Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(1) from DI_RunShopLine where isCurrent =1"));
                runshopRecordCount = Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select COUNT(1) from DI_RunShopRecord "));
                if (lineUseCount > 0 || runshopRecordCount > 0)
                {
                    throw new BusinessException("DI0001065");
                }
            }
            return true;
        }
    }
}
