/*
 * Validates a voucher's business date and throws a coded BusinessException on failure. The
 * one-argument CheckVoucherDate reads VoucherDate and rejects a date with no period (DR_UA_00026),
 * then calls the two-argument overload. That overload takes the period lookup result and forces -1
 * when the date is before the earliest enable date found by GetFunctionEnableAcc. It then maps a
 * closed terminal period to _012, 1 to _017 and -1 to _014. Both lookup tables are keyed by the
 * same four DTO type names.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using System.Data;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class ValidateHelper
    {

        /// <summary>
        /// 检查单据日期合法性
        /// </summary>
        /// <param name="dto">单据DTO</param>
        /// <param name="bussinessDate">单据日期</param>
        public static void CheckVoucherDate(DTO dto, DateTime bussinessDate)
        {
            PeriodDTO periodDTO = new PeriodDTO();
            // Only results 0, 1 and -1 are acted on below; any other value passes without an
            // error.
            int result = ServiceFactory.getService<IPeriodService>().GetPeriodInfo(bussinessDate, ref periodDTO);
            // This check overrides the period result, so a date before the enable date always ends
            // in _014, even when the period lookup returned 0 or 1.
            if (GetFunctionEnableAcc(dto.GetType().Name).EnablePeriod.BeginDate > bussinessDate)
            {
                result = -1;
            }

            // A result of 0 fails only when the period is closed at the business terminal and the
            // DTO type requires that check.
            if (result == 0 && periodDTO.IsBizTerminalClosing && IsCheckBizTerminalClosing(dto))
            {
                throw new BusinessException("UA_Common_Biz_Voucher_012");

            }
            else if (result == 1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_017");

            }
            else if (result == -1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_014");
            }
        }
        /// <summary>
        /// 是否检查业务终端结账
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static bool IsCheckBizTerminalClosing(DTO dto)
        {
            string dtoName = dto.GetType().Name;
            Dictionary<string, bool> _MEDict = new Dictionary<string, bool>()
            {
                {"IntegralForGiftDTO", true},//积分礼品
                {"IntegralForStorageDTO", true},//会员积分兑换礼品
                {"MemberStorageDTO", true},//储值充值卡销售
                {"ProjectStorageVoucherDTO", true},
            };
            // The dictionary indexer throws KeyNotFoundException for any type name outside the
            // four listed, all of which map to true.
            return _MEDict[dtoName];
        }

        /// <summary>
        /// 获取单据对应功能的启用信息
        /// </summary>
        /// <returns></returns>
        public static AccInformationDTO GetFunctionEnableAcc(string dtoName)
        {
            AccInformationDTO result = null;
            Dictionary<string, string> _BmDict = new Dictionary<string, string>()
            {
               {"IntegralForGiftDTO", "Member"},//积分礼品
               {"IntegralForStorageDTO", "Member:Member"},//会员积分兑换礼品
               {"MemberStorageDTO", "Member:Member"},//储值充值卡销售
               {"ProjectStorageVoucherDTO", "Member:Member"}
            };
            // "Member" yields one item, while "Member:Member" yields two identical items, each
            // queried separately; RemoveEmptyEntries drops empty segments.
            string[] items = _BmDict[dtoName].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            IList<AccInformationDTO> accList = new List<AccInformationDTO>();
            IFunctionEnable accInfoService = ServiceFactory.getService<IFunctionEnable>();
            for (int i = 0, size = items.Length; i < size; i++)
            {
                AccInformationDTO accInfoDTO = accInfoService.GetAccountInfo("SM", items[i]) as AccInformationDTO;
                accList.Add(accInfoDTO);
            }
            foreach (AccInformationDTO accinfo in accList)
            {
                // Only entries whose idEnablePeriod renders as non-empty text are candidates.
                if (accinfo.idEnablePeriod.ToString() != string.Empty || accinfo.idEnablePeriod.ToString().Length > 0)
                {
                    if (result == null)
                    {
                        result = accinfo;
                    }
                    else
                    {
                        // Keeps the earliest BeginDate: CompareTo above 0 means the current pick
                        // is later, so the new entry replaces it. On a tie, the earlier entry
                        // stays.
                        result = result.EnablePeriod.BeginDate.CompareTo(accinfo.EnablePeriod.BeginDate) > 0 ? accinfo : result;
                    }
                }
            }
            // Null when no entry has an enable period.
            return result;
        }
        #region 同步从服务器

        /// <summary>
        /// 检查单据日期合法性
        /// </summary>
        /// <param name="dto">单据DTO</param>  
        public static void CheckVoucherDate(DTO dto)
        {
            IPeriodService periodService = ServiceFactory.getService<IPeriodService>();
            PeriodDTO periodDTO = new PeriodDTO();
            // The unboxing cast requires VoucherDate to hold a non-null DateTime.
            DateTime bussinessDate = (DateTime)dto.GetFieldValue("VoucherDate");
            if (periodService.GetPeriodInfo(bussinessDate) == null)
            {
                // DR_UA_00026 is raised before any enable-date or closing check.
                throw new BusinessException("DR_UA_00026");
            }
            periodService.GetPeriodInfo(bussinessDate, ref periodDTO);
            CheckVoucherDate(dto, bussinessDate);
        }
        #endregion
    }
}
