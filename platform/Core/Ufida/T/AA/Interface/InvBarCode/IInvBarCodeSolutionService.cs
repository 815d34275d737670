/*
 * Declares the bar-code matching contract and the enum naming the keys of a bar-code detail
 * dictionary.
 */
using System.Collections.Generic;

namespace Ufida.T.AA.Interface.InvBarCode
{
    public interface IInvBarCodeSolutionService
    {
        /// <summary>
        /// Takes detail rows and head values as string dictionaries, plus a voucher code, and
        /// returns a list of strings; the keys of a detail row are those of InvBarCodeInfoEnum.
        /// </summary>
        List<string> BarCodeMatch(List<Dictionary<string, string>> detailDicList, Dictionary<string, string> voucherHeadDic, string voucherCode);
    }

    /// <summary>The keys of a bar-code detail dictionary.</summary>
    public enum InvBarCodeInfoEnum
    {
        InventoryCode, InventoryName, Specification, ShortHand, InvSCost, MadeRecordDate, InventoryExpired, InventoryClassCode, InventoryClassName,
        ProductInfoCode, ProductInfoName, UnitID, UnitCode, UnitName, SupplierCode, SupplierName, MarketingOrganCode, WarehouseCode, WarehouseName,
        VoucherBatch, VoucherExpiryDate, VoucherQuantity, VoucherWhCode, VoucherWhName
    }
}
