using System.Diagnostics;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public static class PerfmonHelp
    {
        public static PerformanceCounter GetGeneralPerfmonVaue(string category, string counter, string instance = "")
        {
            return new PerformanceCounter(category, counter, instance);
        }

        /// <summary>A counter of the SQL Server default instance on the machine named.</summary>
        public static PerformanceCounter GetDatabasePerfmonVaue(string objectName, string counter, string machineName)
        {
            return new PerformanceCounter("SQLServer:" + objectName, counter, "", machineName);
        }
    }
}
