using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.BusinessApplication.Util
{
    public static class BapResourceHelper
    {
        public static string GetGlobalResourceText(string resourceFile, string key) { return ResourceHelper.GetGlobalResourceText(resourceFile, key); }
    }
}
