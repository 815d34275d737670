using System.Collections;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Entity
{
    /// <summary>What a service asks of an entity's BP.</summary>
    public interface IBusinessEntityBp<T> where T : DTO
    {
        T GetInstance(object args);
        void Create(T dto);
        void Update(T dto);
        void Delete(T dto);
        T FindById(object id);
        IList FindList(string selectedFields, string whereOql);
        UFTable FindTable(string selectedFields, string whereOql);
        UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields);
    }

    /// <summary>The base of an entity's business process: hands each step to its BE.</summary>
    public class BusinessEntityBpBase<BE, T> : IBusinessEntityBp<T> where BE : BusinessEntityTemplate<T>, new() where T : DTO, new()
    {
        private BE be;

        protected BE Be { get { return be ?? (be = new BE()); } }

        protected Ufida.T.EAP.DataStruct.Context.UserInfo UserInfo { get { return Ufida.T.EAP.DataStruct.Context.TPContext.Current.User; } }

        /// <summary>The business context of the call (the current user).</summary>
        protected Ufida.T.BAP.Base.BusinessContext BusinessContext { get { return Ufida.T.BAP.Base.BusinessContext.Current; } }

        /// <summary>A new DTO for the card: its BE's (status New, with the BE's defaults).</summary>
        public virtual T GetInstance(object args)
        {
            return Be.GetInstance(args);
        }

        public virtual void Create(T dto) { Be.Create(dto); }

        public virtual void Update(T dto) { Be.Update(dto); }

        public virtual void Delete(T dto) { Be.Delete(dto); }

        public virtual T FindById(object id) { return Be.FindById(id); }

        public virtual T FindByIdNoAuth(object id) { return Be.FindByIdNoAuth(id); }

        public virtual IList FindList(string selectedFields, string whereOql) { return Be.FindList(selectedFields, whereOql); }

        public virtual UFTable FindTable(string selectedFields, string whereOql) { return Be.FindTable(selectedFields, whereOql); }

        /// <summary>Whether the user may see the row (no data permission is set up here: yes).</summary>
        protected bool IsAuthById(object id) { return true; }

        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            return Be.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
    }

    /// <summary>The base of an entity's service: hands each call to its BP.</summary>
    public class BusinessEntityServiceBase<BP, T> where BP : IBusinessEntityBp<T>, new() where T : DTO
    {
        private BP bp;

        protected BP Bp { get { return bp == null ? (bp = new BP()) : bp; } }

        public virtual T GetInstance(object args) { return Bp.GetInstance(args); }

        public virtual void Create(T dto) { Bp.Create(dto); }

        /// <summary>The BP gets the stored copy (read by the ID before the save) as "__old_dto__", unless the caller gave one; the saved DTO is handed back without it.</summary>
        public virtual void Update(T dto)
        {
            bool given = dto.GetDynamicFieldValue("__old_dto__") != null;
            if (!given) dto.SetDynamicFieldValue("__old_dto__", Bp.FindById(dto.ID));
            Bp.Update(dto);
            if (!given) dto.RemoveDynamicFieldValue("__old_dto__");
        }

        public virtual void Delete(T dto) { Bp.Delete(dto); }

        public virtual T FindById(object id) { return Bp.FindById(id); }

        public virtual IList FindList(string selectedFields, string whereOql) { return Bp.FindList(selectedFields, whereOql); }

        public virtual UFTable FindTable(string selectedFields, string whereOql) { return Bp.FindTable(selectedFields, whereOql); }

        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            return Bp.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
    }

    /// <summary>The calls of an entity's service interface (the ME.Interface ones derive from it).</summary>
    public interface IBusinessEntityService<T> where T : DTO
    {
        T GetInstance(object args);
        void Create(T dto);
        void Update(T dto);
        void Delete(T dto);
        T FindById(object id);
        IList FindList(string selectedFields, string whereOql);
    }
}
