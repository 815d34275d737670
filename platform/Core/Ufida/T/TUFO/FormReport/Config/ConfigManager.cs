/*
 * Single shared object that reads, reads from cache and writes TUFO report settings. Each call
 * goes to the EAP report ConfigManager under the fixed section "TUFO", keyed by the enum member's
 * name.
 */
using Ufida.T.TUFO.FormReport.Config.ConfigItem;

namespace Ufida.T.TUFO.FormReport.Config
{
    /// <summary>TUFO 报表的配置：同 EAP 报表的配置存放，按配置项名存取。</summary>
    public class ConfigManager
    {
        /// <summary>
        /// Built when the type is first used, so every GetInstance call returns this same object.
        /// </summary>
        private static readonly ConfigManager instance = new ConfigManager();

        public static ConfigManager GetInstance()
        {
            return instance;
        }

        public string Read(ReportConfigItem item)
        {
            // Example: ReportConfigItem.FormulaTypeXML reads key "FormulaTypeXML" in section
            // "TUFO".
            return Ufida.T.EAP.FormReport.Config.ConfigManager.Read("TUFO", item.ToString());
        }

        public string ReadCache(ReportConfigItem item)
        {
            return Ufida.T.EAP.FormReport.Config.ConfigManager.ReadCache("TUFO", item.ToString());
        }

        public bool Write(ReportConfigItem item, string xml)
        {
            // Returns the EAP manager's success flag unchanged.
            return Ufida.T.EAP.FormReport.Config.ConfigManager.Write("TUFO", item.ToString(), xml);
        }

        public string GetReflectionPath()
        {
            return Ufida.T.EAP.FormReport.Config.ConfigManager.GetInstance().GetReflectionPath();
        }
    }
}
