using System;

// Sales DTOs and the sale-expense allocation service (not in the repo): 022 tests the type and asks the service to run.
namespace Ufida.T.SA.DTO
{
    // SaleDeliveryDTO and SaleInvoiceDTO (DTO/ beside): 022 tests the type.
}

namespace Ufida.T.SA.Interface
{
    public interface ISaleExpenseAllocationService
    {
        void AutoCreateByPlan();
    }
}
