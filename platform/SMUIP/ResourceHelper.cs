// The resource texts as 037 names them (global namespace, compiled into 037): the platform's ResourceHelper.
internal static class ResourceHelper
{
    public static string GetResourceValue(string resourceFile, string key)
    {
        return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue(resourceFile, key);
    }
}
