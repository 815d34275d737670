/*
 * Names the report settings; ConfigManager stores each one under its enum name.
 */
namespace Ufida.T.EAP.FormReport.Config.ConfigItem
{
    /// <summary>配置项。</summary>
    public enum ReportConfigItem
    {
        EAP_ReportFormulaType,
        ReportKeyWordsID,
        ReportType,
        ReportParaXml
    }
}
