using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    public enum DTOStatus { New, Added = New, Unchanged, Modified, Deleted, Updated = Modified, Changed = Modified, Delete = Deleted, UnChanged = Unchanged,
        Update = Modified, Original = Unchanged, OUnchanged = Unchanged, UnModified = Unchanged, Add = New, Default = Unchanged, Fresh = Unchanged, ODeleted = Deleted, PersistentDeleted = Deleted, Fictitious, Valid = New, Destroy = Deleted, Modify = Modified }

    /// <summary>
    /// The base of the data carriers: each property setter reports its change through ToChanged, which
    /// keeps the names of the changed properties and marks an unchanged DTO modified.
    /// </summary>
    [Serializable]
    public class DTO
    {
        private readonly List<string> changedProperties = new List<string>();
        private object id;
        private string name, code, ts;
        private ArrayList dynamicPropertyKeys = new KeyList();
        private ArrayList dynamicPropertyValues = new ArrayList();

        public DTOStatus DTOStatus { get; set; }

        /// <summary>The same status, by the name the BE/BP code sets it before saving.</summary>
        public DTOStatus Status { get { return DTOStatus; } set { DTOStatus = value; } }

        public ICollection<string> ChangedProperties { get { return changedProperties; } }

        /// <summary>The same list of changed properties, as the DTOs' Clone copies it.</summary>
        public List<string> ChangedProperty { get { return changedProperties; } }

        /// <summary>While false, ToChanged records nothing (Clone fills a copy this way).</summary>
        public bool RecordChange { get; set; } = true;

        public object ID { get { return id; } set { ToChanged("ID", id, value); id = value; } }
        public string Name { get { return name; } set { ToChanged("Name", name, value); name = value; } }
        public string Code { get { return code; } set { ToChanged("Code", code, value); code = value; } }
        public string Ts { get { return ts; } set { ToChanged("Ts", ts, value); ts = value; } }

        /// <summary>When and by whom the row was last changed.</summary>
        public string DtoClassName { get { return GetType().Name; } }
        public string AliName { get { return GetType().Name; } }

        public DateTime? Updated { get; set; }
        public string UpdatedBy { get; set; }

        /// <summary>Whether a dynamic field set to null is kept (as a null value).</summary>
        public bool RecordDynamicNullValue { get; set; }

        protected void ToChanged(string propertyName, object oldValue, object newValue)
        {
            if (!RecordChange || Equals(oldValue, newValue)) return;
            Changed(propertyName);
        }

        private void Changed(string propertyName)
        {
            if (!changedProperties.Exists(p => string.Equals(p, propertyName, StringComparison.OrdinalIgnoreCase)))
                changedProperties.Add(propertyName);
            if (DTOStatus == DTOStatus.Unchanged) DTOStatus = DTOStatus.Modified;
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Copies the dynamic (user-defined) fields of another DTO.</summary>
        public void CopyDynamicPropsFromDto(DTO dto)
        {
            DynamicPropertyKeys = dto.DynamicPropertyKeys == null ? null : new KeyList(dto.DynamicPropertyKeys);
            DynamicPropertyValues = dto.DynamicPropertyValues == null ? null : new ArrayList(dto.DynamicPropertyValues);
        }

        /// <summary>Names of the user-defined (dynamic) fields; their values stand at the same index.</summary>
        public ArrayList DynamicPropertyKeys { get { return dynamicPropertyKeys; } set { dynamicPropertyKeys = value; } }

        public ArrayList DynamicPropertyValues { get { return dynamicPropertyValues; } set { dynamicPropertyValues = value; } }

        /// <summary>The dynamic fields' names, looked up (Contains) in any case, as GetDynamicFieldValue looks a field up.</summary>
        [Serializable]
        private class KeyList : ArrayList
        {
            public KeyList() { }

            public KeyList(ICollection keys) : base(keys) { }

            public override bool Contains(object item)
            {
                foreach (object key in this) if (key is string && item is string ? string.Equals((string)key, (string)item, StringComparison.OrdinalIgnoreCase) : Equals(key, item)) return true;
                return false;
            }
        }

        /// <summary>The value of the property of that name (any case), else of the dynamic field.</summary>
        public object GetFieldValue(string name)
        {
            System.Reflection.PropertyInfo p = GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            return p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(this, null) : GetDynamicFieldValue(name);
        }

        /// <summary>Sets the property of that name (a text value converted to a value-type property; recorded as changed, to be written), else the dynamic field.</summary>
        public void SetFieldValue(string name, object value)
        {
            System.Reflection.PropertyInfo p = GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            System.Type type = p == null ? null : System.Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            if (value is string && type != null && type.IsValueType) value = System.Convert.ChangeType(value, type);
            if (p != null && RecordChange) Changed(p.Name);
            if (p != null) p.SetValue(this, value, null); else SetDynamicFieldValue(name, value);
        }

        /// <summary>The index of the dynamic field of that name (any case, as a column's), else -1.</summary>
        private int DynamicIndex(string name)
        {
            for (int i = 0; i < dynamicPropertyKeys.Count; i++)
                if (string.Equals(dynamicPropertyKeys[i] as string, name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public void RemoveDynamicFieldValue(string name)
        {
            int i = DynamicIndex(name);
            if (i < 0) return;
            dynamicPropertyKeys.RemoveAt(i);
            dynamicPropertyValues.RemoveAt(i);
        }

        public object GetDynamicFieldValue(string name)
        {
            int i = DynamicIndex(name);
            return i < 0 ? null : dynamicPropertyValues[i];
        }

        public void SetDynamicFieldValue(string name, object value)
        {
            int i = DynamicIndex(name);
            if (i >= 0) { dynamicPropertyValues[i] = value; return; }
            dynamicPropertyKeys.Add(name);
            dynamicPropertyValues.Add(value);
        }
    }

    /// <summary>One item of an enumeration (its id, code and name).</summary>
    [Serializable, Table("eap_enum")]
    public partial class EnumItem
    {
        public string Id { get; set; }
        public string EnumId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
        public bool CustomUse { get; set; }

        public override string ToString() { return Name; }
    }
}

namespace Ufida.T.EAP.Domains
{
    using System.Collections.Generic;

    /// <summary>一个枚举（eap_enum 的一种 enumType）与它的项</summary>
    public partial class EnumObj
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<EnumItem> Items { get; set; } = new List<EnumItem>();

        public EnumItem this[int index] { get { return Items[index]; } }
    }
}
