/*
 * Base for report entities filled from DataRows by reflection. The constructor blanks every
 * writable string property. ToSetDataRow walks from the concrete type up to this base and matches
 * each public property to a column by its own name, or else by its ReportColumn attribute. ToType
 * then converts the value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Ufida.T.EAP.Domains;

namespace Ufida.T.TUFO.FormReport.DTO
{
    /// <summary>
    /// 报表实体基类：文本属性初始为空串；ToSetDataRow 按列名（不分大小写）把一行的值填入同名的可写属性。
    /// </summary>
    [Serializable]
    public abstract class ReportAbstractDTO : Ufida.T.EAP.Domains.DTO
    {
        protected ReportAbstractDTO()
        {
            // Runs after any subclass property initializers but before the subclass constructor
            // body, so a string initializer set in a subclass is replaced with the empty string.
            foreach (PropertyInfo p in GetType().GetProperties())
            {
                if (p.CanWrite && p.PropertyType == typeof(string)) p.SetValue(this, string.Empty, null);
            }
        }

        public void ToSetDataRow(DataRow row)
        {
            // 子类以 new 另写的同名属性（其库自己的枚举）优先，基类的同名属性不再填
            HashSet<string> done = new HashSet<string>();
            // Stops before reaching this base, so properties declared here or on the platform DTO
            // are never filled from the row.
            for (Type t = GetType(); t != typeof(ReportAbstractDTO); t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // The name set is case-sensitive, although the column lookup below is not.
                    if (!done.Add(p.Name)) continue;
                    ReportColumnAttribute other = (ReportColumnAttribute)Attribute.GetCustomAttribute(p, typeof(ReportColumnAttribute));
                    // A column named after the property beats the attribute. Example:
                    // ReportBasicDTO.ReportID reads ID only when the row has no ReportID column.
                    string column = row.Table.Columns.Contains(p.Name) || other == null ? p.Name : other.Name;
                    // Read-only properties, absent columns and DBNull leave the property
                    // untouched, so strings stay empty.
                    if (!p.CanWrite || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value) continue;
                    p.SetValue(this, ToType(row[column], p.PropertyType), null);
                }
            }
        }

        public void SetDataRow(DataRow row)
        {
            ToSetDataRow(row);
        }

        private static object ToType(object value, Type type)
        {
            // Nullable targets use their underlying type, so int? converts like int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // An empty string for a value type gives its default; for example, "" into int gives
            // 0, and into an enum gives its 0 member.
            if ("".Equals(value) && type.IsValueType) return Activator.CreateInstance(type);
            // Names match ignoring case and numbers go through Convert.ToInt32, so "report" or 0
            // both give ReportFlagDTO.Report.
            if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt32(value));
            // Only "1" or "true" in any case give true; every other string gives false.
            if (type == typeof(bool) && value is string) return (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(Guid)) return new Guid(value.ToString());
            // Values already of the target type, or any value for an object target, pass
            // unchanged; everything else goes through Convert.ChangeType.
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, type);
        }
    }

    /// <summary>The column a property reads when the row has no column of its own name (e.g. TypeID from ID).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportColumnAttribute : Attribute
    {
        public ReportColumnAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }
}
