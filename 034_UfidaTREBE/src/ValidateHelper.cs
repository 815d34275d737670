/*
 * Validates a retail voucher's business date against accounting periods, function enable dates and
 * business-day closing. The one-argument CheckVoucherDate reads VoucherDate and requires a period
 * for it. It then calls the two-argument form, which turns the period lookup result and the
 * earliest enable date into BusinessException codes. GetFunctionEnableAcc picks the SM account
 * entry with the earliest enable period. IsCheckBizTerminalClosing limits the closing check to
 * RetailSettleDTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.RE.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售的验证助手
    /// </summary>
    public static class ValidateHelper
    {
        /// <summary>
        /// 验证单据日期是否合理
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="bussinessDate"></param>
        public static void CheckVoucherDate(EAP.Domains.DTO dto, DateTime bussinessDate)
        {
            #region 验证营业终结
            //调用期间的接口
            var periodSer = ServiceFactory.getService<IPeriodService>();

            var periodInfo = new PeriodDTO();
            var accService = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO accInfo = accService.GetAccountInfo("RE", "NotCheckFranchiseRetailOrder");
            // The result code drives the checks below: 0 goes on to the closing check, while 1 and
            // -1 throw.
            int booleanbe = periodSer.GetPeriodInfo(bussinessDate, ref periodInfo);

            // A date before the earliest enable date is handled as outside the enabled periods;
            // type names other than RetailSettleDTO and RetailDTO throw KeyNotFoundException
            // inside GetFunctionEnableAcc.
            if (GetFunctionEnableAcc(dto.GetType().Name).EnablePeriod.BeginDate > bussinessDate)//如果业务日期小于所有功能启用日期，修改为不存在
                booleanbe = -1;
            if (booleanbe == 0 && periodInfo.IsBizTerminalClosing && IsCheckBizTerminalClosing(dto))
            {
                // A retail settlement whose IdmarketingOrgan is 1 always fails on a closed
                // business day.
                if (dto.AliName.ToLower() == "retailsettledto" && dto.GetFieldValue("IdmarketingOrgan") != null && dto.GetFieldValue("IdmarketingOrgan").ToString() == "1")
                    throw new BusinessException("UA_Common_Biz_Voucher_012");
                else
                {
                    // && binds tighter than ||, so any other alias fails, while a retail
                    // settlement of another organ fails only when the NotCheckFranchiseRetailOrder
                    // option exists with value "0".
                    if (accInfo != null && accInfo.Value == "0" || dto.AliName.ToLower() != "retailsettledto")
                        throw new BusinessException("UA_Common_Biz_Voucher_012");
                }
            }

            //验证业务日期不能>=系统日期
            if (booleanbe == 1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_017");
            }

            //验证是否在启用期间外
            if (booleanbe == -1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_014");
            }
            #endregion
        }

        /// <summary>
        /// 判断是否要验证营业终结
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static bool IsCheckBizTerminalClosing(EAP.Domains.DTO dto)
        {
            string dtoName = dto.GetType().Name;
            bool bl = false;
            // Only RetailSettleDTO is listed, so every other type skips the closing check.
            var dic = new Dictionary<string, bool>() {{"RetailSettleDTO", true}};
            if (dic.ContainsKey(dtoName))
            {
                bl = dic[dtoName];
            }
            return bl;
        }

        /// <summary>
        /// 获取功能启用设置
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        public static AccInformationDTO GetFunctionEnableAcc(string dtoName)
        {
            AccInformationDTO resultAcc = null;
            Dictionary<string, string> dictModuleAccount = new Dictionary<string, string>() 
                                                                { 
                                                                    { "RetailSettleDTO", "Retail:NewRetail:OpenBCRetailStatus" }, 
                                                                    { "RetailDTO", "Retail:NewRetail:OpenBCRetailStatus" }
                                                                };
            // Splits into three keys, Retail, NewRetail and OpenBCRetailStatus; with NetShop added
            // below, four entries are compared.
            string[] strModuleAcc = dictModuleAccount[dtoName].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            IList<AccInformationDTO> accInformationList = new List<AccInformationDTO>();
            var funcEnbaleService = ServiceFactory.getService<IFunctionEnable>();
            for (int i = 0, ct = strModuleAcc.Length; i < ct; i++)
            {
                AccInformationDTO accInformation = funcEnbaleService.GetAccountInfo("SM", strModuleAcc[i]);
                accInformationList.Add(accInformation);
            }
            accInformationList.Add(funcEnbaleService.GetAccountInfo("SM", "NetShop"));
            foreach (var accInformation in accInformationList)
            {
                // Entries whose idEnablePeriod text is empty are skipped.
                if (accInformation.idEnablePeriod.ToString() != string.Empty || accInformation.idEnablePeriod.ToString().Length > 0)
                {
                    if (resultAcc == null)
                    {
                        resultAcc = accInformation;
                        continue;
                    }
                    DateTime minAccDate = resultAcc.EnablePeriod.BeginDate;
                    DateTime currentAccDate = accInformation.EnablePeriod.BeginDate;
                    // Keeps the earliest BeginDate; on equal dates the earlier entry stays, since
                    // the result is replaced only when it begins strictly later.
                    resultAcc = minAccDate.CompareTo(currentAccDate) > 0 ? accInformation : resultAcc;
                }
            }
            // Null when no entry has an enable period.
            return resultAcc;
        }

        /// <summary>
        /// 检查单据日期是否符合启用期间日期
        /// </summary>
        /// <param name="dto"></param>
        public static void CheckVoucherDate(EAP.Domains.DTO dto)
        {
            //调用期间的接口
            var periodSer = ServiceFactory.getService<IPeriodService>();

            var periodInfo = new PeriodDTO();
            // VoucherDate must hold a DateTime, or the unboxing cast throws.
            var bussinessDate = (DateTime)dto.GetFieldValue("VoucherDate");
            var tPeriod = periodSer.GetPeriodInfo(bussinessDate);
            // A date with no period fails with DR_UA_00026 before the finer checks run.
            if (tPeriod == null)
            {
                throw new BusinessException("DR_UA_00026");
            }
            //赋值系统月份
            periodSer.GetPeriodInfo(bussinessDate, ref periodInfo);
            //验证单据日期是否合理
            CheckVoucherDate(dto, bussinessDate);
        }
    }
}
