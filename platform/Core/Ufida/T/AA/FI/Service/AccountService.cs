/*
 * Reads and creates AA_Account rows through DTOPersister; the one-argument FindList forwards to
 * the two-argument one with null selected fields.
 */
using System.Collections;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.FI.Service
{
    /// <summary>科目档案(AA_Account)：按条件查询、新增；ID由本库给出</summary>
    public class AccountService : IAccountService
    {
        public IList FindList(string selectFields, string where)
        {
            return new DTOPersister().Search(new AccountDTO(), new OqlCommand(selectFields, where));
        }

        public IList FindList(string where)
        {
            return FindList(null, where);
        }

        public void Create(AccountDTO dto)
        {
            // Clears any ID the caller set, on the caller's own DTO object, before handing it to
            // the persister.
            dto.ID = null;
            new DTOPersister().Create(dto);
        }
    }
}
