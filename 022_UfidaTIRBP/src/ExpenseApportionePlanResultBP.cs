/*
 * Business process for expense apportionment plan run results; it declares no members, so all of
 * its behaviour comes from BusinessEntityBpBase.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IR.DTO;
using Ufida.T.IR.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.IR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IR.BP
{
    public class ExpenseApportionePlanResultBP : BusinessEntityBpBase<ExpenseApportionePlanResultBE, CPMExpenseApportionePlanResultDTO>, IExpenseApportionePlanResultService
    {

    }
}
