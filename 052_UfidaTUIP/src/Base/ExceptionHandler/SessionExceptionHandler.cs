/*
 * Reports a SessionException by replacing the response with a page that shows a localized alert
 * and then logs the user out. GetMessage and the alert both read the same UA resource entry.
 */
using System;
using System.Web;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    internal class SessionExceptionHandler :IExceptionHandler
    {
        private SessionException sessionException;
        internal SessionExceptionHandler(SessionException exc)
        {
            sessionException = exc;
        }

        #region IExceptionHandler 成员

        public string GetMessage()
        {
            return HttpContext.GetGlobalResourceObject("UA", "UASessionException").ToString();
        }

        public void Handle(object container)
        {
            // The $logout function walks up a chain of modal dialogs: while a window has
            // dialogArguments, it closes that window and recurses on the argument. The first
            // window without dialogArguments calls top.logout if present. Inside a dialog, logout
            // also runs on unload, so closing the dialog without pressing OK still logs out. In a
            // normal page the alert is shown in the top window. If there is neither
            // dialogArguments nor top.logout, nothing is shown.
            string pattern =
@"
                (function(){
                    var fn = function $logout(win){ 
                                var o = win.dialogArguments;
                                if(o){
                                    win.close();
                                    $logout(o);
                                }
                                else{
                                    if(win.top && win.top.logout){
                                        win.top.logout.call(win.top,null);
                                    }
                                }
                            };
                    var win = self;
                    if(document.readyState == 'complete' ){
                        if(win.dialogArguments){
                            window.attachEvent('onunload',function(){fn.call(window,win);});
                            MessageBox.Alert('提示','{message}',
                                function(){
                                    fn(win);
                                });
                        }
                        else{
                            if(win.top && win.top.logout){
                                win.top.MessageBox.Alert('提示','{message}',
                                    function(){
                                        win.top.logout.call(win.top,null);
                                    });
                            }
                        }
                        
                    }
                    else {
                        window.setTimeout(arguments.callee,0);
                    }
                })();
            ";
            // The resource text goes inside a single-quoted string without escaping, so it must
            // not contain a single quote or a line break.
            string funcStr = pattern.Replace("{message}", HttpContext.GetGlobalResourceObject("UA", "UASessionException").ToString());
            new Ufida.T.UIP.Base.ExceptionHandler.HtmlPageBuilder(container as System.Web.UI.Control).Build("", funcStr);
        }

        #endregion
    }
}
