/*
 * Forwards resource lookups unchanged to the ErrorInfo ResourceHelper, giving the MDP namespace
 * the same call.
 */
namespace Ufida.T.EAP.MDP.Utility
{
    /// <summary>资源串，同 ErrorInfo.ResourceHelper</summary>
    public static class ResourceHelper
    {
        public static string GetResourceValue(string resourceFile, string key)
        {
            return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue(resourceFile, key);
        }
    }
}
