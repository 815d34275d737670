/*
 * Answers a request for settings. It checks the user's permission, then builds a dictionary of
 * setting sets, one per requested key it recognizes, fetched from the setting service or the
 * report service. It returns that dictionary as serialized data. Unrecognized keys are skipped,
 * and a null key list yields an empty dictionary. Both service fields are set by their
 * initializers when the action is constructed, before ExternalExcute runs.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;
using RequestDto = Ufida.T.RCHK.DTO.RequestDto;

namespace Ufida.T.RCHK.UIP {
    public class GetSettingAction: AbsAction<YlfxRequestContext, YlfxLoadInfo>{

        /// <summary>
        /// Throws before any setting is read when the current user lacks the "Operation" right on
        /// function "RCHK1001".
        /// </summary>
        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            // 权限检查
            if(!ServiceFactory.getService<IHoldFunctionAuthService>().IsHasAuth(LoginInfoHelper.GetUserID(), "RCHK1001", "Operation") ){
                throw new Exception("没有盈利分析操作权限！");
            }
            // ---报警线数据处理---
            var keyList = new List<string>()
            {
                "sbfysrbSetting",
                "bmgxphSetting",
                "bdfyydfxSetting",
                "cbfxCbzlSetting",
            };
            YlfxLoadInfo info = new YlfxLoadInfo();
            info.settings = new Dictionary<string, RequestDto.Set>();
            // A null key list leaves settings empty rather than failing.
            if(paras.querySettingsKeys!=null)
            {
                var _settingService = ServiceFactory.getService<ISettingOperation>();
                // Each key is tested against every branch in turn. A key repeated in the list
                // makes Dictionary.Add throw on its second occurrence.
                foreach (var key in paras.querySettingsKeys)
                {
                    if(key == "fytjfw")
                    {
                        info.settings.Add("fytjfw", _settingService.getSettingList("EXPENSE"));
                    }
                    if (key == "srtjfw")
                    {
                        info.settings.Add("srtjfw", _settingService.getSettingList("INCOME"));
                    }
                    if (key == "bmtjfw")
                    {
                        info.settings.Add("bmtjfw", _settingService.getSettingList("DEPARTMENT"));
                    }
                    if (key == "zjzyll")
                    {
                        info.settings.Add("zjzyll", _settingService.getSettingList("ZJZYLL"));
                    }
                    if (key == "mbgl")
                    {
                        info.settings.Add("mbgl", _settingService.getTargetManagementList());
                    }
                    if (key == "initdata")
                    {
                        RequestDto.Set set = _settingService.GetInitData(key, "DEPARTMENT", string.Empty);
                        info.settings.Add(key, set);
                    }
                    if (key == "initdataFyfx")
                    {
                        RequestDto.Set set = GetRealInitdataFyfx();
                        info.settings.Add(key, set);
                    }
                    if (key == "jedwawyxs")
                    {
                        info.settings.Add("jedwawyxs", _settingService.getSettingList("AmountUnit"));
                    }
                    // These warning-line keys go to the report service instead of the setting
                    // service.
                    if (keyList.Contains(key))//如果是arms
                    {
                        // Drops the last seven characters, the length of "Setting". For example,
                        // "sbfysrbSetting" (14 characters) becomes the plan number "sbfysrb".
                        var planNo = key.Substring(0, key.Length-7); //sbfysrbSetting去掉后缀SETTING
                        RequestDto.Set set = reportService.GetWarnings(planNo);
                        info.settings.Add(key, set);
                    }
                }
            }
            this.NeedSerializerReturnData = true;
            base.ReturnData = info;
        }

        private IRCHKReportService reportService = ServiceFactory.getService<IRCHKReportService>();

        private RequestDto.Set GetRealInitdataFyfx()
        {
            // Starts from the department init data. If the expense init data, filtered to
            // 'ChangeExpense' items, has a "refDepartment" entry, that entry is copied into the
            // result under "refBdfy".
            RequestDto.Set set = settingService.GetInitData("initdata", "DEPARTMENT", string.Empty);
            RequestDto.Set expenseSet = settingService.GetInitData("initdata", "Expense", " AND settingItemClassCode = 'ChangeExpense'");
            if (expenseSet.settingObjects.ContainsKey("refDepartment"))
            {
                set.settingObjects.Add("refBdfy", expenseSet.settingObjects["refDepartment"]);
            }
            return set;
        }

        private ISettingOperation settingService = ServiceFactory.getService<ISettingOperation>();
    }
}
