/*
 * Inventory contract: fetch by ID, list by condition or by selected fields and condition, list
 * bar-code DTOs by condition, and create.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IInventoryService
    {
        InventoryDTO FindById(object id);
        System.Collections.IList FindList(string whereOql);
        System.Collections.IList FindInventoryBarCodeDTO(string where);
        System.Collections.IList FindList(string selectFields, string where);
        void Create(InventoryDTO dto);
    }
}
