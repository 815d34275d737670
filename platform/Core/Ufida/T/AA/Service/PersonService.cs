/*
 * Wraps DTOPersister for person records: lookup by ID, searches that return a list or a UFTable,
 * creation and update. FindByIdNoAuth makes the same call as FindById, and the one-argument
 * FindList passes null select fields. Create clears the ID before saving, while UpdateForCallback
 * saves the DTO as it is given.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Service
{
    /// <summary>人员档案(AA_Person)：按ID取（其部门、岗位）、按条件查询（所选列或表）、新增（目标账套自己的ID）、修改。</summary>
    public class PersonService : IPersonService
    {
        public PersonDTO FindById(object id)
        {
            return (PersonDTO)new DTOPersister().SearchByID(new PersonDTO(), id);
        }

        public PersonDTO FindByIdNoAuth(object id) { return FindById(id); }
        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public UFTable FindTable(string where) { return new DTOPersister().SearchTable(new PersonDTO(), new OqlCommand(null, where)); }
        public IList FindList(string selectedFields, string whereOql) { return new DTOPersister().Search(new PersonDTO(), new OqlCommand(selectedFields, whereOql)); }
        public void Create(PersonDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
        public void UpdateForCallback(PersonDTO dto) { new DTOPersister().Update(dto); }
    }
}
