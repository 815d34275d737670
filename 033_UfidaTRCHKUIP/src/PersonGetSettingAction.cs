/*
 * Returns the warning and initial-data settings a client asks for in the person analysis report,
 * along with a map of which report models are shown. The caller must hold the operation right
 * checked at the start. Without it the method throws, and Excute reports the throw as a runtime
 * error with that text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.Interface;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Base;

namespace Ufida.T.RCHK.UIP
{
    public class PersonGetSettingAction:AbsAction<YlfxRequestContext,YlfxLoadInfo>
    {
        private IRCHKReportService reportService = ServiceFactory.getService<IRCHKReportService>();
        private ISettingOperation settingService = ServiceFactory.getService<ISettingOperation>();

        public const string PersonAnalysisCode = "PersonAnalysis";

        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            var authService = ServiceFactory.getService<EAP.Privilege.Interface.IHoldFunctionAuthService>();
            bool right = authService.IsHasAuth(BAP.Base.Util.LoginInfoHelper.GetUserID(), "RCHK1003", "Operation");
            if (!right)
            {
                throw new Exception("没有业务员六度模型操作权限！");
            }
            YlfxLoadInfo loadInfo = new YlfxLoadInfo();
            loadInfo.settings = new Dictionary<string, DTO.RequestDto.Set>();
            //判读是否有预警设置
            if (paras.querySettingsKeys != null)
            {
                ServiceFactory.getService();
                foreach (string key in paras.querySettingsKeys)
                {
                    // Keys containing "Setting" lose their last seven characters, the length of
                    // "Setting", to form the report code; "FundSetting", for example, becomes
                    // "Fund".
                    if (key.Contains("Setting"))
                    {
                        string reportCode = key.Substring(0, key.Length - 7);
                        Set SettingDTO = reportService.GetWarnings(reportCode);

                        // Dictionary.Add throws on a repeated key, so a duplicate in
                        // querySettingsKeys fails the whole call through Excute's error handling.
                        loadInfo.settings.Add(key, SettingDTO);
                    }
                    // The init key is matched case-insensitively, and it also sets the filter end
                    // date from the user's login date.
                    if (key.Equals("initdataYwyfx", StringComparison.OrdinalIgnoreCase))
                    {
                        Set SetInitData = settingService.GetInitData(key);
                        loadInfo.settings.Add(key, SetInitData);
                        loadInfo.filterEndDate = TPDateTime.ToString(BusinessContext.Current.UserInfo.LoginDate, default(TPDateTime.ToStringStyle));
                    }
                }
            }
            //平台要求必须得有settings
            loadInfo.reportInfo = GetPersonAnalysisReportInfo();
            NeedSerializerReturnData = true;
            ReturnData = loadInfo;
        }

        /// <summary>
        /// Builds key-to-visible flags from the models of the report found by PersonAnalysisCode; a
        /// repeated model key makes Add throw.
        /// </summary>
        private Dictionary<string, bool> GetPersonAnalysisReportInfo()
        {
            Dictionary<string, bool> pairs = new Dictionary<string, bool>();
            RCHKReportDTO person = reportService.GetReportByCode(PersonAnalysisCode);
            var dtos = reportService.GetReportModelInfo(person.ID, "PC", 1, int.MaxValue);
            foreach (var dto in dtos)
            {
                pairs.Add(dto.key, dto.show);
            }
            return pairs;
        }
    }
}
