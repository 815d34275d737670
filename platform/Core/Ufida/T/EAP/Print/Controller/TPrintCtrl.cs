using System.Web.UI.WebControls;

namespace Ufida.T.EAP.Print.Controller
{
    /// <summary>The print control of a page (the browser's print plug-in is not here).</summary>
    public partial class TPrintCtrl : WebControl
    {
    }
}
