using System;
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
        private readonly Dictionary<string, object> dynamicFields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DTOStatus DTOStatus { get; set; }

        public ICollection<string> ChangedProperties { get { return changedProperties; } }

        protected void ToChanged(string propertyName, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue)) return;
            changedProperties.Add(propertyName);
            if (DTOStatus == DTOStatus.Unchanged) DTOStatus = DTOStatus.Modified;
        }

        public object GetDynamicFieldValue(string name)
        {
            object value;
            return dynamicFields.TryGetValue(name, out value) ? value : null;
        }

        public void SetDynamicFieldValue(string name, object value)
        {
            dynamicFields[name] = value;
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
