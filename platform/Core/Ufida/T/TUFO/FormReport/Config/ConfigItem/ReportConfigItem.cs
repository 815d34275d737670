/*
 * Configuration entry names; ConfigManager uses each member's text as the key.
 */
namespace Ufida.T.TUFO.FormReport.Config.ConfigItem
{
    /// <summary>配置项。</summary>
    public enum ReportConfigItem
    {
        FormulaTypeXML,
        ReportKeyWords,
        REPORT_TYPE_INFO,
        ReportParameterDefine
    }
}
