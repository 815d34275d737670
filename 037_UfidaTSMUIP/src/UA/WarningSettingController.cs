/*
 * Serves AJAX calls for warning settings, which are stored as account options. LoadWarningData
 * bundles the warning list, a privilege flag and a stock-age data flag, each filled through
 * callMethod. GetWarningList groups options by name: a bool option "UseX" or "X" pairs with
 * "XDays", "XBound" or "XPercentage", with "XTime" and with "UseXMode". SaveData takes
 * "name:value" strings and updates changed options. It treats the quality-period days and mode as
 * a pair, then clears the cache and logs.
 */
using AjaxPro;
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.WarningSetting.DTO;
using Ufida.T.UIP.Base.ExceptionHandler;
using ExceptionHandlerFactory=Ufida.T.UIP.Base.ExceptionHandler.ExceptionHandlerFactory;
using Ufida.T.ST.Interface;

namespace Ufida.T.SM.UIP.UA
{
    [AjaxNamespace("WarningSettingController")]
    public class WarningSettingController
    {
        /// <summary>
        /// Both services are resolved once for each controller instance, when it is constructed.
        /// </summary>
        IAccountOptionService accountOptionSvc = ServiceFactory.getService<IAccountOptionService>();
        IStockAge stockAgeSvc = ServiceFactory.getService<IStockAge>();

        [AjaxMethod()]
        public Dictionary<string, object> LoadWarningData()
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            callMethod("GetWarningList",ret, () => GetWarningList());
            callMethod("HasPrivilege", ret, () => HasPrivilege());
            callMethod("StockAgeSettingHasData", ret, () => StockAgeSettingHasData());
            return ret;
        }

        private bool HasPrivilege()
        {
            // The privilege code is "SYS0405" with the "Operation" action.
            return Ufida.T.UIP.UAUIPrivilige.UAUIPriviligeControl.HavePrevilige("SYS0405", "Operation");
        }

        private bool StockAgeSettingHasData()
        {
            return stockAgeSvc.StockAgeHasData("1=1");
        }

        public List<WarningSettingDTO> GetWarningList()
        {
            List<WarningSettingDTO> ret = new List<WarningSettingDTO>();
            IList<AccInformationDTO> allList = accountOptionSvc.GetWarningInfoList();
            foreach (AccInformationDTO entity in allList)
            {
                WarningSettingDTO warningEntity = new WarningSettingDTO();
                bool useWarningDays = false;
                string warningName = string.Empty;
                string warningDaysName = string.Empty;
                //获取预警类型名称
                if (entity.Type.Equals("bool", StringComparison.InvariantCultureIgnoreCase)
                    && entity.Name != "UseQualityPeriodWarningMode"
                    && entity.Name != "UseHLStockWarningMode"
                    && entity.Name != "UseStockAgeWarningMode")
                {
                    // The three excluded mode flags are bool options too; they are read below as
                    // WarningMode and not listed as warnings of their own.
                    warningName = entity.Name;
                    if (entity.Name.StartsWith("Use"))
                    {
                        useWarningDays = true;
                    }
                }
                if(!string.IsNullOrEmpty(warningName))
                {
                    warningEntity.WarningName = warningName;
                    // Only the exact string "1" counts as checked here, while the mode below
                    // treats any value other than "0" as on.
                    warningEntity.IsChecked = entity.Value=="1";//一期为"1" 二期为 "True"
                    warningEntity.WaringCaption = entity.Caption;
                    if (useWarningDays)
                    {
                        // For example, "UseQualityPeriodWarning" gives the base
                        // "QualityPeriodWarning", which then finds "QualityPeriodWarningDays" and
                        // "UseQualityPeriodWarningMode".
                        warningDaysName = warningName.Substring("Use".Length);
                    }
                    else
                    {
                        warningDaysName = warningName;
                    }

                    var warningDaysEntity = allList.Where(t => t.Name == warningDaysName + "Days");
                    if (warningDaysEntity.Count() == 0)
                    {
                        // The lookups run in the order Days, Bound, Percentage, and the first
                        // suffix with a match supplies the threshold fields.
                        warningDaysEntity = allList.Where(t => t.Name == warningDaysName + "Bound");
                    }
                    if (warningDaysEntity.Count() == 0)
                    {
                        warningDaysEntity = allList.Where(t => t.Name == warningDaysName + "Percentage");
                    }

                    if (warningDaysEntity.Count()>0)
                    {
                        warningEntity.WarningDaysName = warningDaysEntity.First().Name;
                        warningEntity.WarningDays = warningDaysEntity.First().Value;
                        warningEntity.WarningDaysCaption = warningDaysEntity.First().Caption;
                        warningEntity.WarningDaysDefault = warningDaysEntity.First().Default;

                    }
                    //获取预警时间列
                    var warningTimeEntity = allList.FirstOrDefault(m => m.Name == warningDaysName + "Time");
                    // The time option is looked up with the same base name plus "Time", and its
                    // fields stay unset when it is absent.
                    if (warningTimeEntity != null)
                    {
                        warningEntity.WarningTimeName = warningTimeEntity.Name;
                        warningEntity.WarningTime = warningTimeEntity.Value;
                        warningEntity.WarningTimeCaption = warningTimeEntity.Caption;
                        warningEntity.WarningTimeDefault = warningTimeEntity.Default;
                    }
                    var warningModeEntity = allList.FirstOrDefault(m => m.Name == "Use" + warningDaysName + "Mode");
                    if (warningModeEntity != null)
                    {
                        warningEntity.WarningMode = warningModeEntity.Value != "0";//一期为"1" 二期为 "True"
                    }
                    ret.Add(warningEntity);
                }
            }
            return ret;
        }

        [AjaxMethod()]
        public bool SaveData(List<string> warningList)
        {
            bool ret = true;
            try
            {
                IList<AccInformationDTO> allList = accountOptionSvc.GetWarningInfoList();
                // Pairs parsed ahead of the loop let the quality-period branch read the mode value
                // sent in the same request; malformed entries become ("", "").
                var tupleList = warningList.Select(s =>
                {
                    string[] temp = s.Split(':');
                    if (temp.Length == 2)
                    {
                        return Tuple.Create(temp[0], temp[1]);
                    }
                    return Tuple.Create("", "");
                }).ToList();

                foreach (string warning in warningList)
                {
                    string[] warningArray = warning.Split(':');
                    // Entries that are not exactly "name:value" are skipped, including values that
                    // contain ':'. The mode flag is never saved through this path, only through
                    // the days branch below.
                    if (warningArray.Length == 2 && warningArray[0] != "UseQualityPeriodWarningMode")
                    {
                        AccInformationDTO entity = allList.Where(t => t.Name == warningArray[0]).FirstOrDefault();
                        //值变化，全部更新，不做OldValue的处理
                        //warningArray[1]值  类型string
                        if (entity != null && entity.Value != warningArray[1] && entity.Name.ToUpper() != "QualityPeriodWarningDays".ToUpper())
                        {
                            // The general case writes only when the value changed; a failed update
                            // sets the result to false while the loop goes on.
                            entity.Value = warningArray[1];
                            bool ifSuccess = accountOptionSvc.Update(entity);
                            if(ifSuccess==false)
                            {
                                ret = ifSuccess;
                            }                                
                        }
                        else if (entity != null && entity.Name.ToUpper() == "QualityPeriodWarningDays".ToUpper())
                        {
                            var qualityPeriodWarning = allList.FirstOrDefault(m => m.Name == "UseQualityPeriodWarningMode");
                            Tuple<string, string> temup = tupleList.FirstOrDefault(m => m.Item1 == "UseQualityPeriodWarningMode");
                            // If the requested mode differs from the stored one, the mode is
                            // written first, and the days are written only when that succeeds,
                            // even if their value is unchanged.
                            if (qualityPeriodWarning!=null && temup != null && qualityPeriodWarning.Value != temup.Item2)
                            {
                                qualityPeriodWarning.Value = temup.Item2;
                                bool isSucess = accountOptionSvc.Update(qualityPeriodWarning);
                                if (isSucess == false)
                                {
                                    ret = isSucess;
                                }
                                else
                                {
                                    entity.Value = warningArray[1];
                                    bool ifSuccess = accountOptionSvc.Update(entity);
                                    if (ifSuccess == false)
                                    {
                                        ret = ifSuccess;
                                    }
                                }
                            }
                            else if (qualityPeriodWarning != null && (temup == null || qualityPeriodWarning.Value == temup.Item2)
                                && entity.Value != warningArray[1])
                            {
                                entity.Value = warningArray[1];
                                bool ifSuccess = accountOptionSvc.Update(entity);
                                if (ifSuccess == false)
                                {
                                    ret = ifSuccess;
                                }
                            }
                        }
                    }
                }
                // The cache is cleared and the log written even when an update returned false, but
                // not after an exception.
                accountOptionSvc.ClearAccountInfoCache("");//清除除账户信息外的缓存
                SetLog();
            }
            catch (Exception ex)
            {
                ret = false;
                HandleException(ex);
            }
            return ret;
        }

        private void SetLog()
        {
            var enumService = ServiceFactory.getService<Ufida.T.EAP.Interface.IEnumService>();
            var operationLogService = ServiceFactory.getService<Ufida.T.SM.CommonInterface.IOperationLogService>();
            string operationCaption = enumService.getEnumValue("OperationType", "BusinessFlow").Name;
            // The log entry uses the "BusinessFlow" caption under code SYS0405.
            operationLogService.AddLog(Ufida.T.EAP.CommonDTO.BringType.Bring, "SYS", "SYS0405", operationCaption, Ufida.T.EAP.CommonDTO.Status.Status1, "", "");
        }

        private void HandleException(Exception e)
        {
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this);
        }

        private void callMethod(string name,Dictionary<string, object> dic,Func<object> method)
        {
            try
            {
                // On success the value is stored under the given name; if the delegate throws, the
                // exception object itself is stored instead, so one failure does not stop the
                // other entries.
                var result= method();
                dic.Add(name, result);
            }
            catch (Exception ex)
            {
                dic.Add(name, ex);
            }
        }
    }
}
