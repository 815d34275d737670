using System.Collections;
using Ufida.T.IR.DTO;

// The IR module's service interfaces (the IR Interface assembly is not in the repo): the members 022-024 call.
namespace Ufida.T.IR.Interface
{
    public interface IExpenseApportionePlanService
    {
        IList FindList(string selectedFields, string whereOql);
    }

    public interface IExpenseApportionePlanResultService
    {
    }

    public interface IIRReconciliationSchemeService
    {
        IRReconciliationSchemeDTO FindByCode(string schemeCode);
    }
}
