using Ufida.T.EAP.Logging;

namespace Ufida.T.Tool.Upgrade.Common
{
    /// <summary>
    /// The upgrade tool's helper (the tool is not in the repo): only WriteLogs, which 044 calls; it writes Upgrade.log.
    /// </summary>
    public static class CommonHelper
    {
        public static void WriteLogs(string message)
        {
            LogManager.GetLogger("Upgrade.log", "Upgrade").Info(message);
        }
    }
}
