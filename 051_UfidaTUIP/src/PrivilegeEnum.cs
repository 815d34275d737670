namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供一定的功能权限检查
    /// 场合：菜单定义及菜单列表权限检查
    /// </summary>
    public enum PrivilegeEnum
    {
        /// <summary>
        /// 不检查
        /// </summary>
        None,
        /// <summary>
        /// 检查新增权限
        /// </summary>
        New,
        /// <summary>
        /// 检查修改权限
        /// </summary>
        Edit,
        /// <summary>
        /// 检查查看权限
        /// </summary>
        Read,
        /// <summary>
        /// 检查审核权限
        /// </summary>
        Audit
    }
}
