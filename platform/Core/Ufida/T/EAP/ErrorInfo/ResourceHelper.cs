namespace Ufida.T.EAP.ErrorInfo
{
    /// <summary>Looks up resource strings: the few written here (resources/*.resx); the program's resource files are not here, so else it falls back to the key.</summary>
    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key)
        {
            System.Reflection.Assembly assembly = typeof(ResourceHelper).Assembly;
            string value = assembly.GetManifestResourceInfo(resourceFile + ".resources") == null ? null : new System.Resources.ResourceManager(resourceFile, assembly).GetString(key);
            return value ?? key;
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
