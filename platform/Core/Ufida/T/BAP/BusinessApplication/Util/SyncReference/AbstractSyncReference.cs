using System;
using System.Collections.Generic;
using System.Reflection;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Util.SyncReference
{
    /// <summary>The base of a voucher's reference sync: loads each referenced DTO by the id its DTO holds.</summary>
    public class AbstractSyncReference : ISyncReference
    {
        public virtual void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail) { }

        public virtual void SyncReferenceProperty(IList<DTO> dtoList) { }

        protected bool NeedSyncReference(DTO newDTO)
        {
            object fromBatch = newDTO == null ? null : newDTO.GetDynamicFieldValue("FromBatch");
            return !(fromBatch is bool && (bool)fromBatch);
        }

        /// <summary>Sets property propertyName of each DTO to the refDTO-typed row whose id its property idField holds.</summary>
        public void SyncReferenceProperty(IList<DTO> dtoList, DTO refDTO, string idField, string propertyName, string selectFields)
        {
            NewDTOPersister persister = new NewDTOPersister();
            foreach (DTO dto in dtoList)
            {
                if (dto == null) continue;
                PropertyInfo id = Find(dto, idField), target = Find(dto, propertyName);
                object value = id == null ? null : id.GetValue(dto, null);
                if (value == null || target == null || !target.CanWrite) continue;
                target.SetValue(dto, persister.SearchByID((DTO)Activator.CreateInstance(refDTO.GetType()), value), null);
            }
        }

        /// <summary>The ids as quoted, comma-joined lists of at most count ids each (for "in (...)").</summary>
        protected IList<string> GetIdSqlList(System.Collections.IList ids, int count)
        {
            List<string> lists = new List<string>();
            List<string> part = new List<string>();
            foreach (object id in ids)
            {
                if (id == null) continue;
                part.Add("'" + id.ToString().Replace("'", "''") + "'");
                if (part.Count == count) { lists.Add(string.Join(",", part)); part.Clear(); }
            }
            if (part.Count > 0) lists.Add(string.Join(",", part));
            return lists;
        }

        private static PropertyInfo Find(DTO dto, string name)
        {
            return dto.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }
    }
}
