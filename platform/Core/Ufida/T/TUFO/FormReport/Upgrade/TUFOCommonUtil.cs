namespace Ufida.T.TUFO.FormReport.Upgrade
{
    /// <summary>Plain stand-in for the old-template upgrade tool: the formula text is taken as already in the new form.</summary>
    public static class TUFOCommonUtil
    {
        public static string GetNewXML(string formulaText)
        {
            return formulaText;
        }
    }
}
