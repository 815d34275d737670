using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.Domains
{
    /// <summary>The table a DTO is stored in (by the DTO, or by the DTO class name); a DTO's metadata (eap_DTO, eap_DTOProperty).</summary>
    public static class ORM
    {
        public static string getTableName(DTO dto) { return TableAttribute.Of(dto.GetType()); }

        public static string getTableName(string dtoName)
        {
            System.Type type = ServiceFactory.ProgramTypes().FirstOrDefault(t => t.Name == dtoName && typeof(DTO).IsAssignableFrom(t));
            return type != null ? TableAttribute.Of(type) : TableAttribute.Tables.ContainsKey(dtoName) ? TableAttribute.Tables[dtoName] : dtoName.EndsWith("DTO") ? dtoName.Substring(0, dtoName.Length - 3) : dtoName;
        }

        /// <summary>The DTO's row of eap_DTO with its properties (eap_DTOProperty); a DTO not described there: its table by the DTO class.</summary>
        public static DTOInfo getDTOInfoByName(string dtoName, bool includeDetail = false)
        {
            DBSession db = DBSessionFactory.getDBSession();
            DataTable dto = db.findDataTable("select id, TableName from eap_DTO where Name = @name", new SqlParameter("@name", dtoName));
            if (dto.Rows.Count == 0) return new DTOInfo { Name = dtoName, TableName = TableAttribute.Tables.TryGetValue(dtoName, out string t) ? t : null };
            DTOInfo info = new DTOInfo { Name = dtoName, TableName = dto.Rows[0]["TableName"].ToString() };
            foreach (DataRow r in db.findDataTable("select id, Name, Type from eap_DTOProperty where idDTO = @id", new SqlParameter("@id", dto.Rows[0]["id"])).Rows)
            {
                string type = r["Type"].ToString().ToLower();
                info.Properties.Add(new DTOPropertyInfo { Id = r["id"].ToString(), Name = r["Name"].ToString(), Type = type == "dtocollection" ? FieldType.DTOArray : Enum.TryParse(type, true, out FieldType f) ? f : FieldType.String });
            }
            return info;
        }

        public static DTOInfo getDTOInfo(string id) { return getDTOInfoByName(id); }

        /// <summary>The property of that name, null when the DTO has none.</summary>
        public static DTOPropertyInfo getDTOPropertyInfo(DTOInfo dtoInfo, string fieldName) { return dtoInfo.Properties.Find(p => string.Equals(p.Name, fieldName, StringComparison.OrdinalIgnoreCase)); }
    }
}
