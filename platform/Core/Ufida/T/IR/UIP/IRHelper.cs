using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.IR.UIP
{
    /// <summary>The IR pages' helper (not in the repo): an enum item by its enum and code.</summary>
    public static class IRHelper
    {
        public static EnumItem GetEnumItem(string enumName, string itemCode) { return ServiceFactory.getService<IEnumService>().GetEnumItembyCode(enumName, itemCode); }
    }
}
