/*
 * Runs a precondition check before a page tab is opened and exposes it to browser script through
 * AjaxPro. Validate first checks that the user's session is online. It then calls the
 * IPagePreConditionService and turns every exception into a PagePreConditionResult instead of
 * letting it reach the client. OnbeforcreatetabTemplate supplies the matching client function,
 * which calls Validate synchronously and shows the message. When ExsistSystem is set, that
 * function also calls window.top.logout after the alert.
 */
using System;
using AjaxPro;
using Ufida.T.BAP.Base.PagePreCondition.Interface;
using Ufida.T.EAP.Aop;
using System.Web;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.Login.UIP;

namespace Ufida.T.UIP.Util
{
    [AjaxNamespace("PagePreConditionManager")]
    public class PagePreConditionManager
    {
        /// <summary>
        /// The client calls this as PagePreConditionManager.Validate(url,code).value, so the
        /// namespace, method name and parameter order must stay in step with the script template.
        /// </summary>
        [AjaxMethod]
        public PagePreConditionResult Validate(String url, String code)
        {
            PagePreConditionResult result = new PagePreConditionResult();
            LoginManager manager = new LoginManager();
            // An offline session short-circuits before the service is created, with the localized
            // UA/UASessionException text and ExsistSystem true so the client logs the user out.
            if (!manager.CheckUserOnline())
            {
                result.Succeed = false;
                result.Message = HttpContext.GetGlobalResourceObject("UA", "UASessionException").ToString(); ;
                result.ExsistSystem = true;
                return result;
            }

            IPagePreConditionService service = ServiceFactory.getService<IPagePreConditionService>();
            bool succeed = true;
            bool existSystem = false;
            string message = null;
            // The catch clauses must run from specific to general; the final catch of Exception
            // has to stay last, since C# rejects a catch that follows a more general one.
            try
            {
                service.Validate(url, code);
            }
            catch (MutexException e)
            {
                succeed = false;
                // A mutex failure reports MutexMessage rather than the exception's Message.
                message = e.MutexMessage;
            }
            catch (SessionException)
            {
                succeed = false;
                // Only a session failure sets existSystem, which is the one path that makes the
                // client script log out.
                existSystem = true;
                message = HttpContext.GetGlobalResourceObject("UA", "UASessionException").ToString();
            }
            catch (BusinessException e)
            {
                succeed = false;
                message = e.Message;
            }
            catch (Exception e)
            {
                succeed=false;
                message = e.Message;
            }
            result.Succeed = succeed;
            result.Message = message;
            result.ExsistSystem = existSystem;

            return result;
        }

        /// <summary>
        /// JavaScript source for onbeforecreatetab. It returns null when validation fails and the
        /// string 'no' when it passes.
        /// </summary>
        public static string OnbeforcreatetabTemplate
        {
            get
            {
                string javaScriptCode =
        @"
        //打开单据前的条件验证
        function onbeforecreatetab(url,tabText,code)
        {
            var result=PagePreConditionManager.Validate(url,code).value;
            if(!result.Succeed)
            {
                if(!result.ExsistSystem)
                {
                    MessageBox.Alert('提示',result.Message);
                }
                else
                {
                    MessageBox.Alert('提示',result.Message,
                        function(){
                           window.top.logout.call(window.top,null);
                        });
                }
              
               return null;
            }         
            else          
            {            
               return 'no';        
            }
        } 
";
                return javaScriptCode;
            }
        }
    }

    /// <summary>
    /// Result object serialized back to the browser; the script reads Succeed, ExsistSystem and
    /// Message by these exact property names.
    /// </summary>
    public class PagePreConditionResult
    {
        #region 成员
        private bool succeed;

        private bool exsistSystem;

        private string message;
        #endregion 成员

        #region 方法
        public bool Succeed
        {
            get { return succeed; }
            set { succeed = value; }
        }

        public bool ExsistSystem
        {
            get { return exsistSystem; }
            set { exsistSystem = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        #endregion 方法
    }
}
