namespace Ufida.T.EAP.Domains
{
    /// <summary>OqlCommand.StandardLevel 的取值：0 只取本表，Detail 连同明细与引用。</summary>
    public static class StandardLevel
    {
        public const int Zero = 0, Detail = 2;
    }
}
