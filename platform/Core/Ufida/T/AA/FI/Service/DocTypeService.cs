/*
 * Lists AA_DocType rows by selected fields and condition and creates new ones, each call on a
 * fresh DTOPersister.
 */
using System.Collections;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.FI.Service
{
    /// <summary>凭证类别(AA_DocType)：按条件查询、新增；ID由本库给出</summary>
    public class DocTypeService : IDocTypeService
    {
        public IList FindList(string selectFields, string where)
        {
            return new DTOPersister().Search(new DocTypeDTO(), new OqlCommand(selectFields, where));
        }

        public void Create(DocTypeDTO dto)
        {
            // The caller's DTO loses any ID it came with before Create.
            dto.ID = null;
            new DTOPersister().Create(dto);
        }
    }
}
