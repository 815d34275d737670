using System;
using System.IO;
using System.Web;

namespace Ufida.T.EAP.Aop.Util
{
    public static class Constants
    {
        /// <summary>The program that runs the schedules of the system database (the task service sets itself).</summary>
        public static Ufida.T.EAP.Scheduling.ScheduleRunInApp ScheduleServiceFromSysDBAppType;

        /// <summary>站点目录，以 "/" 结尾</summary>
        public static string BaseFilePath
        {
            get { return getAbsolutePath(".").TrimEnd('/') + "/"; }
        }

        /// <summary>站点下的路径：站点目录取设置 SitePath，否则为 Web 应用的目录，或程序所在 bin 的上一级</summary>
        public static string getAbsolutePath(string path)
        {
            // The install's "Server" folder (its server assemblies) is the app's bin folder here, or the setting ServerPath.
            if (path == "Server") return Ufida.T.Platform.Settings.Get("ServerPath", Path.GetFullPath((AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory).Split(';')[0]).TrimEnd('/'));
            string site = Ufida.T.Platform.Settings.Get("SitePath", HttpRuntime.AppDomainAppPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            return Path.GetFullPath(Path.Combine(site, path.Replace('\\', '/').TrimStart('/')));
        }
    }
}
