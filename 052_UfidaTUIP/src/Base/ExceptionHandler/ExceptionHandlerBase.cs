/*
 * Shared rendering path for handlers that show a single alert. Subclasses supply the title,
 * message, callback and options; InternalHandle fills these into a JavaScript template and passes
 * it to a container. The template waits until the document is complete, re-scheduling itself with
 * setTimeout until then. It uses MessageBox.Alert when MessageBox is defined and falls back to
 * Talert otherwise.
 */
using System;
using System.Web;
using System.Web.UI;
using Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    internal abstract class ExceptionHandlerBase : IExceptionHandler
    {
        protected string pattern;

        internal ExceptionHandlerBase()
        {
            pattern = @"(function(){
                                if(document.readyState == 'complete')
                                    {
                                        if(typeof MessageBox == ""undefined"")
                                             Talert('{title} <br> {message}',3);
                                        else
                                             MessageBox.Alert('{title}','{message}',{function},{option});
                                    }
                                else
                                    window.setTimeout(arguments.callee,0);
                            })();";            
        }

        protected abstract string Title { get; }

        protected abstract string Message { get; }

        protected abstract string OptionArgs { get; }

        protected abstract string Func { get; }

        protected void InternalHandle(object container)
        {
            // Title and message are escaped because they land inside single-quoted JavaScript
            // strings. Func and OptionArgs go in raw because they are JavaScript expressions.
            string funcStr = pattern.Replace("{title}", Escape(this.Title)).Replace("{message}", Escape(this.Message)).Replace("{function}", this.Func).Replace("{option}", this.OptionArgs);
            var containerControl = ExceptionContainerFactory.GetContainer(container);
            containerControl.Show(funcStr);
        }

        private string Escape(string str)
        {
            return HttpUtility.JavaScriptStringEncode(str);
        }

        #region IExceptionHandler 成员

        public void Handle(object container)
        {
            this.InternalHandle(container);
        }

        /// <summary>
        /// Returns the unescaped message, for callers that want plain text rather than a rendered
        /// alert.
        /// </summary>
        public string GetMessage()
        {
            return this.Message;
        }

        #endregion
    }
}
