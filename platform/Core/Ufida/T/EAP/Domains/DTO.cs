using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    public enum DTOStatus { New, Unchanged, Modified, Deleted }

    /// <summary>
    /// The base of the data carriers: each property setter reports its change through ToChanged, which
    /// keeps the names of the changed properties and marks an unchanged DTO modified.
    /// </summary>
    [Serializable]
    public class DTO
    {
        private readonly HashSet<string> changedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private ArrayList dynamicPropertyKeys = new ArrayList();
        private ArrayList dynamicPropertyValues = new ArrayList();

        public DTOStatus DTOStatus { get; set; }

        public ICollection<string> ChangedProperties { get { return changedProperties; } }

        protected void ToChanged(string propertyName, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue)) return;
            changedProperties.Add(propertyName);
            if (DTOStatus == DTOStatus.Unchanged) DTOStatus = DTOStatus.Modified;
        }

        /// <summary>Names of the user-defined (dynamic) fields; their values stand at the same index.</summary>
        public ArrayList DynamicPropertyKeys { get { return dynamicPropertyKeys; } set { dynamicPropertyKeys = value; } }

        public ArrayList DynamicPropertyValues { get { return dynamicPropertyValues; } set { dynamicPropertyValues = value; } }

        public object GetDynamicFieldValue(string name)
        {
            int i = dynamicPropertyKeys.IndexOf(name);
            return i < 0 ? null : dynamicPropertyValues[i];
        }

        public void SetDynamicFieldValue(string name, object value)
        {
            int i = dynamicPropertyKeys.IndexOf(name);
            if (i >= 0) { dynamicPropertyValues[i] = value; return; }
            dynamicPropertyKeys.Add(name);
            dynamicPropertyValues.Add(value);
        }
    }

    /// <summary>One item of an enumeration (its id, code and name).</summary>
    [Serializable]
    public class EnumItem
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }

        public override string ToString() { return Name; }
    }
}
