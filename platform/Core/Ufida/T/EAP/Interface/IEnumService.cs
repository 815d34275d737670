using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem getEnumItem(string id);
    }
}
