using System.Web.UI.WebControls;

namespace Ufida.T.UIP.Associate
{
    /// <summary>The page of the related-voucher list: its grid GridDoc1 (the one the page's script opens a row of), filled with the related vouchers.</summary>
    public interface IGetAssociateControl
    {
        GridView CurrentGrid { get; }
    }
}
