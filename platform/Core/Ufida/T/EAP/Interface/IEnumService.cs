using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    /// <summary>枚举服务。</summary>
    public interface IEnumService
    {
        EnumItem getEnumValue(string enumName, string code);
        List<EnumItem> getEnumValuesByName(string enumName);
    }
}
