/*
 * Adds whether to show a tree, the class business code and root name.
 */
namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 基础组织分类—树形列表控制
    /// </summary>
    public interface IGetTreeControl : IGetListControl
    {
        bool IsDisplayTree { get; }

        string ClassBusinessCode { get; }

        string RootName { get; }
    }
}
