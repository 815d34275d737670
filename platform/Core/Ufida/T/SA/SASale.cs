using System;

// Sales DTOs and the sale-expense allocation service (not in the repo): 022 tests the type and asks the service to run.
namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleDeliveryDTO : Ufida.T.EAP.Domains.DTO { }

    [Serializable]
    public class SaleInvoiceDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.SA.Interface
{
    public interface ISaleExpenseAllocationService
    {
        void AutoCreateByPlan();
    }
}
