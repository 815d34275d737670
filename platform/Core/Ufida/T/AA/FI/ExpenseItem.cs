using System;
using System.Collections;

// Expense items (the AA FI assemblies are not in the repo): 023 lists a scheme's default expense item.
namespace Ufida.T.AA.FI.DTO
{
    [Serializable]
    public class ExpenseItemDTO : Ufida.T.EAP.Domains.DTO { }
}

namespace Ufida.T.AA.FI.Interface
{
    public interface IExpenseItemService
    {
        IList FindList(string whereOql);
    }
}
