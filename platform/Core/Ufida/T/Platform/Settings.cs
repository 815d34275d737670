using System;
using System.Configuration;
using System.IO;

namespace Ufida.T.Platform
{
    /// <summary>
    /// The program's settings: appSettings of the host's config file, else the environment variable
    /// TPLUS_&lt;name&gt;, else the default. Hosts, ports and folders all point at this machine.
    /// </summary>
    public static class Settings
    {
        public static string Get(string name, string defaultValue)
        {
            string value = null;
            try { value = ConfigurationManager.AppSettings[name]; } catch (Exception) { }
            if (string.IsNullOrEmpty(value)) value = Environment.GetEnvironmentVariable("TPLUS_" + name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>Folder of the data files (SQLite databases of the data sources).</summary>
        public static string DataFolder
        {
            get { return Path.GetFullPath(Get("DataFolder", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "data"))); }
        }

        /// <summary>Folder of the log files.</summary>
        public static string LogFolder
        {
            get { return Path.GetFullPath(Get("LogFolder", Path.Combine(DataFolder, "logs"))); }
        }
    }
}
