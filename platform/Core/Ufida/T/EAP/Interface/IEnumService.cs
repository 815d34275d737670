using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem getEnumItem(string id);
        EnumItem getEnumValue(string enumName, string code);
        List<EnumItem> getEnumValuesByName(string enumName);

        EnumItem GetEnumItembyCode(string enumName, string code);

        EnumInfo getEnumByName(string enumName);
    }

    /// <summary>An enum and its items.</summary>
    public class EnumInfo
    {
        public string Name { get; set; }
        public List<EnumItem> Items { get; set; } = new List<EnumItem>();
    }
}
