namespace Ufida.T.TUFO.FormReport.Upgrade
{
    /// <summary>旧格式模板升级的工具。</summary>
    public static class TUFOCommonUtil
    {
        /// <summary>公式文本升级到新格式；这里的格式已是新的，原样返回。</summary>
        public static string GetNewXML(string formulaText)
        {
            return formulaText;
        }
    }
}
