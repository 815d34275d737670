/*
 * Adds tree settings to the list contract: whether to show the tree, its class business code and
 * its root name.
 */
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 获取树形控件
    /// </summary>
    public interface IGetTreeControl: IGetListControl
    {
        bool IsDisplayTree { get; }
        string ClassBusinessCode { get; }

        string RootName { get; }
    }
}
