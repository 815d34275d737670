using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 自定义控件类型
    /// </summary>
    public class FilterCustomControl : FilterControl
    {
    }
}
