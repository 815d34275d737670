using System.Diagnostics;
using Ufida.T.EAP.Logging;

namespace Ufida.T.DR.Base
{
    /// <summary>The logs of the retail and member modules.</summary>
    public static class LogContext
    {
        public static ILog MemberLog { get { return LogManager.GetLogger("Member"); } }
        public static ILog RetailLog { get { return LogManager.GetLogger("Retail"); } }

        public static ILog PromotionLog { get { return LogManager.GetLogger("Promotion"); } }

        public static ILog NewPOSLog { get { return LogManager.GetLogger("NewPOS"); } }
    }

    /// <summary>Writes how long a step took to the performance log.</summary>
    public static class LogPerformance
    {
        public static void Info(string name, Stopwatch watch)
        {
            LogManager.GetLogger("Performance").Info(name + " " + watch.ElapsedMilliseconds + "ms");
        }
    }
}
