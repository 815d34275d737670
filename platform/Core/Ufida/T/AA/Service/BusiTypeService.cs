/*
 * Fetches a business type by ID through DTOPersister.SearchByID, casting the result, and lists
 * business types by condition with null selected fields.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Service
{
    /// <summary>业务类型(aa_busitype)：按ID取、按条件查询</summary>
    public class BusiTypeService : IBusiTypeService
    {
        public BusiTypeDTO FindById(object id) { return (BusiTypeDTO)new DTOPersister().SearchByID(new BusiTypeDTO(), id); }
        public IList FindList(string where) { return new DTOPersister().Search(new BusiTypeDTO(), new OqlCommand(null, where)); }
    }
}
