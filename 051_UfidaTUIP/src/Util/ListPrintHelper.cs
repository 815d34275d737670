/*
 * Exposes Ajax-callable methods that let a list page load and save each user's print style and
 * build a print footer line. Print styles are read and written through IListPrintService, keyed by
 * the current user's ID and the list name, so a string saved for one list comes back on the next
 * load of that list. The footer joins localized labels with the login date, person name, unit name
 * and optional extra text.
 */
using System;
using System.Web;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.UA.ListPrint.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.BAP.SM;
using System.Web.UI.WebControls;
namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 列表打印帮助类
    /// </summary>
    [AjaxNamespace("ListPrintHelper")]
    public class ListPrintHelper
    {
        /// <summary>
        /// Both style methods key on this ID, so styles are kept per user as well as per list.
        /// </summary>
        private string GetUserID()
        {
            return TPContext.Current.User.UserID;
        }

        /// <summary>
        /// 启动时的向后台获取打印设置
        /// </summary>
        /// <param name="listName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetPrintSettings(string listName)
        {
            IListPrintService service = ServiceFactory.getService<IListPrintService>();
            string userID = GetUserID();
            return service.GetPrintStyle(userID, listName);
        }
        /// <summary>
        /// 打印设置时保存到后台
        /// </summary>
        /// <param name="listName"></param>
        /// <param name="printSettings"></param>
        [AjaxMethod]
        public void SetPrintSettings(string listName, string printSettings)
        {
            IListPrintService service = ServiceFactory.getService<IListPrintService>();
            string userID = GetUserID();
            // Stores the settings string under the same user and list key that GetPrintSettings
            // reads.
            service.SaveStyle(userID, listName, printSettings);
        }

        /// <summary>
        /// 根据打印后台设置返回头尾
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public string GetPageEnderInfo()
        {
            // The `as` cast yields null if the request user is not a UserInfo, and user is then
            // dereferenced below.
            UserInfo user = HttpContext.Current.User as UserInfo;
            String footer = String.Empty;
            string PrintDate = GetGlobalResourceObject("UA", "UAListPrintPrintDate");
             
                // The date shown is the user's login date, not the moment of printing.
                footer += PrintDate + ":" + TPDateTime.ToString(user.LoginDate, TPDateTime.ToStringStyle.DateFormat);
              
  
           
            // Fixed runs of spaces are the only separators between footer fields.
            footer += "                         ";
            string PrintPerson = GetGlobalResourceObject("UA", "UAListPrintPrintPerson");
             
                footer += PrintPerson + ":" + user.PersonName;
               
        
           
            footer += "                        ";
            string UnitName = GetGlobalResourceObject("UA", "UAListPrintUnitName");
             
            AccountHandler accountHandlerService = new AccountHandler();
            // Only the first element of the attach info is used, as the unit name.
            string Unit = accountHandlerService.GetAttachInfo()[0];
            footer += UnitName + ":" + Unit;
             
            //获取打印报表的附加信息（是否显示和要显示的信息）
            UFTable additionalInfo = ServiceFactory.getService<IBack>().GetPrintAdditionalInfo();
            // Column 1 of the first row acts as a show flag: only the value 1 appends column 0's
            // text.
            if (additionalInfo.Count != 0 && Convert.ToInt32(additionalInfo.DataTable.Rows[0][1]) == 1)
            {
                string AdditionalInfo = additionalInfo.DataTable.Rows[0][0].ToString();
                footer += "                        ";
                footer += AdditionalInfo;
            }
            footer += "                        ";

            return footer;
        }

        /// <summary>
        /// 后台获取资源文件
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="resourceKey"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetGlobalResourceObject(string Mode, string resourceKey)
        {
            // A resource whose value is not a string comes back as null because of the `as` cast.
            return HttpContext.GetGlobalResourceObject(Mode, resourceKey) as string;
        }
    }
}
