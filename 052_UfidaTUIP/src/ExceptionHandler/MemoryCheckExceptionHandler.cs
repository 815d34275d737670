/*
 * Reports a MemoryCheckException with a localized alert on a standalone page. Pressing OK closes
 * the current tab through top.closeopenedtab when the top window offers it, and otherwise closes
 * the window itself.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Ufida.T.UIP.ExceptionHandler
{
    internal class MemoryCheckExceptionHandler: Ufida.T.UIP.Base.ExceptionHandler.IExceptionHandler
    {
        /// <summary>
        /// The exception is not stored; the message comes only from the UA resource entry
        /// MemoryCheck.
        /// </summary>
        internal MemoryCheckExceptionHandler(Ufida.T.EAP.ErrorInfo.MemoryCheckException exc)
        {

        }

        public string GetMessage()//短消息
        {
            return HttpContext.GetGlobalResourceObject("UA", "MemoryCheck").ToString();
        }

        public void Handle(object container)
        {
            Control con = container as Control;
            // A container that is not a Control produces no output at all.
            if (con != null)
            {
                string funcStr = @"(function(){
                                if(document.readyState=='complete')
                                     MessageBox.Alert('d','{message}',function(){if(top&&top.top.closeopenedtab){top.closeopenedtab();}else{self.close();}});
                                else
                                   window.setTimeout(arguments.callee,0);
                                })();
                                ";
                funcStr = funcStr.Replace("{message}", HttpContext.GetGlobalResourceObject("UA", "MemoryCheck").ToString());
                new Base.ExceptionHandler.HtmlPageBuilder(con).Build("", funcStr);
            }
        }
    }
}
