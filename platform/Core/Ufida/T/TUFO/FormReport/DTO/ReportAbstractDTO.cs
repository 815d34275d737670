using System;
using System.Data;
using System.Reflection;
using Ufida.T.EAP.Domains;

namespace Ufida.T.TUFO.FormReport.DTO
{
    /// <summary>
    /// 报表实体基类：ToSetDataRow 按列名（不分大小写）把一行的值填入同名的可写属性。
    /// </summary>
    [Serializable]
    public abstract class ReportAbstractDTO : Ufida.T.EAP.Domains.DTO
    {
        public void ToSetDataRow(DataRow row)
        {
            for (Type t = GetType(); t != typeof(ReportAbstractDTO); t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase))
                {
                    if (!p.CanWrite || !row.Table.Columns.Contains(p.Name) || row[p.Name] == DBNull.Value) continue;
                    p.SetValue(this, ToType(row[p.Name], p.PropertyType), null);
                }
            }
        }

        public void SetDataRow(DataRow row)
        {
            ToSetDataRow(row);
        }

        internal static object ToType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if ("".Equals(value) && type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt32(value));
            if (type == typeof(bool) && value is string) return (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(Guid)) return new Guid(value.ToString());
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, type);
        }
    }
}
