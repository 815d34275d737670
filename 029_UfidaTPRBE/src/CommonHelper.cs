/*
 * Provides two shared utilities: one wraps text in single quotes for SQL, and the other writes
 * warnings to a logger named after the current user.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Logging;

namespace Ufida.T.PR.BE
{
	public class CommonHelper
	{
		public static string QuotedStr(string str)
		{
			// The text is inserted unchanged, so abc becomes 'abc'.
			return "'" + str + "'";
        }

        public static void Log(string message)
        {
            UserInfo userInfo = BusinessContext.Current.UserInfo;
            string loginName = userInfo.UserName;
            // When the user name is empty but a DuduPhone value exists, that value names the
            // logger instead, giving PR_ followed by the phone value.
            if (string.IsNullOrEmpty(loginName) && !string.IsNullOrEmpty(userInfo.DuduPhone))
            {
                loginName = userInfo.DuduPhone;
            }
            var logger = LogManager.GetLogger("PR_" + loginName);
            logger.Warn(message);
        }
	}
}
