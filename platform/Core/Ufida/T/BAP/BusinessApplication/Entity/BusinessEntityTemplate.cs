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

        protected UserInfo UserInfo { get { return TPContext.Current.User; } }

        protected NewDTOPersister Persister { get { return new NewDTOPersister(); } }

        public virtual T Create(T dto)
        {
            DTO = dto;
            Create();
            OnCreated();
            return dto;
        }

        public virtual T Update(T dto)
        {
            DTO = dto;
            Update();
            OnUpdated();
            return dto;
        }

        public virtual void Delete(T dto)
        {
            DTO = dto;
            Delete();
        }

        protected virtual void Create() { Persister.SaveMultilayer(DTO); }

        protected virtual void Update() { Persister.Update(DTO); }

        protected virtual void Delete() { Persister.Delete(DTO); }

        /// <summary>The checks before a save (a BE's Create/Update step calls it).</summary>
        protected virtual void Validate() { }

        protected virtual void OnCreated() { }

        protected virtual void OnUpdated() { }

        public virtual T FindById(object id)
        {
            return (T)Persister.SearchByID(new T(), id, new OqlCommand { StandardLevel = 2 });
        }

        public virtual T FindByIdNoAuth(object id) { return FindById(id); }

        public virtual IList Find(string whereOql)
        {
            return Persister.Search(new T(), new OqlCommand(null, whereOql) { StandardLevel = 2 });
        }

        public virtual UFTable FindTable(string selectedFields, string whereOql)
        {
            return Persister.SearchTable(new T(), new OqlCommand(selectedFields, whereOql));
        }

        public virtual IList FindList(string selectedFields, string whereOql)
        {
            return Persister.Search(new T(), new OqlCommand(selectedFields, whereOql) { StandardLevel = 2 }).Cast<T>().ToList();
        }

        protected object FindValue(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        /// <summary>Page currentPage (from 1) of the DTO's rows with the selected fields.</summary>
        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            return Persister.SearchTablePage(out totalCount, out totalPage, currentPage - 1, pageSize, new T(), new OqlCommand(selectedFields, whereOql));
        }
    }
}
