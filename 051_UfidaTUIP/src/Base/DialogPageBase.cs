/*
 * Base page for dialog windows that releases function locks when the browser window closes. After
 * loading, it registers itself with AjaxPro and writes a script. On the window's beforeunload
 * event, that script calls ClearMutexAsClose back on the server with the page's MenuCode and
 * RequestUrl. The method resolves the operation codes for that menu and clears the locks held
 * under the request URL for those operations.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.PIM.Persistent;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.PIM;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;
using System.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.ErrorInfo;
using AjaxPro;
using System.Text;

namespace Ufida.T.UIP.Base
{
    /// <summary>
    /// UIP中对话框界面Web页面的基类
    /// </summary>
    [AjaxNamespace("DialogPageBase")]
    public class DialogPageBase : System.Web.UI.Page
    {
        private string menuCode;                //当前档案功能代码
        private string requestUrl;              //可用于权限检查

        public string MenuCode
        {
            get { return menuCode; }
            set { menuCode = value; }
        }

        public string RequestUrl
        {
            get { return requestUrl; }
            set { requestUrl = value; }
        }
        /// <summary>
        /// MenuCode and RequestUrl must be set before this runs, because they are copied into the
        /// script text here. A null value is written as an empty string between the quotes.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e) 
        {            
            Utility.RegisterTypeForAjax(typeof(DialogPageBase));

            StringBuilder sb = new StringBuilder();
            sb.Append("<script>");
            //在关闭页面的时候，清除锁
            sb.Append("window.onbeforeunload = function() {");
            sb.Append("DialogPageBase.ClearMutexAsClose(");
            sb.Append("'" + this.MenuCode + "'");
            sb.Append(",");
            sb.Append("'"+this.RequestUrl+"'");
            sb.Append(")");
            sb.Append("}");
            sb.Append("</script>");
            this.Page.Response.Write(sb.ToString());
            base.OnLoadComplete(e);
        }

        [AjaxMethod]
        public bool ClearMutexAsClose(string mnuCode,string requestUrl)
        {
            
            bool bIsSuccess = true;
            try
            {
                IOperationAuthService opAuthService = ServiceFactory.getService<IOperationAuthService>();
                List<string> operationCodes = new List<string>();
                operationCodes = opAuthService.GetOperationCodes(mnuCode);
                // A menu with no operation codes has nothing to clear, so the method reports
                // success without calling the mutex service.
                if (operationCodes.Count == 0)
                {
                    return bIsSuccess;
                }

                IMutex serviceMutexServ = ServiceFactory.getService<IMutex>();
                serviceMutexServ.ClearApplyAsFunctions(requestUrl, operationCodes);
            }
            catch
            {
                // Any exception from either service is swallowed and reaches the client only as
                // false.
                bIsSuccess = false;      
            }
            return bIsSuccess;
        }       
    }
}
