/*
 * Enforces validation rules for promotion vouchers. The voucher date must fall in a usable
 * accounting period that starts no earlier than the module's enable period, and source vouchers
 * referenced by detail rows must not be dated after the current voucher. The one-argument
 * CheckVoucherDate reads VoucherDate from the DTO and checks that a period exists, then delegates
 * to the two-argument overload, which asks GetFunctionEnableAcc for the enable-period start. DTO
 * types are looked up by runtime type name in fixed dictionaries, and each holds a single entry,
 * SalesPromotionDTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.PR.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.PR.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 校验帮助公共类
    /// </summary>
    public static class ValidateHelper
    {
        public static void CheckVoucherDate(DTO dto, DateTime bussinessDate)
        {
            UserInfo userInfo = TPContext.Current.User;

            IPeriodService periodService = ServiceFactory.getService<IPeriodService>();

            PeriodDTO periodDTO = new PeriodDTO();
            IList<PeriodDTO> currentPeriodList = new List<PeriodDTO>();

            // The return code of GetPeriodInfo decides the outcome: 1 and -1 each raise their own
            // business error, and any other value passes.
            int period = periodService.GetPeriodInfo(bussinessDate, ref periodDTO);
            // A date before the enable period's begin date is treated like a -1 result. For
            // example, if the enable period starts on the 1st, a voucher dated the day before
            // fails with UA_Common_Biz_Voucher_014.
            if (ValidateHelper.GetFunctionEnableAcc(dto.GetType().Name).EnablePeriod.BeginDate > bussinessDate)
            {
                period = -1;
            }
            if (period == 1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_017");
            }
            if (period == -1)
            {
                throw new BusinessException("UA_Common_Biz_Voucher_014");
            }
        }

        public static bool IsCheckBizTerminalClosing(DTO dto)
        {
            string dtoTypeName = dto.GetType().Name;
            Dictionary<string, bool> terminalMap = new Dictionary<string, bool>
            {
                {"SalesPromotionDTO", true},                              //销售促销单
            };
            // A DTO type other than SalesPromotionDTO is not in the map, so the indexer throws
            // KeyNotFoundException instead of returning false.
            return terminalMap[dtoTypeName];
        }
        /// <summary>
        /// 获取该业务的启用账套
        /// </summary>
        public static AccInformationDTO GetFunctionEnableAcc(string dtoName)
        {
            AccInformationDTO accInformationDtoTemp = null;
            Dictionary<string, string> fuctionNameMap = new Dictionary<string, string>
            {
                {"SalesPromotionDTO", "Promotion"},                              //销售促销单
            };

            // Map values may list several function names separated by colons, and empty pieces are
            // dropped. SalesPromotionDTO maps to the single name Promotion, so there is one lookup
            // in the SM module.
            string[] functionNameArray = fuctionNameMap[dtoName].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            IList<AccInformationDTO> accInfoList = new List<AccInformationDTO>();
            IFunctionEnable service = ServiceFactory.getService<IFunctionEnable>();
            for (int i = 0, len = functionNameArray.Length; i < len; ++i)
            {
                AccInformationDTO accInfo = service.GetAccountInfo("SM", functionNameArray[i]);
                accInfoList.Add(accInfo);
            }

            foreach (AccInformationDTO accInfo in accInfoList)
            {
                // Only functions whose enable-period id renders as non-empty text take part. Among
                // them the earliest EnablePeriod.BeginDate wins. The held entry is replaced only
                // when its date is strictly later, so on equal dates the first entry stays.
                if (accInfo.idEnablePeriod.ToString() != string.Empty || accInfo.idEnablePeriod.ToString().Length > 0)
                {
                    if (accInformationDtoTemp == null)
                    {
                        accInformationDtoTemp = accInfo;
                    }
                    else
                    {
                        DateTime date1 = accInformationDtoTemp.EnablePeriod.BeginDate;
                        DateTime date2 = accInfo.EnablePeriod.BeginDate;
                        accInformationDtoTemp = date1.CompareTo(date2) > 0 ? accInfo : accInformationDtoTemp;
                    }
                }
            }
            // The result is null when no function passes the enable-period check; an unknown
            // dtoName has already thrown KeyNotFoundException at the map lookup.
            return accInformationDtoTemp;
        }

        /// <summary>
        /// 检查会计期间
        /// </summary>
        public static void CheckVoucherDate(DTO dto)
        {
            UserInfo userInfo = BusinessContext.Current.UserInfo;

            IPeriodService periodService = ServiceFactory.getService<IPeriodService>();

            PeriodDTO periodDTO = new PeriodDTO();
            IList<PeriodDTO> currentPeriodList = new List<PeriodDTO>();

            // The cast requires VoucherDate to hold a DateTime; a null or a value of another type
            // throws here.
            DateTime bussinessDate = (DateTime)dto.GetFieldValue("VoucherDate");
            // A null result means no period covers the date. That is reported as PR_UA_00026
            // before the overload applies its return-code checks.
            if (periodService.GetPeriodInfo(bussinessDate) == null)
            {
                throw new BusinessException("PR_UA_00026");
            }

            periodService.GetPeriodInfo(bussinessDate, ref periodDTO);

            CheckVoucherDate(dto, bussinessDate);
        }

        /// <summary>
        /// 检查Detail中的源头单据的日期是否大于当前单据的日期
        /// </summary>
        /// <param name="sourceType">源头单据类型</param>
        /// <param name="currentDTO">单据对象</param>
        /// <param name="detailName">明细集合名</param>
        /// <param name="sourceVoucher">源头单据字段名</param>
        /// <param name="errorCode">错误码</param>
        public static void CheckSourceVoucherDate(DTO sourceType, DTO currentDTO, string detailName, string sourceVoucher, string errorCode)
        {
            object detailData = currentDTO.GetFieldValue(detailName);
            // The detail field must be enumerable; anything else, null included, ends in the
            // generic exception in the else branch.
            if (detailData is System.Collections.IEnumerable)
            {
                List<string> sourceVouchers = new List<string>();
                foreach (DTO dto in detailData as System.Collections.IEnumerable)
                {
                    // Deleted rows are ignored, and each source id is collected once in first-seen
                    // order, so sources A, A, B give the list A, B.
                    if (dto.Status == DTOStatus.Deleted)
                    {
                        continue;
                    }
                    object valObj = dto.GetFieldValue(sourceVoucher);
                    if (valObj != null && !sourceVouchers.Contains(valObj.ToString()))
                    {
                        sourceVouchers.Add(valObj.ToString());
                    }

                }
                if (sourceVouchers.Count == 0)
                {
                    return;
                }

                String condition = " Id in('" + string.Join("','", sourceVouchers.Select(v => v.Replace("'", "''")).ToArray()) + "')";
                // If the number of stored source records differs from the number of distinct ids,
                // the method returns without checking dates. For example, with ids A and B but
                // only A stored, it returns silently.
                if(new NewDTOPersister().GetCount(sourceType, condition) != sourceVouchers.Count)
                {
                    return ;
                }
                DateTime voucherDate = (DateTime)currentDTO.GetFieldValue("VoucherDate");
                // The ids keep their single quotes doubled, and the date literal comes from
                // TPDateTime.ToSQL. Any source dated strictly later than the current voucher
                // raises the error code the caller supplied.
                condition = " Id in('" + string.Join("','", sourceVouchers.Select(v => v.Replace("'", "''")).ToArray()) + "') and voucherDate >" + TPDateTime.ToSQL(voucherDate);

                if (new NewDTOPersister().GetCount(sourceType, condition) > 0)
                {
                    throw new BusinessException(errorCode);
                }
            }
            else
            {
                throw new Exception("The DetailName is not IEnumerable");
            }
        }
        /// <summary>
        /// 检查业务功能是否启用
        /// </summary>
        /// <param name="sysId">模块Id</param>
        /// <param name="name">功能名</param>
        public static bool IsFunctionEnable(string sysId, string name)
        {
            AccInformationDTO accInfo = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo(sysId, name);
            if (accInfo != null)
            {
                // A null account info, or one whose enable-period id renders as empty text, counts
                // as not enabled.
                if (accInfo.idEnablePeriod.ToString() != string.Empty
                        || accInfo.idEnablePeriod.ToString().Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
