/*
 * Screens one input string at a given integer security level.
 */
namespace Ufida.T.SM.Interface.Security
{
    /// <summary>输入拦截：串在该安全级别下不合法时为true</summary>
    public interface IInterceptService
    {
        bool InterceptCheck(string checkStr, int secureLevel);
    }
}
