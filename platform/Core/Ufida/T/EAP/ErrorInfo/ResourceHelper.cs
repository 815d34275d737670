namespace Ufida.T.EAP.ErrorInfo
{
    /// <summary>Looks up resource strings; the program's resource files are not here, so it falls back to the key.</summary>
    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key)
        {
            return key;
        }

        public static string GetGlobalResourceText(string resourceFile, string key)
        {
            return GetResourceValue(resourceFile, key);
        }

        public static string GetResourceOnService(string resourceFile, string key)
        {
            return GetResourceValue(resourceFile, key);
        }
    }
}
