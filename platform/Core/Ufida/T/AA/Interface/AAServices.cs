/*
 * Declares service contracts across several namespaces: units (fetch by ID, list, table, create),
 * business types (fetch by ID, list), BOM depth queries, and price strategy lookups of retail
 * price and of vendor and customer inventory entries with or without a unit. It also declares a
 * truck fetch by ID. BusiTypeService implements IBusiTypeService.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;

namespace Ufida.T.AA.Interface
{
    public interface IUnitService
    {
        UnitDTO FindById(object id);
        IList FindList(string where);
        UFTable FindTable(string where);
        IList FindList(string selectFields, string where);
        void Create(UnitDTO dto);
    }

    public interface IBusiTypeService
    {
        BusiTypeDTO FindById(object id);
        IList FindList(string where);
    }
}

namespace Ufida.T.AA.Interface.BOM
{
    public interface IBOMService
    {
        int GetBOMDepth(object bomId);
        int GetBomDepthWithoutPhantom(object bomId, bool isNeedAudit);
    }
}

namespace Ufida.T.AA.Interface.PriceStrategy
{
    using Ufida.T.AA.DTO.PriceStrategy;

    public interface IPriceStrategyService
    {
        decimal? GetInventoryRetailPrice(object idInventory, object idUnit);
        VendorInventoryPriceDTO GetVendorInventoryCode(string vendorId, string inventoryId);
        /// <summary>
        /// Overload of the two-argument lookup that adds a unit ID. The vendor lookups take string
        /// IDs, while the customer ones take object.
        /// </summary>
        VendorInventoryPriceDTO GetVendorInventoryCode(string vendorId, string inventoryId, string unitId);
        VendorInventoryPriceDTO FindVendorInventoryById(string id);
        CustomerInventoryPriceDTO GetCustomerInventoryCode(object customerId, object inventoryId);
        CustomerInventoryPriceDTO GetCustomerInventoryCode(object customerId, object inventoryId, object unitId);
    }
}

namespace Ufida.T.AA.Interface
{
    /// <summary>车辆档案</summary>
    public interface ITruckService
    {
        TruckDTO FindById(object id);
    }
}
