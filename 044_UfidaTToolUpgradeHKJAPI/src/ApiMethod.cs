/*
 * Names the three ways a request is sent: query-string GET, form POST, JSON POST.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// Http方法类型
    /// </summary>
    public enum ApiMethod
    {
        GET,
        POST,
        PostByJson
    }
}
