/*
 * Forwards each of its three lookups, with the same resource file and key, to the method of the
 * same name on ErrorInfo.ResourceHelper and returns that result unchanged.
 */
namespace Ufida.T.EAP
{
    /// <summary>The resource strings, as ErrorInfo.ResourceHelper looks them up.</summary>
    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key)
        {
            return ErrorInfo.ResourceHelper.GetResourceValue(resourceFile, key);
        }

        public static string GetGlobalResourceText(string resourceFile, string key)
        {
            return ErrorInfo.ResourceHelper.GetGlobalResourceText(resourceFile, key);
        }

        public static string GetResourceOnService(string resourceFile, string key)
        {
            return ErrorInfo.ResourceHelper.GetResourceOnService(resourceFile, key);
        }
    }
}
