using System.Collections;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Entity
{
    /// <summary>
    /// The base of an entity's BE over its DTO: stores the DTO in its table through NewDTOPersister.
    /// The public Create/Update/Delete(dto) keep the DTO in DTO and call the protected steps, which a BE overrides.
    /// </summary>
    public class BusinessEntityTemplate<T> where T : DTO, new()
    {
        protected T DTO { get; set; }

        public void SetDTO(T dto) { DTO = dto; }

        protected UserInfo UserInfo { get { return TPContext.Current.User; } }

        /// <summary>The business context of the call (the current user).</summary>
        protected Ufida.T.BAP.Base.BusinessContext BusinessContext { get { return Ufida.T.BAP.Base.BusinessContext.Current; } }

        protected NewDTOPersister Persister { get { return new NewDTOPersister(); } }

        /// <summary>A new DTO (status New) with the BE's defaults.</summary>
        public virtual T GetInstance(object args)
        {
            DTO = new T { DTOStatus = DTOStatus.New };
            OnSetDefaultValue();
            return DTO;
        }

        public virtual T Create(T dto)
        {
            DTO = dto;
            OnCreating();
            Create();
            OnCreated();
            return dto;
        }

        public virtual T Update(T dto)
        {
            DTO = dto;
            OnUpdating();
            Update();
            OnUpdated();
            return dto;
        }

        public virtual void Delete(T dto)
        {
            DTO = dto;
            OnDeleting();
            Delete();
            OnDeleted();
        }

        protected virtual void Create() { Persister.SaveMultilayer(DTO); }

        /// <summary>Writes the changed head and each detail by its state: a new one inserted, a changed one updated, a deleted one removed.</summary>
        protected virtual void Update()
        {
            DTO.DTOStatus = DTOStatus.Modified;
            Persister.SaveMultilayer(DTO, new OqlCommand { CheckExist = true });
        }

        protected virtual void Delete() { Persister.Delete(DTO); }

        /// <summary>The checks before a save (a BE's Create/Update step calls it).</summary>
        protected virtual void Validate() { }

        protected virtual void OnSetDefaultValue() { }

        protected virtual void OnCreating() { }

        protected virtual void OnCreated() { }

        protected virtual void OnUpdating() { }

        protected virtual void OnUpdated() { }

        protected virtual void OnDeleting() { }

        protected virtual void OnDeleted() { }

        public virtual T FindById(object id)
        {
            return (T)Persister.SearchByID(new T(), id, new OqlCommand { StandardLevel = 2, IncludeAssociation = true, IncludeDetail = true, WithDetailData = true });
        }

        public virtual T FindByIdNoAuth(object id) { return FindById(id); }

        public virtual IList Find(string whereOql)
        {
            return Persister.Search(new T(), new OqlCommand(null, whereOql) { StandardLevel = 2 });
        }

        public virtual UFTable FindTable(string selectedFields, string whereOql)
        {
            return Persister.SearchTable(new T(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
        }

        /// <summary>The DTOs with the selected fields (property paths, "Member.{ID,Code}") where the OQL holds.</summary>
        public virtual IList FindList(string selectedFields, string whereOql)
        {
            return Persister.Search(new T(), new OqlCommand(null, whereOql) { OPathStr = selectedFields, StandardLevel = 2 }).Cast<T>().ToList();
        }

        protected object FindValue(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        /// <summary>Page currentPage (from 1) of the DTO's rows with the selected fields.</summary>
        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            return Persister.SearchTablePage(out totalCount, out totalPage, currentPage - 1, pageSize, new T(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
        }
    }
}
