namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供对于单据是否后续执行的判断
    /// 场合：主要同删除功能一起使用
    /// </summary>
    public interface ICheckExecuting
    {
        /// <summary>
        /// 判断是否有后续执行
        /// </summary>
        bool IsExistFollowExecuting();
    }
}
