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

        /// <summary>The listed properties (values of fieldsInfo, comma lists) of the DTOs filled by their Id fields.</summary>
        public virtual void SyncReferenceProperty(IList<DTO> dtoList, Dictionary<string, string> fieldsInfo)
        {
            if (dtoList == null || dtoList.Count == 0) return;
            foreach (string props in fieldsInfo.Values)
                foreach (string prop in props.Split(','))
                {
                    PropertyInfo p = Find(dtoList[0], prop);
                    if (p != null && typeof(DTO).IsAssignableFrom(p.PropertyType)) SyncReferenceProperty(dtoList, (DTO)Activator.CreateInstance(p.PropertyType), "Id" + prop, prop, null);
                }
        }

        protected bool NeedSyncReference(DTO newDTO)
        {
            object fromBatch = newDTO == null ? null : newDTO.GetDynamicFieldValue("FromBatch");
            return !(fromBatch is bool && (bool)fromBatch);
        }

        /// <summary>Each batch's id fields and properties (comma lists, same order) filled with refDTO-typed rows.</summary>
        public void SyncReferenceProperty(IList<BAPSyncDataStruct> syncDataList, DTO refDTO, string selectFields)
        {
            foreach (BAPSyncDataStruct data in syncDataList)
            {
                string[] ids = data.IdFields.Split(','), props = data.Properties.Split(',');
                for (int i = 0; i < ids.Length && i < props.Length; i++) SyncReferenceProperty(data.DtoList, refDTO, ids[i], props[i], selectFields);
            }
        }

        /// <summary>The inventories' unit prices (AA_InventoryUnitPrice) set on each inventory.</summary>
        public void SyncInvUnitPriceProperty(IList<DTO> inventories)
        {
            NewDTOPersister persister = new NewDTOPersister();
            foreach (DTO dto in inventories)
            {
                Ufida.T.AA.DTO.InventoryDTO inv = dto as Ufida.T.AA.DTO.InventoryDTO;
                if (inv == null || inv.ID == null) continue;
                List<Ufida.T.AA.DTO.InvUnitPriceDTO> prices = new List<Ufida.T.AA.DTO.InvUnitPriceDTO>();
                foreach (Ufida.T.AA.DTO.InvUnitPriceDTO price in persister.Search(new Ufida.T.AA.DTO.InvUnitPriceDTO(), new OqlCommand(null, "idinventory='" + inv.ID.ToString().Replace("'", "''") + "'"))) prices.Add(price);
                inv.InvUnitPriceDTOs = prices;
            }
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

        protected IList<string> GetIdSqlList(System.Collections.IList ids, int count) { return Util.SyncReferenceHelper.GetIdSqlList(ids, count); }

        private static PropertyInfo Find(DTO dto, string name)
        {
            return dto.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }
    }

    /// <summary>One batch of a reference sync: the DTOs, their id fields and the properties to fill.</summary>
    public class BAPSyncDataStruct
    {
        public IList<DTO> DtoList { get; private set; }
        public string IdFields { get; private set; }
        public string Properties { get; private set; }

        public BAPSyncDataStruct(IList<DTO> dtoList, string idFields, string properties)
        {
            DtoList = dtoList;
            IdFields = idFields;
            Properties = properties;
        }
    }
}
