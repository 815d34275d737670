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
        IRReconciliationSchemeDTO FindById(object id);
        void Create(IRReconciliationSchemeDTO dto);
        void Update(IRReconciliationSchemeDTO dto);
        void Delete(IRReconciliationSchemeDTO dto);
    }
}

namespace Ufida.T.IR.Interface
{
    /// <summary>A tree-card page's service.</summary>
    public interface ITreeCard
    {
    }

    /// <summary>The reconciliation-scheme tree-card service (023's PlanService).</summary>
    public interface IPlanService : ITreeCard
    {
        void Start(TreeCardRequestContext ctx);
        void Stop(TreeCardRequestContext ctx);
        System.Collections.Generic.List<string> ManualExec(TreeCardRequestContext ctx);
    }
}
