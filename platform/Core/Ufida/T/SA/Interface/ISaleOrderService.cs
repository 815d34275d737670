using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Interface
{
    /// <summary>The sale warning 051's ForcastWarningService asks of this module (by the type's name and by web/TUIP.xml's SaleEarlyWarning; the module is not here).</summary>
    public interface ISaleOrderService
    {
        int GetSaleEarlyWarningCount();

        UFTable GetSaleEarlyWarning(string whereClause, string orderByClause);
    }
}
