/*
 * Answers retail-price lookups from AA_InventoryPrice. Every vendor and customer inventory-code
 * question goes to the standIn object made by ServiceStandIn.Create. GetInventoryRetailPrice runs
 * one parameterized scalar query on the inventory and unit IDs.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.AA.DTO.PriceStrategy;
using Ufida.T.AA.Interface.PriceStrategy;
using Ufida.T.EAP.Dal;
using Ufida.T.Stubs;

namespace Ufida.T.AA.Service
{
    /// <summary>价格策略：存货零售价按存货和计量单位读 AA_InventoryPrice.retailPriceNew（没有则为空）；供应商、客户存货编码属采购、销售模块（不在本库），由服务替身回答。</summary>
    public class PriceStrategyService : IPriceStrategyService
    {
        /// <summary>
        /// Built once for each service instance. Each delegating member passes its arguments on
        /// unchanged.
        /// </summary>
        private readonly IPriceStrategyService standIn = (IPriceStrategyService)ServiceStandIn.Create(typeof(IPriceStrategyService));

        public decimal? GetInventoryRetailPrice(object idInventory, object idUnit)
        {
            object price = DBSessionFactory.getDBSession().findValue("select retailPriceNew from AA_InventoryPrice where idinventory=@inventory and idunit=@unit",
                new SqlParameter("@inventory", idInventory), new SqlParameter("@unit", idUnit));
            // A null result and a database NULL both give null, so callers can tell a missing
            // price from a price of zero. Any other value goes through Convert.ToDecimal.
            return price == null || price is DBNull ? null : Convert.ToDecimal(price);
        }

        public VendorInventoryPriceDTO GetVendorInventoryCode(string vendorId, string inventoryId) { return standIn.GetVendorInventoryCode(vendorId, inventoryId); }
        public VendorInventoryPriceDTO GetVendorInventoryCode(string vendorId, string inventoryId, string unitId) { return standIn.GetVendorInventoryCode(vendorId, inventoryId, unitId); }
        public VendorInventoryPriceDTO FindVendorInventoryById(string id) { return standIn.FindVendorInventoryById(id); }
        public CustomerInventoryPriceDTO GetCustomerInventoryCode(object customerId, object inventoryId) { return standIn.GetCustomerInventoryCode(customerId, inventoryId); }
        public CustomerInventoryPriceDTO GetCustomerInventoryCode(object customerId, object inventoryId, object unitId) { return standIn.GetCustomerInventoryCode(customerId, inventoryId, unitId); }
    }
}
