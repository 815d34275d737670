/*
 * Inventory class contract: fetch by ID, list by condition or by selected fields and condition,
 * and create.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IInventoryClassService
    {
        InventoryClassDTO FindById(object id);
        System.Collections.IList FindList(string whereOql);
        System.Collections.IList FindList(string selectFields, string where);
        void Create(InventoryClassDTO dto);
    }
}
