/*
 * One yes-or-no query implemented through IsExistFollowExecuting.
 */
namespace Ufida.T.UIP
{
    public interface ICheckExecuting
    {
        bool IsExistFollowExecuting();
    }
}
