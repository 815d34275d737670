namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 卡片状态
    /// </summary>
    public enum CardState
    {
        None = 0,

        /// <summary>
        /// 只读状态
        /// </summary>
        Read,

        /// <summary>
        /// 新增状态
        /// </summary>
        New,

        /// <summary>
        /// 编辑状态
        /// </summary>
        Edit
    }
}
