using System;
using System.Reflection;

namespace Ufida.T.EAP.Domains
{
    public static class Util
    {
        /// <summary>The property a field backs: the field's name without leading '_' or "m_", any case.</summary>
        public static PropertyInfo GetPropertyInfoByFieldInfo(Type type, FieldInfo field)
        {
            string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name.TrimStart('_');
            return type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }
    }
}
