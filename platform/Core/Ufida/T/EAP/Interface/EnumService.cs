using System;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    /// <summary>The enumerations of the account, read from its table eap_enum (id, enumType, code, name); an item not there is an empty item with the id or code asked for.</summary>
    public class EnumService : IEnumService
    {
        public EnumItem getEnumItem(string id)
        {
            return Find("id=@p0", id) ?? new EnumItem { Id = id };
        }

        public EnumItem getEnumValue(string enumType, string code)
        {
            return Find("enumType=@p0 and code=@p1", enumType, code) ?? new EnumItem { Code = code };
        }

        public EnumItem GetEnumItembyCode(string enumType, string code)
        {
            return getEnumValue(enumType, code);
        }

        public System.Collections.Generic.List<EnumItem> getEnumValuesByName(string enumName)
        {
            System.Collections.Generic.List<EnumItem> items = new System.Collections.Generic.List<EnumItem>();
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select id,code,name from eap_enum where enumType=@p0", new SqlParameter("@p0", enumName)).Rows)
                items.Add(new EnumItem { Id = Convert.ToString(row["id"]), Code = Convert.ToString(row["code"]), Name = Convert.ToString(row["name"]) });
            return items;
        }

        private static EnumItem Find(string where, params string[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select id,code,name from eap_enum where " + where, ps);
            if (table.Rows.Count == 0) return null;
            DataRow row = table.Rows[0];
            return new EnumItem { Id = Convert.ToString(row["id"]), Code = Convert.ToString(row["code"]), Name = Convert.ToString(row["name"]) };
        }
    }
}
