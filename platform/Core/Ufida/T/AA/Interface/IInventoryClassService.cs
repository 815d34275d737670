using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IInventoryClassService
    {
        InventoryClassDTO FindById(object id);
    }
}
