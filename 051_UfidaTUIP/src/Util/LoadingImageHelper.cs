using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.UI;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 加载样式图片类，用于加载提示界面
    /// </summary>
    public class LoadingImageHelper
    {


    }
}
