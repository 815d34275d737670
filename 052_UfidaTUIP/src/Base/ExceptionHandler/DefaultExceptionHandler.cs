/*
 * Fallback for exceptions no other handler claims: the constructor logs the error through
 * UIPExcLogManager and keeps its message, which the alert then shows along with the log file name.
 */
using System;
using System.Web;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    internal class DefaultExceptionHandler : Ufida.T.UIP.Base.ExceptionHandler.ExceptionHandlerBase
    {
        private Exception defaultException;

        internal DefaultExceptionHandler(Exception exc)
        {
            this.defaultException = exc;
            try
            {
                // Logging failures are swallowed so that building the handler, and therefore
                // showing the alert, still works.
                WriteWindowsEventLog();
            }
            catch (Exception)
            {
            }
            
        }
        //异常写日志
        private void WriteWindowsEventLog()
        {
            // When an inner exception exists, its message and stack replace the outer ones. Any
            // service trace stored in Data under "ServiceStackTrace" is put ahead of the local
            // stack, and a null entry concatenates as empty. A null exception still writes a log
            // line, with an empty message and stack.
            string st = String.Empty;
            if (defaultException != null)
            {
                if (defaultException.InnerException != null)
                {
                    if (defaultException.InnerException.Data != null)
                    {
                        st = defaultException.InnerException.Data["ServiceStackTrace"] + defaultException.InnerException.StackTrace;
                    }
                    else
                    {
                        
                        st = defaultException.InnerException.StackTrace;

                    }

                    this.ErrorMessage = defaultException.InnerException.Message;
                }
                else
                {
                    st = defaultException.StackTrace;
                    this.ErrorMessage = defaultException.Message;
                }
            }
            UIPExcLogManager.AddLog("错误:" + ErrorMessage + "\r\n" + " 堆栈:" + st);
        }
        protected override string Title
        {
            get { return "系统未知异常"; }
        }
        /// <summary>
        /// Set only by the logging step in the constructor, so it stays null if that step fails
        /// before assigning it.
        /// </summary>
        protected string ErrorMessage
        {
            get;
            set;
        }
        protected override string Message
        {
            // The suffix names UIPLog.log, the same name the UIPExcLogManager logger uses.
            get { return ErrorMessage + "(日志:UIPLog.log)"; }
        }
        

        protected override string OptionArgs
        {
            get { 
                return "{Icon:'Error',MultiLine:false}"; }
        }

        protected override string Func
        {
            get { return "null"; }
        }
    }
}
