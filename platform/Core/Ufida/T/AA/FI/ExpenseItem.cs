using System;
using System.Collections;

// Expense items (the AA FI assemblies are not in the repo): 023 lists a scheme's default expense item.
namespace Ufida.T.AA.FI.DTO
{
    [Serializable, Ufida.T.EAP.Domains.Table("AA_ExpenseItem")]
    public class ExpenseItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public ExpenseItemDTO Parent { get; set; }
    }
}

namespace Ufida.T.AA.FI.Interface
{
    public interface IExpenseItemService
    {
        IList FindList(string whereOql);
        IList FindList(string selectFields, string where);
        void Create(Ufida.T.AA.FI.DTO.ExpenseItemDTO dto);
    }
}
