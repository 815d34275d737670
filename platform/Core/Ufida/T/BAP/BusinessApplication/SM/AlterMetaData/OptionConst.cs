/*
 * Shared option value strings. GetAccVisible's "1" is the same value as YES and String1.
 */
namespace Ufida.T.BAP.BusinessApplication.SM.AlterMetaData
{
    /// <summary>选项值</summary>
    public static class OptionConst
    {
        public const string YES = "1", NO = "0";
    }

    public static class StringDefine
    {
        public const string String1 = "1";
    }
}
