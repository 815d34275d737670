/*
 * Static logger shared by the exception handlers; AddLog writes every entry at Warn level to the
 * UIPLog logger.
 */
using Ufida.T.EAP.Logging;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    public class UIPExcLogManager
    {
        private static ILog log = LogManager.GetLogger("UIPLog.log", "UIPLog");
        public static void AddLog(string logInfo)
        {
            log.Warn(logInfo);
        }
    }
}
