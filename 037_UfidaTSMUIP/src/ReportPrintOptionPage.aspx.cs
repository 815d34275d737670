/*
 * Stores a report's print settings in the session under a key made from the current user's ID, the
 * text "PrintBusttingpara_" and the report name, so each user keeps separate settings for each
 * report.
 */
using Ufida.T.EAP.Data.Common;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.UIP.Common;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.SM.UIP.Print;
using Ufida.T.Tool.InjectAttribute;

namespace Ufida.T.SM.UIP
{
    class ReportPrintOptionPage
    {
        /// <summary>
        /// 保存打印参数
        /// </summary>
        /// <param name="printbus"></param>
        /// <param name="reportName"></param>
        public virtual void SavePrintOptionToSession(PrintBusSettingDTO printbus,string reportName)
        {
            // The current user must be a UserInfo; for any other type the `as` cast yields null
            // and reading UserID throws.
            string userid = (TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo).UserID;
            
            TPContext.Current.Session[userid + "PrintBusttingpara_" + reportName] = printbus;
        }

    }
}
