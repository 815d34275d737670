/*
 * Shows an IntercurrentException as a single-line warning alert with a fixed title, the
 * exception's own message and no callback.
 */
using System;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    internal class ConcurrencyExceptionHandler : ExceptionHandlerBase
    {
        private IntercurrentException concurrencyException;

        internal ConcurrencyExceptionHandler(Exception exc)
        {
            // Any other exception type makes construction throw, though the factory only passes
            // IntercurrentException here.
            this.concurrencyException = exc as IntercurrentException;
            if (concurrencyException == null)
            {
                throw new Exception("Not ConcurrencyException");
            }
        }

        protected override string Title
        {
            get { return "并发异常"; }
        }

        protected override string Message
        {
            
            get{ return concurrencyException.Message ;}
        }

        protected override string OptionArgs
        {
            get
            {
                string icon = "Warning";
                // Always single-line, since there is only one message.
                string multiLine = "false";
                return @"{Icon:'" + icon + @"',MultiLine:" + multiLine + "}";
            }
        }

        protected override string Func
        {
            get {return "null"; }
        }
    }
    
}
