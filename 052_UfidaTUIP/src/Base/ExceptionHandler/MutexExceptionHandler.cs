/*
 * Shows a MutexException as a single-line error alert with a fixed title, the exception's
 * MutexMessage and no callback.
 */
using System;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    class MutexExceptionHandler : ExceptionHandlerBase
    {
        private MutexException mutexException;
        internal MutexExceptionHandler(MutexException exc)
        {
            mutexException = exc;
        }

        protected override string Title
        {
            get { return "提示"; }
        }

        protected override string Message
        {
            // Escaped by the base class before it is placed into the script.
            get { return this.mutexException.MutexMessage; }
        }

        protected override string OptionArgs
        {
            get
            {
                return @"{Icon:'Error',MultiLine:false}";
            }
        }

        protected override string Func
        {
            get { return "null"; }
        }
    }
}
