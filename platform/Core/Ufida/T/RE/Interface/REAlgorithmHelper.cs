/*
 * Recomputes a retail line's money fields. QuantityChange sets TaxAmount and RetailAmount to their
 * price times quantity, then hands over to TaxAmountChange, which splits TaxAmount into Amount and
 * Tax and rederives TaxPrice.
 */
using System;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.Interface
{
    /// <summary>零售明细的金额联动：数量或含税金额改变后重算金额、税额、单价。</summary>
    public class REAlgorithmHelper
    {
        public void QuantityChange(RetailDTO retail, RetailDetailDTO detail)
        {
            detail.TaxAmount = Math.Round((detail.TaxPrice ?? 0) * (detail.Quantity ?? 0), 2);
            detail.RetailAmount = Math.Round((detail.RetailPrice ?? 0) * (detail.Quantity ?? 0), 2);
            TaxAmountChange(retail, detail);
        }

        public void TaxAmountChange(RetailDTO retail, RetailDetailDTO detail)
        {
            decimal taxAmount = detail.TaxAmount ?? 0;
            // TaxRate is a percentage: 113.00 at rate 13 gives Amount 100.00 and Tax 13.00.
            detail.Amount = Math.Round(taxAmount / (1 + (detail.TaxRate ?? 0) / 100), 2);
            detail.Tax = taxAmount - detail.Amount;
            // A null or non-positive quantity keeps the old TaxPrice instead of dividing by it.
            if (detail.Quantity > 0) detail.TaxPrice = Math.Round(taxAmount / detail.Quantity.Value, 6);
        }
    }
}
