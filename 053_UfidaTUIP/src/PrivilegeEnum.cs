namespace Ufida.T.UIP
{
    /// <summary>
    /// 权限类型
    /// </summary>
    public enum PrivilegeEnum
    {
        /// <summary>
        /// 没有权限
        /// </summary>
        None = 0,

        /// <summary>
        /// 新增
        /// </summary>
        New = 1,

        /// <summary>
        /// 修改
        /// </summary>
        Edit = 2,

        /// <summary>
        /// 查看
        /// </summary>
        Read = 3,

        /// <summary>
        /// 审核
        /// </summary>
        Audit = 4

    }
}
