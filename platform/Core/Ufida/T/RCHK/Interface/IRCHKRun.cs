/*
 * Declares one call, RCHKRunDataPool, which reports its outcome as a bool.
 */
namespace Ufida.T.RCHK.Interface
{
    /// <summary>
    /// 经营分析数据池的执行
    /// </summary>
    public interface IRCHKRun
    {
        bool RCHKRunDataPool();
    }
}
