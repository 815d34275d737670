using Ufida.T.Platform;

namespace Ufida.T.EAP.Report.Utils
{
    public static class ReportUtility
    {
        /// <summary>Whether several nodes share the caches (setting Distributed; one node runs here).</summary>
        public static bool Distrubuted()
        {
            return Settings.Get("Distributed", "false") == "true";
        }
    }
}
