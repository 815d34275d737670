/*
 * Checks whether current stock covers a retail voucher. Each line's inventory is summed in
 * ST_CurrentStock, and the first line with no stock rows, or with less stock than its quantity,
 * ends the check as not enough.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;

namespace Ufida.T.RE.Service
{
    /// <summary>
    /// 零售基础信息：可用量检查按现存量（ST_CurrentStock）逐行比较零售单明细的数量；现存量里没有的存货，不足。
    /// </summary>
    public class NewRetailBaseInfoService : INewRetailBaseInfo
    {
        public AvailableFeedBackEntity InventoryAvailableQuantityCheck(RetailDTO dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            foreach (RetailDetailDTO detail in dto.RetailDetails)
            {
                object quantity = session.findValue("select sum(BaseQuantity) from ST_CurrentStock where idinventory=@idinventory", new SqlParameter("@idinventory", detail.Idinventory));
                // A null line quantity counts as 0, and a voucher with no lines reports enough.
                if (quantity == null || quantity == DBNull.Value || Convert.ToDecimal(quantity) < (detail.Quantity ?? 0))
                    return new AvailableFeedBackEntity { IsEnough = false };
            }
            return new AvailableFeedBackEntity { IsEnough = true };
        }
    }
}
