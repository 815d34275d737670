/*
 * Declares the service contracts for the finance archives. Each one lists rows by selected fields
 * and a where condition and creates a row. The account contract also lists by condition alone. The
 * cash-flow item contract adds FindFirst, which returns one match for a DTO, condition and depth
 * and passes a count back through its out parameter.
 */
using System.Collections;
using Ufida.T.AA.FI.DTO;

namespace Ufida.T.AA.FI.Interface
{
    public interface IIncomeService
    {
        IList FindList(string selectFields, string where);
        void Create(IncomeDTO dto);
    }

    public interface IAccountService
    {
        IList FindList(string selectFields, string where);
        IList FindList(string where);
        void Create(AccountDTO dto);
    }

    public interface ICashFlowItemClassService
    {
        IList FindList(string selectFields, string where);
        void Create(CashFlowItemClassDTO dto);
    }

    public interface ICashFlowItemService
    {
        IList FindList(string selectFields, string where);
        void Create(CashFlowItemDTO dto);
        object FindFirst(out int count, CashFlowItemDTO dto, string where, int depth);
    }

    public interface IDocumentsUsageService
    {
        IList FindList(string selectFields, string where);
        void Create(DocumentsUsageDTO dto);
    }

    public interface IDocTypeService
    {
        IList FindList(string selectFields, string where);
        void Create(DocTypeDTO dto);
    }
}
