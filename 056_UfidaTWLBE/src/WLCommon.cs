/*
 * Static lookups for the logistics module: the WarehousingLogisticsWage enable date and period
 * from the SM account info, and voucher types by ID or by code.
 */
using System;
using Ufida.T.EAP.Data;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.WL.BE
{
    public class WLCommon
    {
       
        //查询物流功能初始化日期年月
        public static DateTime GetWLStartDate()
        {
            IFunctionEnable iService = ServiceFactory.getService<IFunctionEnable>();
            AccInformationDTO accInformation = iService.GetAccountInfo("SM", "WarehousingLogisticsWage");
            // Falls back to DateTime.MinValue when the account info or its period is absent.
            if (accInformation != null && accInformation.EnablePeriod != null)
            {
                return accInformation.EnablePeriod.BeginDate;
            }
            return DateTime.MinValue;
        }

        public static PeriodDTO GetWLSysStartPeriod()
        {
            //根据功能启用日期去检查
            IFunctionEnable iService = ServiceFactory.getService<IFunctionEnable>();
            AccInformationDTO accInformation = iService.GetAccountInfo("SM", "WarehousingLogisticsWage");
            // Returns null when no enable period is set, and the vouchers' ThisSysInfoStartPeriod
            // passes that null on.
            if (accInformation.EnablePeriod != null)
            {
                return accInformation.EnablePeriod;
            }
            return null;

        }

        public static VoucherTypeDTO GetVoucherType(object idvoucherType)
        {
            IVoucherTypeService voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();
            return voucherTypeSrv.FindById(idvoucherType);
        }

        public static VoucherTypeDTO GetVoucherTypeExt(string code)
        {
            IVoucherTypeService voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();

            // Quotes in the code are doubled before it is embedded in the OQL filter string.
            code = code.Replace("'", "''");
            System.Collections.IList typeList = voucherTypeSrv.FindList("[VoucherTypeDTO].Code='" + code + "'");
            // Exactly one match is required; zero or several matches both throw.
            if (typeList.Count != 1)
            {
                throw new Exception("单据类型预置数据错误!");
            }
            return (VoucherTypeDTO)(typeList[0]);
        }


    }
}
