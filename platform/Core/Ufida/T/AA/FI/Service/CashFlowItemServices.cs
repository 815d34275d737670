/*
 * Implements the cash-flow item class and item contracts over DTOPersister. Both services clear
 * the DTO's ID before Create, and every call builds a new persister.
 */
using System.Collections;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.FI.Service
{
    /// <summary>现金流量项目分类(AA_CashFlowItemClass)：按条件查询、新增；ID由本库给出</summary>
    public class CashFlowItemClassService : ICashFlowItemClassService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new CashFlowItemClassDTO(), new OqlCommand(selectFields, where)); }
        public void Create(CashFlowItemClassDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
    }

    /// <summary>现金流量项目(AA_CashFlowItem)：按条件查询、取第一个、新增；ID由本库给出</summary>
    public class CashFlowItemService : ICashFlowItemService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new CashFlowItemDTO(), new OqlCommand(selectFields, where)); }
        public void Create(CashFlowItemDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }

        /// <summary>
        /// Passes the caller's dto and where to DTOPersister.GetFirst with null selected fields,
        /// putting depth into the command's StandardLevel; count is whatever GetFirst passes back.
        /// </summary>
        public object FindFirst(out int count, CashFlowItemDTO dto, string where, int depth)
        {
            return new DTOPersister().GetFirst(out count, dto, new OqlCommand(null, where) { StandardLevel = depth });
        }
    }
}
