/*
 * Lets dialog pages release their mutex locks when the browser window closes. Once the page has
 * loaded, it registers this class for Ajax calls. It then emits a startup script that hooks
 * window.onbeforeunload to call ClearMutexAsClose with the page's MenuCode and RequestUrl. On the
 * server, ClearMutexAsClose looks up the operation codes of that menu and asks the mutex service
 * to clear the applications for those functions under the URL. Set both properties before
 * OnLoadComplete runs, because their values are copied into the script text at that point.
 */
using AjaxPro;
using Lanmeria.EAP.RWS.Base.Abstractions;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Privilege.Interface;
using System;
using Ufida.T.EAP.Aop;
using System.Collections.Generic;
using System.Web;

namespace Ufida.T.UIP.Base
{
    /// <summary>
    /// DialogPageBase 窗体基类
    /// 
    /// 修改纪录：
    /// 2008.07.29 解决跳转后前一个窗口关闭时清锁的功能
    /// </summary>
    [AjaxNamespace("DialogPageBase")]
    public class DialogPageBase : PageAspx
    {
        /// <summary>
        /// 菜单编码
        /// </summary>
        private string menuCode;

        /// <summary>
        /// 页面URL
        /// </summary>
        private string requestUrl;


        /// <summary>
        /// 菜单编码
        /// </summary>
        public string MenuCode
        {
            get { return menuCode; }
            set { menuCode = value; }
        }

        /// <summary>
        /// 页面URL
        /// </summary>
        public string RequestUrl
        {
            get { return requestUrl; }
            set { requestUrl = value; }
        }


        /// <summary>
        /// 窗体加载完毕
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnLoadComplete(EventArgs e)
        {
            // Registration makes the client-side DialogPageBase proxy available, and the
            // onbeforeunload handler below calls it by that name.
            AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(DialogPageBase));
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("<script>");
            stringBuilder.Append("window.onbeforeunload = function() {");
            stringBuilder.Append("DialogPageBase.ClearMutexAsClose(");
            // The two values are embedded as single-quoted JavaScript string literals; a null
            // property becomes an empty pair of quotes.
            stringBuilder.Append("'" + this.MenuCode + "'");
            stringBuilder.Append(",");
            stringBuilder.Append("'" + this.RequestUrl + "'");
            stringBuilder.Append(")");
            stringBuilder.Append("}");
            stringBuilder.Append("</script>");
            // The script is keyed by page type and a fixed key, so a second registration with the
            // same type and key in one request is ignored.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "ClearMutexAsClose", stringBuilder.ToString());
            base.OnLoadComplete(e);
        }

        /// <summary>
        /// 清除此webform加锁的函数
        /// </summary>
        /// <param name="mnuCode">菜单编码</param>
        /// <param name="requestUrl">页面URL</param>
        /// <returns>清除结果</returns>
        [AjaxMethod]
        public bool ClearMutexAsClose(string mnuCode, string requestUrl)
        {
            bool result = true;
            try
            {
                IOperationAuthService opAuthService = ServiceFactory.getService<IOperationAuthService>();
                List<string> functionList = new List<string>();
                functionList = opAuthService.GetOperationCodes(mnuCode);
                // An empty operation list counts as success: there is nothing to unlock, so true
                // is returned without calling the mutex service.
                if (functionList.Count == 0)
                    return result;
                IMutex mutex = ServiceFactory.getService<IMutex>();
                mutex.ClearApplyAsFunctions(requestUrl, functionList);
            }
            catch
            {
                // An exception from either service is swallowed, and the client sees only false.
                result = false;
            }

            return result;
        }
    }

}
