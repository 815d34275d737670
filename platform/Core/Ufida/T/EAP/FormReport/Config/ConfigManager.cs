/*
 * Keeps report settings as one xml file per area and name, under the data folder in formreport and
 * then the user's data source. Every file read or written is copied into a process-wide cache
 * keyed by its full path. The enum overloads always use the area EAP. ReadCache only returns what
 * an earlier Read or Write in this process put there.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.FormReport.Config.ConfigItem;
using Ufida.T.Platform;

namespace Ufida.T.EAP.FormReport.Config
{
    /// <summary>
    /// 报表的配置：每个配置项一个 xml 文件，放在数据目录下 formreport/&lt;数据源&gt;/ 中；读过或写过的留在内存里。
    /// 扩展服务的程序集在 FormReportReflectionPath 设置的目录（默认程序目录）。
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// There is one shared instance. The cache is static, so the instance members and the
        /// internal static overloads all see the same entries.
        /// </summary>
        private static readonly ConfigManager instance = new ConfigManager();
        private static readonly ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>();

        public static ConfigManager GetInstance()
        {
            return instance;
        }

        public string Read(ReportConfigItem item)
        {
            return Read("EAP", item.ToString());
        }

        public string ReadCache(ReportConfigItem item)
        {
            return ReadCache("EAP", item.ToString());
        }

        public bool Write(ReportConfigItem item, string xml)
        {
            return Write("EAP", item.ToString(), xml);
        }

        public string GetReflectionPath()
        {
            // TrimEnd drops any trailing slash or backslash so callers can append their own
            // separator; for example "bin/" becomes "bin".
            return Settings.Get("FormReportReflectionPath", AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/', '\\');
        }

        internal static string Read(string area, string name)
        {
            string path = FilePath(area, name);
            // Read always reloads from disk and overwrites the cache entry. A missing file caches
            // and returns an empty string, so a later ReadCache gives "" rather than null.
            return cache[path] = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        internal static string ReadCache(string area, string name)
        {
            string xml;
            // This never touches the disk: null means no Read or Write for this path has happened
            // yet in this process.
            return cache.TryGetValue(FilePath(area, name), out xml) ? xml : null;
        }

        internal static bool Write(string area, string name, string xml)
        {
            string path = FilePath(area, name);
            // Creates the formreport/<data source> folder on the first write; folders that already
            // exist are left as they are.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml);
            // The text is cached only after WriteAllText returns, so a failing write throws and
            // leaves the old cached text in place.
            cache[path] = xml;
            return true;
        }

        private static string FilePath(string area, string name)
        {
            UserInfo user = TPContext.Current.User;
            // With no user or an empty data source the folder is "default"; for example area EAP
            // and item ReportType give <DataFolder>/formreport/default/EAP_ReportType.xml.
            string ds = user == null || string.IsNullOrEmpty(user.DataSource) ? "default" : user.DataSource;
            return Path.Combine(Settings.DataFolder, "formreport", ds, area + "_" + name + ".xml");
        }
    }
}
