/*
 * Chooses a handler by the exception's runtime type, testing the known types in a fixed order so
 * the first match wins. Anything else, including a null exception (for which every is test is
 * false), goes to DefaultExceptionHandler.
 */
using System;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    public class ExceptionHandlerFactory
    {
        public static IExceptionHandler GetExceptionHandler(Exception exc)
        {
            if (exc is IntercurrentException)
            {
                return new ConcurrencyExceptionHandler(exc);
            }
            else if (exc is PlatformException)
            {
                return new Ufida.T.UIP.ExceptionHandler.PlatformExceptionHandler( exc as PlatformException);
            }
            else if (exc is SessionException)
            {
                return new SessionExceptionHandler(exc as SessionException);
            }
            else if (exc is BusinessException)
            {
                return new BusinessExceptionHandler(exc as BusinessException);
            }
            else if (exc is MutexException)
            {
                return new MutexExceptionHandler(exc as MutexException);
            }
            else if (exc is MemoryCheckException)
            {
                return new Ufida.T.UIP.ExceptionHandler.MemoryCheckExceptionHandler(exc as MemoryCheckException);
            }
          
            // This fallback also writes a log entry, because DefaultExceptionHandler logs in its
            // constructor.
            return new DefaultExceptionHandler(exc);
        }
    }
}
