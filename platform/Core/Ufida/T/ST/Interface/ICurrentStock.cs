/*
 * Declares a stock query that fills a DTO in place, plus two integer counts.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ST.Interface
{
    public interface ICurrentStock
    {
        void GetBatchVoucherCurentStock(Ufida.T.EAP.Domains.DTO dto);
        int GetTopStockControlCount();
        int GetLowStockControlCount();
    }
}
