using System;

// The sale-expense allocation service (not in the repo): 022 asks it to run.
namespace Ufida.T.SA.Interface
{
    public interface ISaleExpenseAllocationService
    {
        void AutoCreateByPlan();
    }
}
