using System.Linq;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.Domains
{
    /// <summary>The table a DTO is stored in (by the DTO, or by the DTO class name).</summary>
    public static class ORM
    {
        public static string getTableName(DTO dto) { return TableAttribute.Of(dto.GetType()); }

        public static string getTableName(string dtoName)
        {
            System.Type type = ServiceFactory.ProgramTypes().FirstOrDefault(t => t.Name == dtoName && typeof(DTO).IsAssignableFrom(t));
            return type != null ? TableAttribute.Of(type) : TableAttribute.Tables.ContainsKey(dtoName) ? TableAttribute.Tables[dtoName] : dtoName.EndsWith("DTO") ? dtoName.Substring(0, dtoName.Length - 3) : dtoName;
        }

        public static DTOInfo getDTOInfoByName(string dtoName, bool includeDetail = false)
        {
            return new DTOInfo { Name = dtoName, TableName = TableAttribute.Tables.TryGetValue(dtoName, out string t) ? t : null };
        }

        public static DTOInfo getDTOInfo(string id) { return getDTOInfoByName(id); }

        public static DTOPropertyInfo getDTOPropertyInfo(DTOInfo dtoInfo, string fieldName) { return new DTOPropertyInfo { Id = "0", Name = fieldName }; }
    }
}
