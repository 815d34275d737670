/*
 * Fills in empty batch numbers on detail lines by reflection. It looks each line up in current
 * stock through one database session and returns the same list object it was given.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using Ufida.T.EAP.Dal;
using Ufida.T.ST.Interface;

namespace Ufida.T.ST.Service
{
    /// <summary>
    /// 批号自动分配（plainest form）：明细原样交回，没有批号的行取其存货（Idinventory）在其仓库（Idwarehouse）的现存量（ST_CurrentStock，数量大于 0）
    /// 里批号最小的一个；没有现存量的行不分配批号。不按数量拆行。
    /// </summary>
    public class BatchDispatchService : IBatchDispatch
    {
        public List<Ufida.T.EAP.Domains.DTO> AutoAllocateBatch(List<Ufida.T.EAP.Domains.DTO> details, object warehouse, bool isOut)
        {
            // One session serves every lookup in the loop rather than one per line.
            DBSession session = DBSessionFactory.getDBSession();
            foreach (Ufida.T.EAP.Domains.DTO detail in details)
            {
                // Properties are looked up per line, so a list may mix DTO types; a line with no
                // Idwarehouse property falls back to the warehouse argument.
                PropertyInfo batch = detail.GetType().GetProperty("Batch"), inventory = detail.GetType().GetProperty("Idinventory"), lineWarehouse = detail.GetType().GetProperty("Idwarehouse");
                // Lines lacking a Batch or Idinventory property, or whose batch is already
                // non-empty, are skipped.
                if (batch == null || inventory == null || !string.IsNullOrEmpty((string)batch.GetValue(detail, null))) continue;
                // min() returns a single row even when nothing matches, with the value DBNull. The
                // warehouse is the line's own value, else the argument, else DBNull; for example,
                // a null line warehouse and an argument of 5 query warehouse 5.
                object stock = session.findValue("select min(batch) from ST_CurrentStock where idinventory=@inventory and idwarehouse=@warehouse and baseQuantity>0 and batch<>''",
                    new SqlParameter("@inventory", inventory.GetValue(detail, null) ?? System.DBNull.Value), new SqlParameter("@warehouse", (lineWarehouse == null ? null : lineWarehouse.GetValue(detail, null)) ?? warehouse ?? System.DBNull.Value));
                // Only a found batch is written, so lines without stock keep their batch
                // unchanged.
                if (stock != null && !(stock is System.DBNull)) batch.SetValue(detail, stock.ToString(), null);
            }
            return details;
        }
    }
}
