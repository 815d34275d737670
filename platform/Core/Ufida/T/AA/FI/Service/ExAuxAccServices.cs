/*
 * Implements the expense item, income and document usage contracts over DTOPersister with one
 * shared pattern. FindList searches by an OqlCommand built from the selected fields and the
 * condition. Create clears the DTO's ID and then creates it. Only the expense item service has the
 * one-argument FindList.
 */
using System.Collections;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Domains;

// 同步工具(042)取数、新增的扩展辅助项：费用项目、收支项目、单据用途；按条件查询、新增(ID由本库给出)
namespace Ufida.T.AA.FI.Service
{
    /// <summary>费用项目(AA_ExpenseItem)</summary>
    public class ExpenseItemService : IExpenseItemService
    {
        /// <summary>
        /// Forwards whereOql as the where argument with null selected fields, so both overloads
        /// share one search path.
        /// </summary>
        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new ExpenseItemDTO(), new OqlCommand(selectFields, where)); }
        public void Create(ExpenseItemDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
    }

    /// <summary>收支项目(AA_Income)</summary>
    public class IncomeService : IIncomeService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new IncomeDTO(), new OqlCommand(selectFields, where)); }
        public void Create(IncomeDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
    }

    /// <summary>单据用途(AA_DocumentsUsage)</summary>
    public class DocumentsUsageService : IDocumentsUsageService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new DocumentsUsageDTO(), new OqlCommand(selectFields, where)); }
        public void Create(DocumentsUsageDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
    }
}
