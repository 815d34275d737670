using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.Base
{
    /// <summary>The table a DTO is stored in.</summary>
    public static class ORM
    {
        public static string getTableName(DTO dto) { return TableAttribute.Of(dto.GetType()); }
    }
}
