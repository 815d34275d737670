/*
 * Binds the IR DTOs to the BAP entity and voucher templates, which supply storage and FindById;
 * only the scheme entity adds code of its own, a lookup by code.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.IR.DTO;

// The IR module's business entities (the IR BE assembly is not in the repo): stored through the BAP templates.
namespace Ufida.T.IR.BE
{
    public class IRReconciliationScheme : BusinessEntityTemplate<IRReconciliationSchemeDTO>
    {
        public IRReconciliationSchemeDTO FindByCode(string code)
        {
            // Resolves the code to an id with a parameterized query, then loads the full DTO
            // through FindById; an unknown code returns null without a second lookup.
            object id = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from IR_Reconciliation_Scheme where Code=@code", new System.Data.SqlClient.SqlParameter("@code", code));
            return id == null ? null : FindById(id);
        }
    }

    public class IRInteReconciliation : BusinessEntityTemplate<IRBankFlowOppVoucherDTO> { }

    /// <summary>
    /// M is limited to the settlement-info DTO or a subclass with a parameterless constructor.
    /// </summary>
    public class IRInteReconciliationSettlementInfoSetting<M> : BusinessVoucherTemplate<M> where M : IRInteReconciliationSettlementInfoSettingDTO, new() { }

    public class ExpenseApportionePlanBE : BusinessEntityTemplate<CPMExpenseApportionePlanDTO> { }

    public class ExpenseApportionePlanResultBE : BusinessEntityTemplate<CPMExpenseApportionePlanResultDTO> { }
}
