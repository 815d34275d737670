using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem getEnumItem(string id);
        EnumItem getEnumValue(string enumName, string code);
        List<EnumItem> getEnumValuesByName(string enumName);
    }
}
