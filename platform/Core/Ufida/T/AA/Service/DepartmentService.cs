using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Service
{
    /// <summary>部门档案(AA_Department)：按条件查询、按ID取、新增；ID由本库给出</summary>
    public class DepartmentService : IDepartmentService
    {
        public IList FindList(string selectFields, string where)
        {
            return new DTOPersister().Search(new DepartmentDTO(), new OqlCommand(selectFields, where));
        }

        public IList FindList(string where)
        {
            return FindList(null, where);
        }

        public DepartmentDTO FindById(object id)
        {
            return (DepartmentDTO)new DTOPersister().SearchByID(new DepartmentDTO(), id);
        }

        public DepartmentDTO FindByIdNoAuth(object id)
        {
            return FindById(id);
        }

        public void Create(DepartmentDTO dto)
        {
            dto.ID = null;
            new DTOPersister().Create(dto);
        }
    }
}
