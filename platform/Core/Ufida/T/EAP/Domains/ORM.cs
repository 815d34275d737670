
namespace Ufida.T.EAP.Domains
{
    /// <summary>The table a DTO is stored in.</summary>
    public static class ORM
    {
        public static string getTableName(DTO dto) { return TableAttribute.Of(dto.GetType()); }

        /// <summary>The table of the DTO class of that name (a loaded type whose name it is).</summary>
        public static string getTableName(string dtoName)
        {
            foreach (System.Reflection.Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                System.Type t = null;
                try { t = System.Array.Find(a.GetTypes(), x => x.Name == dtoName && typeof(DTO).IsAssignableFrom(x)); } catch (System.Reflection.ReflectionTypeLoadException) { }
                if (t != null) return TableAttribute.Of(t);
            }
            return dtoName;
        }
    }
}
