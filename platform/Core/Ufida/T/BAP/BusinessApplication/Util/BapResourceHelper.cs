namespace Ufida.T.BAP.BusinessApplication.Util
{
    /// <summary>资源文本：同 EAP.ErrorInfo.ResourceHelper（资源文件不在这里，返回键）</summary>
    public static class BapResourceHelper
    {
        public static string GetGlobalResourceText(string resourceFile, string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetGlobalResourceText(resourceFile, key); }
    }

    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue(resourceFile, key); }
    }
}
