/*
 * States a function button can take: none, visible, hidden, enabled or disabled.
 */
namespace Ufida.T.UIP.Base.Context
{
    /// <summary>
    /// 作用：提供功能按钮的显示控制
    /// 场合：主要为菜单管理中的角色管理功能上使用,另为，同一个菜单，对于不同的人，会显示不同的功能列表，其不同点可使用此功能
    /// </summary>
    public enum FunctionStateEnum
    {
        None,
        Visible,
        Unvisible,
        Enable,
        Disable
    }
}
