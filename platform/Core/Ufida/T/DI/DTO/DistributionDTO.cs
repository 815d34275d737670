/*
 * Maps store distribution vouchers and their detail rows to DI tables. Stock requests and store
 * daily sales reports get empty DTOs that carry only their table mapping. A distribution starts
 * with an empty detail list, and each detail names an inventory and a batch.
 */
using System.Collections.Generic;
using Ufida.T.AA.DTO;

namespace Ufida.T.DI.DTO
{
    /// <summary>门店配送单</summary>
    [Ufida.T.EAP.Domains.Table("DI_Distribution")]
    public class DistributionDTO : Ufida.T.EAP.Domains.DTO
    {
        public List<DistributionDetailDTO> DistributionDetails { get; set; } = new List<DistributionDetailDTO>();
    }

    /// <summary>门店配送单明细</summary>
    public class DistributionDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Batch { get; set; }
        public object Idinventory { get; set; }
        public string PromotionBatchMemo { get; set; }
        public object Idwarehouse { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        /// <summary>
        /// A detail names two warehouses, Warehouse and OutWarehouse, and holds each one both as an
        /// untyped id and as a WarehouseDTO.
        /// </summary>
        public object IdoutWarehouse { get; set; }
        public WarehouseDTO OutWarehouse { get; set; }
    }

    /// <summary>要货单</summary>
    [Ufida.T.EAP.Domains.Table("DI_StockRequest")]
    public class StockRequestDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>门店销售日报</summary>
    [Ufida.T.EAP.Domains.Table("DI_StockSalesReport")]
    public class StockSalesReportDTO : Ufida.T.EAP.Domains.DTO { }
}
